using System;
using System.Collections.Generic;

/// <summary>
/// Global event bus. Listeners register a Callback under an ID, and Broadcast calls every listener
/// of that ID in the order they were added. Each ID has one signature (no, one or two arguments of
/// fixed types), set by its first listener; adding, removing or broadcasting with another signature
/// throws an InvalidOperationException. Broadcasting an ID nobody listens to does nothing. A
/// broadcast calls the listeners registered when it started (delegates are immutable), so
/// listeners may add or remove listeners, themselves included, while it runs.
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<ID, Delegate> s_listeners = new Dictionary<ID, Delegate>();

    // MessageSubscriber takes the first AddListener/RemoveListener of the right generic arity by
    // reflection and passes its serialized uint id boxed. Reflection does not apply the uint to ID
    // conversion, so these uint overloads must stay declared before the ID ones.
    public static void AddListener<T>(uint id, Callback<T> handler) { Add(id, handler); }
    public static void AddListener<T, U>(uint id, Callback<T, U> handler) { Add(id, handler); }
    public static void RemoveListener<T>(uint id, Callback<T> handler) { Remove(id, handler); }
    public static void RemoveListener<T, U>(uint id, Callback<T, U> handler) { Remove(id, handler); }

    public static void AddListener(ID id, Callback handler) { Add(id, handler); }
    public static void AddListener<T>(ID id, Callback<T> handler) { Add(id, handler); }
    public static void AddListener<T, U>(ID id, Callback<T, U> handler) { Add(id, handler); }

    /// <summary>
    /// Removing a handler that is not registered does nothing.
    /// </summary>
    public static void RemoveListener(ID id, Callback handler) { Remove(id, handler); }
    public static void RemoveListener<T>(ID id, Callback<T> handler) { Remove(id, handler); }
    public static void RemoveListener<T, U>(ID id, Callback<T, U> handler) { Remove(id, handler); }

    /// <summary>
    /// Puts newHandler in oldHandler's place in the call order. Does nothing when oldHandler is not
    /// registered, and only removes oldHandler when newHandler already is.
    /// </summary>
    public static void ReplaceListener<T>(ID id, Callback<T> oldHandler, Callback<T> newHandler)
    {
        Delegate current = Listeners(id, typeof(Callback<T>), "replace a listener");
        if (current == null || oldHandler == null)
            return;
        Delegate[] list = current.GetInvocationList();
        int index = Array.LastIndexOf<Delegate>(list, oldHandler);
        if (index < 0)
            return;
        if (newHandler == null || Array.IndexOf<Delegate>(list, newHandler) >= 0)
        {
            Remove(id, oldHandler);
            return;
        }
        list[index] = newHandler;
        s_listeners[id] = Delegate.Combine(list);
    }

    public static void Broadcast(ID id)
    {
        var listeners = (Callback)Listeners(id, typeof(Callback), "broadcast");
        if (listeners != null)
            listeners();
    }

    public static void Broadcast<T>(ID id, T arg1)
    {
        var listeners = (Callback<T>)Listeners(id, typeof(Callback<T>), "broadcast");
        if (listeners != null)
            listeners(arg1);
    }

    public static void Broadcast<T, U>(ID id, T arg1, U arg2)
    {
        var listeners = (Callback<T, U>)Listeners(id, typeof(Callback<T, U>), "broadcast");
        if (listeners != null)
            listeners(arg1, arg2);
    }

    private static void Add(ID id, Delegate handler)
    {
        if (handler == null)
            return;
        s_listeners[id] = Delegate.Combine(Listeners(id, handler.GetType(), "add a listener"), handler);
    }

    private static void Remove(ID id, Delegate handler)
    {
        if (handler == null)
            return;
        Delegate current = Listeners(id, handler.GetType(), "remove a listener");
        if (current == null)
            return;
        Delegate rest = Delegate.Remove(current, handler);
        if (rest == null)
            s_listeners.Remove(id);
        else
            s_listeners[id] = rest;
    }

    /// <summary>
    /// The listeners of id, or null when it has none; throws when they have another signature.
    /// </summary>
    private static Delegate Listeners(ID id, Type signature, string action)
    {
        Delegate current;
        if (!s_listeners.TryGetValue(id, out current))
            return null;
        if (current.GetType() != signature)
            throw new InvalidOperationException(string.Format(
                "Messenger: cannot {0} as {1} on event {2}, whose listeners are {3}.",
                action, Describe(signature), Describe(id), Describe(current.GetType())));
        return current;
    }

    private static string Describe(ID id)
    {
        string name = id.ToString<BusEvent>();
        if (name == id.ToString())
            name = id.ToString<MultiplayerEvents>();
        return string.Format("{0} (0x{1:X8})", name, (uint)id);
    }

    private static string Describe(Type callback)
    {
        if (!callback.IsGenericType)
            return callback.Name;
        string name = callback.Name.Substring(0, callback.Name.IndexOf('`'));
        return name + "<" + string.Join(", ", Array.ConvertAll(callback.GetGenericArguments(), t => t.Name)) + ">";
    }
}
