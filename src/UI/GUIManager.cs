using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Bus.DAO;

namespace UI
{
	/// <summary>
	/// GUI manager.
	/// </summary>
	public class GUIManager : MonoBehaviour
	{
		/// <summary>
		/// Single instance; it is set only by the first Awake and is never cleared here.
		/// </summary>
		private static GUIManager m_instance = null;

		/// <summary>
		/// Null until the first GUIManager has run Awake.
		/// </summary>
		public static GUIManager instance
		{
			get
			{
				return m_instance;
			}
		}

		[SerializeField] private RectTransform m_content;
		[SerializeField] private UIDataBase m_guiDataBase;

		private Coroutine m_guiTransitionCoroutine, m_showGUICoroutine, m_hideGUICoroutine;
		/// <summary>
		/// Pool of live screens by id. Ids shown through ShowNewGui with addIntoList are kept in
		/// the same order in m_guiStack, so an id can be on the stack at most once.
		/// </summary>
		private Dictionary<int, GUIBase> m_guiInstances = new Dictionary<int, GUIBase>();
		private List<int> m_guiStack = new List<int>();
		/// <summary>
		/// True while a transition owns the stack. It blocks the Escape key and
		/// BackUI/DestroyUntilUI, but not Push, Replace, Change or Popup.
		/// </summary>
		private bool m_lockBack;

		private int m_lastGUILoadingIndependent = -1;

		/// <summary>
		/// Id of the screen that was on top when ShowGUIIndependent last opened a screen (e.g. the
		/// loading screen), -1 before that. Its callback destroys that screen with DestroyGUI.
		/// </summary>
		public int LGUILoadingIndependnet
		{
			get
			{
				return m_lastGUILoadingIndependent;
			}
		}

		/// <summary>
		/// Current GUI id of stack
		/// </summary>
		public int currentGUIId
		{
			// Returns -1 when the stack is empty.
			get
			{
				int id = -1;
				if (m_guiStack.Count > 0)
				{
					id = m_guiStack.Last();
				}
				return id;
			}
		}

		/// <summary>
		/// Current GUI of stack.
		/// </summary>
		/// <value>The current GUI.</value>
		public GUIBase currentGUI
		{
			// Null when the stack is empty or the top id has no pooled instance.
			get
			{
				GUIBase currentUI = null;
				if (m_guiInstances.Count > 0)
				{
					m_guiInstances.TryGetValue(currentGUIId, out currentUI);
				}
				return currentUI;
			}
		}

		/// <summary>
		/// Gets the GUI stak.
		/// </summary>
		/// <returns>The GUI stack.</returns>
		public List<int> guiStack
		{
			get
			{
				return m_guiStack;
			}
		}

		/// <summary>
		/// A second manager destroys its whole GameObject, including any children, and leaves the
		/// first in place.
		/// </summary>
		private void Awake()
		{
			if (instance == null)
			{
				m_instance = this;
			}
			else
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Back is also refused while a hide animation runs, so the top screen's OnCancel cannot
		/// fire on a screen that is about to be removed. The indexer needs the top stack id to be
		/// in the pool.
		/// </summary>
		private void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape) && !m_lockBack && m_hideGUICoroutine == null && m_guiInstances.Count > 0)
			{
				m_guiInstances[currentGUIId].OnCancel();
			}
		}

		/// <summary>
		/// Backs to the last GUI on stack.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void BackUI(Action callback = null, bool ignoreLockBack = false)
		{
			// ignoreLockBack skips both the lock and the running-transition check. The earlier
			// transition is not stopped and keeps running alongside the new one.
			if (ignoreLockBack || !m_lockBack)
			{
				if (ignoreLockBack || m_guiTransitionCoroutine == null)
				{
					m_guiTransitionCoroutine = StartCoroutine(BackUITransition(callback));
				}
			}
		}

		/// <summary>
		/// Needs at least two screens on the stack. After the top one is removed, currentGUI must
		/// find the screen beneath it.
		/// </summary>
		private IEnumerator BackUITransition(Action callback)
		{
			// Lock back
			m_lockBack = true;

			// Hide and destroy the last GUI
			int lastGUIId = currentGUIId;
			GUIBase lastGUI = m_guiInstances[lastGUIId];

			lastGUI.LostFocus();
			yield return m_hideGUICoroutine = lastGUI.BeginTransition(false);
			m_hideGUICoroutine = null;

			lastGUI.CloseGUI();

			// Remove GUI from pool
			m_guiInstances.Remove(lastGUIId);
			m_guiStack.Remove(lastGUIId);
			Destroy(lastGUI.gameObject);

			GUIBase newGUI = currentGUI;
			// Check the newGUI just active or just needs focus on
			if (newGUI.gameObject.activeSelf)
			{
				// Focus the new GUI immediately
				newGUI.Focus();
			}
			else
			{
				newGUI.gameObject.SetActive(true);
				yield return m_showGUICoroutine = newGUI.BeginTransition(true);
				m_showGUICoroutine = null;

				// Focus the new GUI
				newGUI.Focus();
			}

			if (callback != null)
			{
				callback();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		/// <summary>
		/// Pops screens one by one, each with its own hide animation, until targetGUIId is on top.
		/// The target is then shown even if it was still active.
		/// </summary>
		public void DestroyUntilUI(int targetGUIId, Action callback = null, bool ignoreLockBack = false)
		{
			if (Contains(targetGUIId))
			{
				if (ignoreLockBack || !m_lockBack)
				{
					if (ignoreLockBack || m_guiTransitionCoroutine == null)
					{
						m_guiTransitionCoroutine = StartCoroutine(DestroyUntilUITransition(targetGUIId, callback));
					}
				}
			}
			else
			{
				Debug.LogError("The specified GUI cannot be found in the Gui Instances");
			}
		}

		private IEnumerator DestroyUntilUITransition(int TargetId, Action callback)
		{
			// Lock back
			m_lockBack = true;

			while (currentGUIId != TargetId)
			{
				// Hide and destroy the last GUI
				int lastGUIId = currentGUIId;
				GUIBase lastGUI = m_guiInstances[lastGUIId];
				lastGUI = m_guiInstances[lastGUIId];

				lastGUI.LostFocus();
				yield return m_hideGUICoroutine = lastGUI.BeginTransition(false);
				m_hideGUICoroutine = null;

				lastGUI.CloseGUI();

				// Remove GUI from pool
				m_guiInstances.Remove(lastGUIId);
				m_guiStack.Remove(lastGUIId);
				Destroy(lastGUI.gameObject);
			}

			GUIBase targetGUI = m_guiInstances[currentGUIId];
			targetGUI.gameObject.SetActive(true);
			yield return m_showGUICoroutine = targetGUI.BeginTransition(true);
			m_showGUICoroutine = null;

			// Focus the new GUI
			targetGUI.Focus();

			if (callback != null)
			{
				callback();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		/// <summary>
		/// Shows the popup.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		public void ShowPopup(int uiId)
		{
			ShowPopup(uiId, 0, null, null);
		}

		/// <summary>
		/// Shows the popup.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="datas">Datas.</param>
		public void ShowPopup(int uiId, Dictionary<object, object> datas)
		{
			ShowPopup(uiId, 0, null, datas);
		}

		/// <summary>
		/// Shows the popup with datas.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="datas">Datas.</param>
		public void ShowPopup(int uiId, params object[] datas)
		{
			Dictionary<object, object> dicDatas = new Dictionary<object, object>();
			// Arguments are read as key, value pairs. A trailing odd element is dropped, so ("a",
			// 1, "b") gives { a: 1 }. A repeated or null key throws from Dictionary.Add.
			for (int i = 0; i < datas.Length - 1; i += 2)
			{
				dicDatas.Add(datas[i], datas[i + 1]);
			}

			ShowPopup(uiId, 0, null, dicDatas);
		}

		public void ShowPopup(int uiId, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			StartCoroutine(PopupTransition(uiId, true, delayShowNewUI, callback, datas));
		}

		/// <summary>
		/// The previous screen is left active and only loses focus, so the popup is drawn over it.
		/// This path never checks or sets m_guiTransitionCoroutine.
		/// </summary>
		private IEnumerator PopupTransition(int uiId, bool lockBackNewUI, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			// Lock back
			m_lockBack = true;

			//Lost focus hide guilast
			if (m_guiInstances.ContainsKey(currentGUIId))
			{
				m_guiInstances[currentGUIId].LostFocus();
			}

			// Unlock back
			m_lockBack = lockBackNewUI;

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Show gui
			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(uiId, datas));
			m_showGUICoroutine = null;

			if (callback != null)
			{
				callback();
			}

			m_lockBack = false;
		}

		/// <summary>
		/// Pushs the GUI with specails id.
		/// </summary>
		/// <param name="uiId">UI id.</param>
		public void PushUI(int uiId)
		{
			PushUI(uiId, true, 0, null, null);
		}

		/// <summary>
		/// Pushs the GUI with specails id.
		/// </summary>
		/// <param name="uiId">UI id.</param>
		/// <param name="lockbackNewUI">If set to <c>true</c> lockback new user interface.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="datas">Datas.</param>
		public void PushUI(int uiId, bool lockbackNewUI, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			// A push is dropped, not queued, while another transition is registered.
			if (m_guiTransitionCoroutine != null)
			{
				return;
			}

			m_guiTransitionCoroutine = StartCoroutine(ExecutePushTransition(uiId, lockbackNewUI, delayShowNewUI, callback, datas));
		}

		private IEnumerator ExecutePushTransition(int newGUIId, bool lockbackNewUI, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			// Lock back before start transition animation
			m_lockBack = true;

			// Hide lastGUI
			GUIBase lastGUI = currentGUI;

			// Needs a current screen. With an empty stack lastGUI is null.
			lastGUI.LostFocus();
			yield return m_hideGUICoroutine = lastGUI.BeginTransition(false);
			m_hideGUICoroutine = null;

			// Deactivated rather than destroyed so BackUITransition can show it again with its
			// animation.
			lastGUI.gameObject.SetActive(false);

			// Unlock back after transition animation
			m_lockBack = lockbackNewUI;

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Show the new UI
			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(newGUIId, datas));
			m_showGUICoroutine = null;

			if (callback != null)
			{
				callback();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		public void ReplaceUI(int uiId)
		{
			ReplaceUI(uiId, true, 0, null, null, null);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackHide">Callback hide.</param>
		/// <param name="callbackShow">Callback show.</param>
		public void ReplaceUI(int uiId, Action callbackHide, Action callbackShow)
		{
			ReplaceUI(uiId, true, 0, callbackHide, callbackShow, null);
		}

		/// <summary>
		/// Replaces user interface.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackShow">Callback show.</param>
		public void ReplaceUI(int uiId, Action callbackShow)
		{
			ReplaceUI(uiId, true, 0, null, callbackShow, null);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackHide">Callback hide.</param>
		/// <param name="callbackShow">Callback show.</param>
		/// <param name="datas">User interface datas.</param>
		public void ReplaceUI(int uiId, Action callbackHide, Action callbackShow, params object[] datas)
		{
			Dictionary<object, object> dicDatas = new Dictionary<object, object>();
			for (int i = 0; i < datas.Length - 1; i += 2)
			{
				dicDatas.Add(datas[i], datas[i + 1]);
			}

			ReplaceUI(uiId, true, 0, callbackHide, callbackShow, dicDatas);
		}

		/// <summary>
		/// Replaces user interface.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackShow">Callback show.</param>
		/// <param name="datas">User interface datas.</param>
		public void ReplaceUI(int uiId, Action callbackShow, params object[] datas)
		{
			Dictionary<object, object> dicDatas = new Dictionary<object, object>();
			for (int i = 0; i < datas.Length - 1; i += 2)
			{
				dicDatas.Add(datas[i], datas[i + 1]);
			}

			ReplaceUI(uiId, true, 0, null, callbackShow, dicDatas);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackHide">Callback hide.</param>
		/// <param name="callbackShow">Callback show.</param>
		/// <param name="lockBackNewUI">Lock back new user interface.</param>
		public void ReplaceUI(int uiId, Action callbackHide, Action callbackShow, bool lockBackNewUI)
		{
			ReplaceUI(uiId, lockBackNewUI, 0, callbackHide, callbackShow, null);
		}

		/// <summary>
		/// Replaces user interface.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callbackShow">Callback show.</param>
		/// <param name="lockBackNewUI">Lock back new user interface.</param>
		public void ReplaceUI(int uiId, Action callbackShow, bool lockBackNewUI)
		{
			ReplaceUI(uiId, lockBackNewUI, 0, null, callbackShow, null);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		public void ReplaceUI(int uiId, float delayShowNewUI)
		{
			ReplaceUI(uiId, true, delayShowNewUI, null, null, null);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		/// <param name="datas">User interface datas.</param>
		public void ReplaceUI(int uiId, float delayShowNewUI, params object[] datas)
		{
			Dictionary<object, object> dicDatas = new Dictionary<object, object>();
			for (int i = 0; i < datas.Length - 1; i += 2)
			{
				dicDatas.Add(datas[i], datas[i + 1]);
			}

			ReplaceUI(uiId, true, delayShowNewUI, null, null, dicDatas);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="datas">User interface datas.</param>
		public void ReplaceUI(int uiId, params object[] datas)
		{
			// The 0 binds to the float delay overload, so this is a replace with no delay.
			ReplaceUI(uiId, 0, datas);
		}

		/// <summary>
		/// Replace last GUI with another GUI.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="lockbackNewUI">If set to <c>true</c> lockback new user interface.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		/// <param name="callbackHide">Callback hide.</param>
		/// <param name="callbackShow">Callback show.</param>
		/// <param name="datas">User interface datas.</param>
		public void ReplaceUI(int uiId, bool lockbackNewUI, float delayShowNewUI, Action callbackHide, Action callbackShow, Dictionary<object, object> datas = null)
		{
			// The path depends on what the running transition is doing. Nothing running, or a
			// transition between its steps, starts a fresh replace. A hide in progress is allowed
			// to finish and its result reused. A show in progress is reverted and the whole stack
			// cleared.
			Coroutine transitionCoroutine = null;
			if (m_guiTransitionCoroutine == null)
			{
				transitionCoroutine = StartCoroutine(ExecuteReplaceUITransition(uiId, lockbackNewUI, delayShowNewUI, callbackHide, callbackShow, datas));
			}
			else if (m_hideGUICoroutine != null)
			{
				transitionCoroutine = StartCoroutine(ExecuteContinueReplaceUITransition(uiId, lockbackNewUI, delayShowNewUI, callbackHide, callbackShow, datas));
			}
			else if (m_showGUICoroutine != null)
			{
				transitionCoroutine = StartCoroutine(ExecuteReplaceUICancelLastTransition(uiId, lockbackNewUI, delayShowNewUI, callbackHide, callbackShow, datas));
			}
			else
			{
				transitionCoroutine = StartCoroutine(ExecuteReplaceUITransition(uiId, lockbackNewUI, delayShowNewUI, callbackHide, callbackShow, datas));
			}

			// StartCoroutine runs each Execute* body up to its first yield before this line. At
			// that point m_guiTransitionCoroutine still holds the previous transition, and that is
			// what they stop.
			m_guiTransitionCoroutine = transitionCoroutine;
		}

		private IEnumerator ExecuteReplaceUITransition(int newGUIId, bool lockBackNewUI, float delayShowNewUI, Action callbackHide, Action callbackShow, Dictionary<object, object> datas)
		{
			if (m_guiTransitionCoroutine != null)
			{
				StopCoroutine(m_guiTransitionCoroutine);
			}

			// Lock back then hide lastGUI
			m_lockBack = true;

			// Replace clears the entire stack, not just the top screen.
			yield return m_hideGUICoroutine = StartCoroutine(HideAndDestroyLastGUIs());
			m_hideGUICoroutine = null;

			if (callbackHide != null)
			{
				callbackHide();
			}

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Unlock back after transition animation then show the new UI
			m_lockBack = lockBackNewUI;

			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(newGUIId, datas));
			m_showGUICoroutine = null;

			if (callbackShow != null)
			{
				callbackShow();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		private IEnumerator ExecuteContinueReplaceUITransition(int newGUIId, bool lockBackNewUI, float delayShowNewUI, Action callbackHide, Action callbackShow, Dictionary<object, object> datas)
		{
			if (m_guiTransitionCoroutine != null)
			{
				StopCoroutine(m_guiTransitionCoroutine);
			}
			// Wait for hideGUI before transition
			yield return m_hideGUICoroutine;
			m_hideGUICoroutine = null;

			if (callbackHide != null)
			{
				callbackHide();
			}

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Unlock back after transition animation then show the new UI
			m_lockBack = lockBackNewUI;

			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(newGUIId, datas));
			m_showGUICoroutine = null;

			if (callbackShow != null)
			{
				callbackShow();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		private IEnumerator ExecuteReplaceUICancelLastTransition(int newGUIId, bool lockBackNewUI, float delayShowNewUI, Action callbackHide, Action callbackShow, Dictionary<object, object> datas)
		{
			// Lock back then hide lastGUI
			m_lockBack = true;
			if (m_guiTransitionCoroutine != null)
			{
				StopCoroutine(m_guiTransitionCoroutine);
			}
			// The stopped show coroutine is not resumed. RevertLastGUI undoes its partial
			// animation instead.
			StopCoroutine(m_showGUICoroutine);
			m_showGUICoroutine = null;

			yield return m_hideGUICoroutine = StartCoroutine(RevertLastGUI());
			m_hideGUICoroutine = null;

			if (callbackHide != null)
			{
				callbackHide();
			}

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Unlock back after transition animation then show the new UI
			m_lockBack = lockBackNewUI;

			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(newGUIId, datas));
			m_showGUICoroutine = null;

			if (callbackShow != null)
			{
				callbackShow();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		private IEnumerator RevertLastGUI()
		{
			GUIBase lastGUI = currentGUI;
			yield return lastGUI.RevertTransition();
			// Clears every screen, including the one just reverted.
			DestroyAllGUIs();
		}

		private IEnumerator HideAndDestroyLastGUI()
		{
			int lastGUIId = currentGUIId;
			GUIBase lastGUI = currentGUI;

			if (lastGUI != null)
			{
				lastGUI.LostFocus();
				// The screen is destroyed when its hide animation ends. currentGUIId is read at
				// that moment, not when the hide started.
				yield return lastGUI.BeginTransition(false, delegate
				{
					DestroyGUI(currentGUIId);
					lastGUI = null;
				});
			}
		}

		/// <summary>
		/// Hides and destroys every pooled screen from the top down. Active screens animate out one
		/// at a time. Inactive ones are destroyed at once. Each completion callback clears lastGUI,
		/// which lets the loop, polling once per frame, move on to the next.
		/// </summary>
		private IEnumerator HideAndDestroyLastGUIs()
		{
			GUIBase lastGUI = currentGUI;
			if (lastGUI != null)
			{
				lastGUI.LostFocus();
				// Not yielded; completion is detected when the callback sets lastGUI to null.
				lastGUI.BeginTransition(false, delegate
				{
					DestroyGUI(currentGUIId);
					lastGUI = null;
				});

				while (m_guiInstances.Count > 0)
				{
					if (lastGUI == null)
					{
						lastGUI = currentGUI;
						if (lastGUI.gameObject.activeSelf)
						{
							lastGUI.BeginTransition(false, delegate
							{
								DestroyGUI(currentGUIId);
								lastGUI = null;
							});
						}
						else
						{
							DestroyGUI(currentGUIId);
						}
					}

					yield return new WaitForEndOfFrame();
				}
				m_guiInstances.Clear();
				m_guiStack.Clear();
			}
		}

		private IEnumerator ShowNewGui(int uiId, Dictionary<object, object> datas, Transform content = null, bool addIntoList = true)
		{
			// Set focus on the new GUI
			GUIBase newGUI = null;
			if (content == null)
			{
				// Instance is created under m_content unless another parent is given.
				newGUI = GetInstanceUI(uiId);
			}
			else
			{
				newGUI = GetInstanceUI(uiId, content);
			}

			newGUI.gameObject.SetActive(true);

			// Put extra datas
			newGUI.PutExtra(datas);

			if (addIntoList)
			{
				// Insert the new GUI instance into the pool and stack
				m_guiInstances.Add(uiId, newGUI);
				m_guiStack.Add(uiId);
			}

			// Show new GUI by transition animation
			yield return newGUI.BeginTransition(true);

			// Focus the new GUI
			newGUI.Focus();

			// Open GUI
			newGUI.OpenGUI();
		}

		/// <summary>
		/// Changes the UI.
		/// </summary>
		/// <returns>The UI.</returns>
		/// <param name="uiId">User interface identifier.</param>
		public void ChangeUI(int uiId)
		{
			ChangeUI(uiId, true, 0, null, null);
		}

		/// <summary>
		/// Changes the UI.
		/// </summary>
		/// <returns>The UI.</returns>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="datas">User interface datas.</param>
		public void ChangeUI(int uiId, params object[] datas)
		{
			Dictionary<object, object> dicDatas = new Dictionary<object, object>();
			for (int i = 0; i < datas.Length - 1; i += 2)
			{
				dicDatas.Add(datas[i], datas[i + 1]);
			}

			ChangeUI(uiId, true, 0, null, dicDatas);
		}

		/// <summary>
		/// Changes the UI.
		/// </summary>
		/// <param name="uiId">UI identifier.</param>
		/// <param name="lockbackNewUI">If set to <c>true</c> lockback new user interface.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="datas">Datas.</param>
		public void ChangeUI(int uiId, bool lockbackNewUI, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			if (m_guiTransitionCoroutine == null)
			{
				m_guiTransitionCoroutine = StartCoroutine(ExecuteChangeUITransition(uiId, lockbackNewUI, delayShowNewUI, callback, datas));
			}
		}

		private IEnumerator ExecuteChangeUITransition(int newGUIId, bool lockBackNewUI, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			// Lock back then hide lastGUI
			m_lockBack = true;
			yield return m_hideGUICoroutine = StartCoroutine(HideAndDestroyLastGUI());
			m_hideGUICoroutine = null;

			// Wait
			if (delayShowNewUI != 0)
			{
				yield return new WaitForSeconds(delayShowNewUI);
			}

			// Unlock back after transition animation then show the new UI
			m_lockBack = lockBackNewUI;

			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(newGUIId, datas));
			m_showGUICoroutine = null;

			if (callback != null)
			{
				callback();
			}

			m_guiTransitionCoroutine = null;
			m_lockBack = false;
		}

		/// <summary>
		/// Inserts a GUI into a Gui instance.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		public void InsertIntoUI(int uiId)
		{
			InsertIntoUI(uiId, 0, null, null);
		}

		/// <summary>
		/// Inserts the into user interface.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="delayShowNewUI">Delay show new user interface.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="datas">User interface datas.</param>
		public void InsertIntoUI(int uiId, float delayShowNewUI, Action callback, Dictionary<object, object> datas)
		{
			// Create the new UI
			GUIBase newGUI = GetInstanceUI(uiId, m_guiInstances[currentGUIId].transform);

			// Show new GUI as per transition animation
			newGUI.gameObject.SetActive(true);

			newGUI.BeginTransition(true, delegate
			{
				if (callback != null)
				{
					callback();
				}

				// Focus the new GUI
				newGUI.Focus();
			});
		}

		/// <summary>
		/// Shows the GUI independentl.
		/// </summary>
		/// <param name="uiId">User interface identifier.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="datas">Datas.</param>
		public void ShowGUIIndependent(int uiId, Action callback, Dictionary<object, object> datas)
		{
			StartCoroutine(ShowGUIIndependentCoroutine(uiId, true, callback, datas));
		}

		/// <summary>
		/// Parented to the manager itself and kept out of the pool and stack. The back key and the
		/// Destroy methods never reach it. Focus is not handed back to the previous screen here.
		/// </summary>
		private IEnumerator ShowGUIIndependentCoroutine(int uiId, bool lockBackNewUI, Action callback, Dictionary<object, object> datas)
		{
			// Lock back before start transition animation
			m_lockBack = true;

			m_lastGUILoadingIndependent = currentGUIId;

			//Lost focus hide guilast
			m_guiInstances[currentGUIId].LostFocus();

			// Unlock back
			m_lockBack = lockBackNewUI;

			// Show the new UI
			yield return m_showGUICoroutine = StartCoroutine(ShowNewGui(uiId, datas, transform, false));
			m_showGUICoroutine = null;

			if (callback != null)
			{
				callback();
			}

			m_lockBack = false;
		}

		/// <summary>
		/// Contains the specified key.
		/// </summary>
		/// <returns><c>true</c>, if contains was found, <c>false</c> otherwise.</returns>
		/// <param name="id">Identifier.</param>
		public bool Contains(int id)
		{
			return m_guiInstances.ContainsKey(id);
		}

		private GUIBase GetInstanceUI(int id)
		{
			return GetInstanceUI(id, m_content);
		}

		private GUIBase GetInstanceUI(int id, Transform parent)
		{
			// Create GUI
			return Instantiate(m_guiDataBase.GetDataById(id).ui, parent, false);
		}

		/// <summary>
		/// Destroys all GUIs.
		/// </summary>
		public void DestroyAllGUIs()
		{
			// Keys are copied first because DestroyGUI removes entries while we iterate.
			List<int> ids = m_guiInstances.Keys.ToList();

			foreach (int id in ids)
			{
				DestroyGUI(id);
			}
			m_guiInstances.Clear();
			m_guiStack.Clear();
		}

		/// <summary>
		/// Destroys the GU.
		/// </summary>
		public void DestroyGUI(int id)
		{
			if (m_guiInstances.ContainsKey(id))
			{
				var ui = m_guiInstances[id];
				// CloseGUI runs before Destroy, and Unity only removes the object at the end of
				// the frame.
				ui.CloseGUI();
				Destroy(ui.gameObject);
				m_guiInstances.Remove(id);
				m_guiStack.Remove(id);
				DebugGUIInstances();
			}
		}

		public void DebugGUIInstances()
		{
			foreach (var obj in m_guiInstances)
			{
				Debug.LogFormat("m_guiInstances[{0}] = {1}", obj.Key.ToString(), obj.Value != null ? obj.Value.name : "NULL");
			}
		}
	}
}
