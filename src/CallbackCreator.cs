using System;
using System.Reflection;

/// <summary>
/// A class to create a Callback delegate using Reflection.
/// Basically it allows us to create a callback in runtime and avoid using Actions.
/// </summary>
public static class CallbackCreator {
    /// <summary>
    /// Creates a new Callback given a target and a MethodInfo.
    /// </summary>
    public static Callback CreateCallback(object target, MethodInfo methodInfo) {
        // Returns null instead of throwing when either argument is null, so callers must check.
        if (target != null && methodInfo != null) {
            // Binds by name on the target's type, so an instance method matching Callback's
            // signature must exist. Otherwise Delegate.CreateDelegate throws ArgumentException.
            var callback = (Callback) Delegate.CreateDelegate(typeof(Callback), target, methodInfo.Name);
            return callback;
        }

        return null;
    }

    /// <summary>
    /// Creates a new Callback given a target and a MethodInfo.
    /// </summary>
    public static Callback<T> CreateCallback<T>(object target, MethodInfo methodInfo) {
        if (target != null && methodInfo != null) {
            // Same rule: T must equal the method's parameter type, or CreateDelegate throws.
            var callback = (Callback<T>) Delegate.CreateDelegate(typeof(Callback<T>), target, methodInfo.Name);
            return callback;
        }

        return null;
    }

    /// <summary>
    /// Creates a new Callback given a target and a MethodInfo.
    /// </summary>
    public static Callback<T, U> CreateCallback<T, U>(object target, MethodInfo methodInfo) {
        if (target != null && methodInfo != null) {
            var callback = (Callback<T, U>) Delegate.CreateDelegate(typeof(Callback<T, U>), target, methodInfo.Name);
            return callback;
        }

        return null;
    }

    /// <summary>
    /// Creates a new Callback given a target and a MethodInfo.
    /// </summary>
    public static Callback<T, U, V> CreateCallback<T, U, V>(object target, MethodInfo methodInfo) {
        if (target != null && methodInfo != null) {
            var callback = (Callback<T, U, V>) Delegate.CreateDelegate(typeof(Callback<T, U, V>), target, methodInfo.Name);
            return callback;
        }

        return null;
    }
}
