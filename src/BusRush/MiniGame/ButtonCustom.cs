/*
 * A button that swaps between a normal GameObject and a pressed GameObject, and raises onClick on
 * a left click. A left press or release sets isPointerDown. EvaluateAndTransitionToSelectionState
 * turns that flag into a SelectionState, and DoStateTransition hands the matching object to
 * DoGameObjectSwap, which decides which of the two is active. Clicks go separately through Press,
 * which fires m_OnClick only while the component is active. Disabling the component clears the
 * pressed flag and restores the normal object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BusRush.MiniGame
{
	public class ButtonCustom : UIBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		protected enum SelectionState
		{
			Normal,
			Pressed,
			Disabled
		}

		/// <summary>
		/// Object shown in the normal state; when it is unassigned DoGameObjectSwap returns at
		/// once, so the button never changes appearance.
		/// </summary>
		[SerializeField]
		private GameObject m_targetGameObject;
		[SerializeField]
		public GameObject m_pressedGameObject;

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected ButtonCustom() {}

		private bool isPointerDown { get; set; }

		/// <summary>
		/// Only Pressed maps to an object to show. Normal and Disabled map to null, which
		/// DoGameObjectSwap reads as "restore the normal object". Nothing is swapped while this
		/// GameObject is inactive in the hierarchy.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			GameObject go;
			switch (state)
			{
				case SelectionState.Pressed:
					go = m_pressedGameObject;
					break;
				case SelectionState.Normal:
				case SelectionState.Disabled:
					go = null;
					break;
				default:
					go = null;
					break;
			}

			if (base.gameObject.activeInHierarchy)
			{
				DoGameObjectSwap(go);
			}
		}

		private void DoGameObjectSwap(GameObject go)
		{
			if (m_targetGameObject == null)
				return;

			// Null means the normal look: show the target and hide the pressed object if one is
			// set. Otherwise the given object replaces the target.
			if (go == null) {
				m_targetGameObject.SetActive(true);
				if (m_pressedGameObject != null) {
					m_pressedGameObject.SetActive (false);
				}
			}
			else
			{
				m_targetGameObject.SetActive(false);
				go.SetActive(true);
			}
		}

		protected SelectionState currentSelectionState { get { return m_CurrentSelectionState; } }

		private void EvaluateAndTransitionToSelectionState(BaseEventData eventData)
		{
			if (!IsActive())
				return;

			UpdateSelectionState(eventData);
			DoStateTransition(m_CurrentSelectionState, false);
		}

		private SelectionState m_CurrentSelectionState;

		protected void UpdateSelectionState(BaseEventData eventData)
		{
			if (IsPressed())
			{
				m_CurrentSelectionState = SelectionState.Pressed;
				return;
			}

			m_CurrentSelectionState = SelectionState.Normal;
		}

		protected bool IsPressed()
		{
			if (!IsActive())
				return false;

			return isPointerDown;
		}

		protected virtual void InstantClearState()
		{
			isPointerDown = false;
			DoGameObjectSwap(null);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			SelectionState state = SelectionState.Normal;
			m_CurrentSelectionState = state;
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Right and middle buttons are ignored, so only the left button presses, releases or
			// clicks.
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			isPointerDown = true;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			isPointerDown = false;
			EvaluateAndTransitionToSelectionState(eventData);
		}

		public virtual void Select()
		{
			if (UnityEngine.EventSystems.EventSystem.current.alreadySelecting)
				return;

			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject);
		}

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		private void Press()
		{
			if (!IsActive())
				return;

			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			Press();
		}
	}
}
