/*
 * Declares a drag-receiving UI component that holds a target Transform, rotation speed,
 * deceleration, an inertia flag and drag state, but its Start, LateUpdate and drag callbacks have
 * empty bodies, so drag events change nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BR.UI
{
	/// <summary>
	/// The required Image gives the event system a graphic to raycast, without which no drag events
	/// arrive.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class UIObjectRotator : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public Transform target { get { return m_object; } set { m_object = value; } }
		[SerializeField] Transform m_object = null;
		[SerializeField] float m_speedRotation = 0.01f;
		[SerializeField] float m_decelerationRate = 0.01f;
		[SerializeField] bool m_inertia = true;


		bool m_isDragging;
		Vector3 m_velovity;
		Vector3 m_lastMousePosition;

		
		
		protected override void Start()
		{

		}
		void LateUpdate()
		{
		}

		#region IBeginDragHandler Implementation
		public void OnBeginDrag(PointerEventData eventData)
		{
		}
		#endregion
		#region IDragHandler Implementation
		public void OnDrag(PointerEventData eventData)
		{
		}
		#endregion
		#region IEndDragHandler Implementation
		public void OnEndDrag(PointerEventData eventData)
		{
		}
		#endregion
	}
}
