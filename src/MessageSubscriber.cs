/*
 * Subscribes a method chosen in the Inspector to a Messenger event at runtime. On the chosen
 * lifecycle callback it finds the method on the target component by name and parameter type names.
 * It builds a matching Callback through CallbackCreator and registers it with the AddListener
 * overload whose generic argument count equals the parameter count. It keeps the delegate and the
 * matching RemoveListener so that the chosen unsubscribe callback removes that same delegate.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A class to subscribe a method to an event. 
/// </summary>
public class MessageSubscriber : MonoBehaviour {
    private enum SubscribeCallback {
        Awake,
        Start,
        OnEnable,
        /// <summary>
        /// None of the lifecycle methods here subscribe for this value.
        /// </summary>
        WaitForCall
    };

    private enum UnsubscribeCallback {
        OnDestroy,
        OnDisable,
        WaitForCall
    };

    [SerializeField] [HideInInspector] private UnityEngine.Object m_targetComponent;

    [SerializeField] [HideInInspector] private GameObject m_targetGameObject;

    [SerializeField] [HideInInspector] private string m_methodToCallName;

    /// <summary>
    /// Type names as produced by Type.ToString, matched in order against a candidate method's
    /// parameters.
    /// </summary>
    [SerializeField] [HideInInspector] private string[] m_paramTypes;

    [SerializeField] [HideInInspector] private bool m_showPrivateMethods;

    [SerializeField] [HideInInspector] private SubscribeCallback m_subscribeOn;

    [SerializeField] [HideInInspector] private UnsubscribeCallback m_unsubscribeOn;

    [SerializeField] [HideInInspector] public uint m_eventId;

    /// <summary>
    /// Set only when the method takes parameters; otherwise it stays null and the non-generic
    /// RemoveListener is called directly.
    /// </summary>
    private MethodInfo m_removeListenerGeneric;

    /// <summary>
    /// The delegate that was registered; non-null means subscribed, and removal must pass this same
    /// instance.
    /// </summary>
    private object m_callbackReference;

    private void Start() {
        if (m_subscribeOn == SubscribeCallback.Start) {
            SubscribeToEvent();
        }
    }

    private void Awake() {
        if (m_subscribeOn == SubscribeCallback.Awake) {
            SubscribeToEvent();
        }
    }

    private void OnEnable() {
        // The null check stops a second registration when the object is re-enabled while still
        // subscribed.
        if (m_subscribeOn == SubscribeCallback.OnEnable && m_callbackReference == null) {
            SubscribeToEvent();
        }
    }

    private void OnDestroy() {
        if (m_unsubscribeOn == UnsubscribeCallback.OnDestroy) {
            UnsubscribeToEvent();
        }
    }

    private void OnDisable() {
        if (m_unsubscribeOn == UnsubscribeCallback.OnDisable) {
            UnsubscribeToEvent();
        }
    }

    private void SubscribeToEvent() {
        MethodInfo methodInfo = null;

        // Requiring DeclaringType to equal the runtime type leaves out methods inherited from base
        // classes.
        var methods = m_targetComponent.GetType().GetMethods(m_showPrivateMethods
                ? BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static
                : BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(x =>
                x.Name == m_methodToCallName && m_targetComponent.GetType() == x.DeclaringType &&
                x.GetParameters().Length == m_paramTypes.Length).ToArray();

        foreach (var method in methods) {
            var methodParameters = method.GetParameters();

            bool parametersOk = true;
            // For example, a stored "System.Single" matches a float parameter, because
            // typeof(float).ToString() gives that name.
            for (int i = 0; parametersOk && i < m_paramTypes.Length; ++i) {
                parametersOk = methodParameters[i].ParameterType.ToString().Equals(m_paramTypes[i]);
            }

            if (parametersOk) {
                methodInfo = method;
                break;
            }
        }

        // With no match the method returns quietly, m_callbackReference stays null, and a later
        // unsubscribe does nothing.
        if (methodInfo == null) {
            return;
        }

        var parameters = methodInfo.GetParameters();
        var callbackParameterTypes = new Type[parameters.Length];
        for (int i = 0; i < parameters.Length; ++i) {
            callbackParameterTypes[i] = parameters[i].ParameterType;
        }

        // The overload is picked by generic argument count: zero parameters selects the
        // non-generic CreateCallback, two selects CreateCallback<T, U>. Four or more parameters
        // leave no match, and First throws.
        var callbackMethodInfo = typeof(CallbackCreator).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(x => x.Name == "CreateCallback").Where(x => x.GetGenericArguments().Length == callbackParameterTypes.Length).First();

        MethodInfo callbackMethodGeneric = null;
        // The non-generic overload cannot be made generic, so the zero-parameter case uses the
        // direct calls below.
        if (callbackParameterTypes.Length > 0) {
            callbackMethodGeneric = callbackMethodInfo.MakeGenericMethod(callbackParameterTypes);
        }

        var addListenerInfo = typeof(Messenger).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(x => x.Name == "AddListener").Where(x => x.GetGenericArguments().Length == callbackParameterTypes.Length).First();

        MethodInfo addListenerGeneric = null;
        if (callbackParameterTypes.Length > 0) {
            addListenerGeneric = addListenerInfo.MakeGenericMethod(callbackParameterTypes);
        }

        var removeListenerInfo = typeof(Messenger).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(x => x.Name == "RemoveListener").Where(x => x.GetGenericArguments().Length == callbackParameterTypes.Length).First();

        if (callbackMethodGeneric != null) {
            m_callbackReference = callbackMethodGeneric.Invoke(null, new object[] {m_targetComponent, methodInfo});
        }
        else {
            m_callbackReference = CallbackCreator.CreateCallback(m_targetComponent, methodInfo);
        }

        if (addListenerGeneric != null) {
            addListenerGeneric.Invoke(null, new object[] {m_eventId, m_callbackReference});
        }
        else {
            Messenger.AddListener(m_eventId, m_callbackReference as Callback);
        }

        if (callbackParameterTypes.Length > 0) {
            m_removeListenerGeneric = removeListenerInfo.MakeGenericMethod(callbackParameterTypes);
        }
    }

    private void UnsubscribeToEvent() {
        if (m_callbackReference != null) {
            if (m_removeListenerGeneric != null) {
                m_removeListenerGeneric.Invoke(null, new object[] {m_eventId, m_callbackReference});
            }
            else {
                Messenger.RemoveListener(m_eventId, m_callbackReference as Callback);
            }
            m_callbackReference = null;
        }
    }
}
