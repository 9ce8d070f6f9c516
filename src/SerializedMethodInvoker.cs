/*
 * Calls a method on a serialized target component, chosen by stored method name and parameter type
 * names. Every field is hidden from the default inspector, so the values are expected to be set by
 * code or a custom editor. Each parameter gets its type's default value, so the call mainly suits
 * methods that need no real arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class SerializedMethodInvoker : MonoBehaviour {
	[SerializeField, HideInInspector] GameObject m_targetGameObject;
	public GameObject targetGameObject{get{ return m_targetGameObject; } set { m_targetGameObject = value; }}

	[SerializeField, HideInInspector] UnityEngine.Object m_targetComponent;
	public UnityEngine.Object targetComponent { get{ return m_targetComponent; } set { m_targetComponent = value; } }

	[SerializeField, HideInInspector] bool m_showPrivateMethods = false;

	[SerializeField, HideInInspector] string m_methodName = null;
	public string methodName { get {return m_methodName; } set { m_methodName = value; } }

	[SerializeField, HideInInspector] string [] m_paramTypes = null;

	public void InvokeMethod() {
		MethodInfo info = null;

		// Keeps methods with the stored name that are declared by the component's exact type, so
		// inherited methods are excluded, and that have the stored number of parameters. Private
		// methods are included only when m_showPrivateMethods is set.
		var allMethods = m_targetComponent.GetType()
			.GetMethods(m_showPrivateMethods ? BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance : BindingFlags.Public | BindingFlags.Instance).Where(x => 
				x.Name == m_methodName && m_targetComponent.GetType() == x.DeclaringType && x.GetParameters().Length == m_paramTypes.Length).ToArray();

		foreach(MethodInfo i in allMethods){

			bool ok = true;
			var pInfo = i.GetParameters();
			for(int p = 0;ok && p<m_paramTypes.Length; p++){
				// Compares Type.ToString() full names, for example "System.Int32", so the stored
				// strings must use that format.
				ok = pInfo[p].ParameterType.ToString().Equals(m_paramTypes[p]);
			}
			if(ok){
				info = i;
				break;
			}
		}

		// When no overload matches, nothing is invoked and no error is raised.
		if (info != null ) {
			// Invoked through reflection so any signature works; each parameter receives its
			// type's default value, and any return value is ignored.
			info.Invoke (m_targetComponent, new object[info.GetParameters().Length]);
		}
	}
}
