/*
 * Sets the render queue of every material on each Renderer attached to this object to
 * m_queueValue, once, in Awake.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
	[SerializeField]
	private int m_queueValue = 2000;

	// Use this for initialization
	void Awake () {
		var renderers = this.GetComponents<Renderer> ();
		foreach (var rendererItem in renderers) {
			foreach (var mat in rendererItem.materials) {
				mat.renderQueue = m_queueValue;
			}
		}
	}
}
