using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
	/// <summary>
	/// A screen made of several panels ("sub GUIs") of which one shows at a time: the generic popup's
	/// accept / yes-no / notification layouts, the store's character, board and part tabs, the rate
	/// steps... Each panel is a GUIBase child that reads its own extras in Start. The opener picks
	/// the first panel with the "index" extra (ShowPopup(id, "index", n)); the panel gets this screen's
	/// extras. Later ShowSubGui switches panels, handing the new one either this screen's extras or
	/// the ones passed in. Focus, loss of focus and the back key go on to the panel that shows.
	/// </summary>
	public abstract class GUISubGUIBase : GUIBase
	{
		/// <summary>
		/// Panels in index order. Left empty, the direct children that hold a GUIBase are used, in
		/// sibling order.
		/// </summary>
		[SerializeField]
		private GUIBase[] m_subGuis;

		private int m_currentIndex = -1;

		private Coroutine m_focusSubGuiCoroutine;

		/// <summary>
		/// Index of the panel that shows, -1 before the first one is shown.
		/// </summary>
		protected int currentIndex { get { return m_currentIndex; } }

		/// <summary>
		/// The panel that shows, or null.
		/// </summary>
		protected GUIBase currentSubGui
		{
			get
			{
				GUIBase[] subGuis = subGuisList;
				return m_currentIndex >= 0 && m_currentIndex < subGuis.Length ? subGuis[m_currentIndex] : null;
			}
		}

		private GUIBase[] subGuisList
		{
			get
			{
				if (m_subGuis == null || m_subGuis.Length == 0)
				{
					List<GUIBase> children = new List<GUIBase>();
					for (int i = 0; i < transform.childCount; i++)
					{
						GUIBase child = transform.GetChild(i).GetComponent<GUIBase>();
						if (child != null)
						{
							children.Add(child);
						}
					}
					m_subGuis = children.ToArray();
				}
				return m_subGuis;
			}
		}

		/// <summary>
		/// Extras are in by now (they are put after the screen is activated), so the first panel is
		/// chosen here: the "index" extra, 0 when none was given. All other panels are hidden.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			// A ShowSubGui made before Start has already chosen the panel.
			int index = m_currentIndex >= 0 ? m_currentIndex : GetIntExtra("index", 0);
			GUIBase[] subGuis = subGuisList;
			for (int i = 0; i < subGuis.Length; i++)
			{
				if (i != index && subGuis[i] != null)
				{
					subGuis[i].gameObject.SetActive(false);
				}
			}
			if (m_currentIndex < 0)
			{
				SetSubGui(index, datasExtra);
			}
		}

		/// <summary>
		/// Shows panel index with this screen's extras.
		/// </summary>
		public virtual void ShowSubGui(int index)
		{
			ShowSubGui(index, datasExtra);
		}

		/// <summary>
		/// Shows panel index with the given extras (this screen's own when null). Showing the panel
		/// that already shows only hands it the extras.
		/// </summary>
		public void ShowSubGui(int index, Dictionary<object, object> extras)
		{
			if (extras == null)
			{
				extras = datasExtra;
			}

			if (index == m_currentIndex && currentSubGui != null && currentSubGui.gameObject.activeSelf)
			{
				currentSubGui.PutExtra(extras);
				return;
			}

			GUIBase[] subGuis = subGuisList;
			if (index < 0 || index >= subGuis.Length || subGuis[index] == null)
			{
				Debug.LogErrorFormat("{0}: there is no sub GUI {1} ({2} sub GUIs)", name, index, subGuis.Length);
				return;
			}

			GUIBase lastSubGui = currentSubGui;
			// Set first: an instant transition runs the hide callback below straight away.
			m_currentIndex = index;
			if (lastSubGui != null && !lastSubGui.gameObject.activeInHierarchy)
			{
				lastSubGui.gameObject.SetActive(false);
			}
			else if (lastSubGui != null)
			{
				lastSubGui.LostFocus();
				lastSubGui.BeginTransition(false, delegate
				{
					// A panel shown again before its hide ended stays.
					if (lastSubGui != currentSubGui)
					{
						lastSubGui.gameObject.SetActive(false);
					}
				});
			}

			SetSubGui(index, extras);
		}

		private void SetSubGui(int index, Dictionary<object, object> extras)
		{
			GUIBase[] subGuis = subGuisList;
			if (index < 0 || index >= subGuis.Length || subGuis[index] == null)
			{
				Debug.LogErrorFormat("{0}: there is no sub GUI {1} ({2} sub GUIs)", name, index, subGuis.Length);
				return;
			}

			m_currentIndex = index;
			GUIBase subGui = subGuis[index];
			subGui.PutExtra(extras);
			subGui.gameObject.SetActive(true);
			subGui.BeginTransition(true);

			if (inputActive)
			{
				FocusSubGuiLater();
			}
		}

		public override void Focus()
		{
			base.Focus();
			FocusSubGuiLater();
		}

		public override void LostFocus()
		{
			base.LostFocus();
			if (m_focusSubGuiCoroutine != null)
			{
				StopCoroutine(m_focusSubGuiCoroutine);
				m_focusSubGuiCoroutine = null;
			}
			if (currentSubGui != null)
			{
				currentSubGui.LostFocus();
			}
		}

		/// <summary>
		/// The back key goes to the panel that shows (its accept, no or close).
		/// </summary>
		public override void OnCancel()
		{
			base.OnCancel();
			if (currentSubGui != null)
			{
				currentSubGui.OnCancel();
			}
		}

		/// <summary>
		/// A panel switched on now runs its Start (which turns its input off) before the next
		/// frame's updates, so it gets the focus one frame later.
		/// </summary>
		private void FocusSubGuiLater()
		{
			if (!isActiveAndEnabled)
			{
				return;
			}
			if (m_focusSubGuiCoroutine != null)
			{
				StopCoroutine(m_focusSubGuiCoroutine);
			}
			m_focusSubGuiCoroutine = StartCoroutine(FocusSubGuiRoutine());
		}

		private IEnumerator FocusSubGuiRoutine()
		{
			yield return null;
			m_focusSubGuiCoroutine = null;
			GUIBase subGui = currentSubGui;
			if (inputActive && subGui != null && subGui.gameObject.activeInHierarchy)
			{
				subGui.Focus();
			}
		}
	}
}
