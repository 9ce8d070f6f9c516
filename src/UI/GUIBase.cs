/*
 * Base class for GUI screens. It finds or adds a transition component on first use and forwards
 * the transition calls to it, and it switches input on and off by toggling the raycast targets of
 * the screen's graphics. It also carries a dictionary of extras that other code fills before the
 * screen reads them. Start turns input off, so a screen takes no input until Focus is called, and
 * Focus also broadcasts the focus event with this screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace UI
{
	public abstract class GUIBase : UIBehaviour, IGUITransition
	{

		[SerializeField]
		protected GUITransitionBase m_guiTransition;
		protected bool m_inputActive = false;

		private GUIBase m_guiParent;

		protected List<Graphic> m_grapichsDisabled = new List<Graphic>();

		private Dictionary<object, object> m_objsExtras = new Dictionary<object, object>();

		/// <summary>
		/// Uses the serialized component, otherwise one on this object, otherwise adds a
		/// GUITransitionDefault, so the value is not null after the first read.
		/// </summary>
		protected GUITransitionBase guiTransition
		{
			get
			{
				if (m_guiTransition == null)
				{
					m_guiTransition = GetComponent<GUITransitionBase>();
					if (m_guiTransition == null)
					{
						m_guiTransition = gameObject.AddComponent<GUITransitionDefault>();
					}
				}
				return m_guiTransition;
			}
		}

		public virtual bool inputActive
		{
			get
			{
				return m_inputActive;
			}

			// Turning input off records only the graphics that had raycasts on, and turning it on
			// restores just those, so graphics that were off beforehand stay off. Turning it off a
			// second time finds nothing left to record.
			set
			{

				if(value)
				{
						foreach(Graphic grap in m_grapichsDisabled)
						{
							grap.raycastTarget = true;
						}
						m_grapichsDisabled.Clear();
				}
				else
				{
					Graphic[] gps = GetComponentsInChildren<Graphic>();
					foreach(Graphic grap in gps)
					{
						if(grap.raycastTarget)
						{
							grap.raycastTarget = false;
							m_grapichsDisabled.Add(grap);
						}
					}
				}
				m_inputActive = value;

			}
		}

		/// <summary>
		/// Searches from the parent upward so this screen does not find itself; a null result is
		/// not cached, and the search repeats on the next read.
		/// </summary>
		public  GUIBase guiParent
		{
			get
			{
				if (m_guiParent == null)
				{
					m_guiParent = transform.parent.GetComponentInParent<GUIBase>();
				}
				return m_guiParent;
			}
		}

		protected override void Awake()
		{

			base.Awake();

		}

		protected override void Start()
		{
			base.Start();
			inputActive = false;
		}
		public virtual void OnCancel()
		{

		}

		public virtual void LostFocus()
		{
			inputActive = false;
		}

		public virtual void Focus()
		{
			inputActive = true;
			Messenger.Broadcast<GUIBase>((uint)BusEvent.GUIManagerEvents.FocusUI, this);
		}

		public virtual void TransitionStart()
		{

		}
		public virtual void TransitionFinish()
		{
		}
		public virtual void CloseGUI()
		{

		}
		public virtual void OpenGUI()
		{

		}



		public virtual bool isTransition { get { return guiTransition.isTransition; } }
		public virtual Coroutine BeginTransition(bool activeState, Action callback = null) { return guiTransition.BeginTransition(activeState, callback); }
		public virtual Coroutine GetTransition() { return guiTransition.GetTransition(); }
		public virtual Coroutine RevertTransition() { return guiTransition.RevertTransition(); }

		protected Dictionary<object, object> datasExtra { get { return m_objsExtras; } }

		/// <summary>
		/// Refuses a key that is already present, keeping its first value, and logs an error.
		/// </summary>
		public bool PutExtra(object key, object data)
		{
			if (!m_objsExtras.ContainsKey(key))
			{
				m_objsExtras.Add(key, data);
				return true;
			}
			Debug.LogErrorFormat("Key {0} Has already been sent", key);
			return false;
		}

		/// <summary>
		/// Replaces the whole extras dictionary with the given one rather than a copy, dropping
		/// anything put before; later PutExtra calls add to that same dictionary.
		/// </summary>
		public bool PutExtra(Dictionary<object, object> datas)
		{
			if (datas == null)
				return false;
			m_objsExtras = datas;
			return true;
		}

		/// <summary>
		/// Puts a flat key, value, key, value… list, e.g. PutExtra("title", t, "callback", c). Each
		/// pair goes through PutExtra(key, data), so a key already present keeps its first value. A
		/// trailing key with no value is dropped with a warning. False if any pair was refused.
		/// </summary>
		public bool PutExtra(params object[] keyValues)
		{
			if (keyValues == null)
				return false;
			if (keyValues.Length % 2 != 0)
			{
				Debug.LogWarningFormat("PutExtra: key {0} has no value", keyValues[keyValues.Length - 1]);
			}
			bool allPut = true;
			for (int i = 0; i < keyValues.Length - 1; i += 2)
			{
				allPut &= PutExtra(keyValues[i], keyValues[i + 1]);
			}
			return allPut;
		}

		/// <summary>
		/// Puts key/value pairs on another screen, usually GUIManager.instance.currentGUI right after
		/// ShowPopup has made the new popup current (its Start has not run yet, so it still reads
		/// them). A null screen is logged and skipped.
		/// </summary>
		public static bool PutExtra(GUIBase gui, params object[] keyValues)
		{
			if (gui == null)
			{
				Debug.LogError("PutExtra: there is no screen to put the extras on");
				return false;
			}
			return gui.PutExtra(keyValues);
		}

		/// <summary>
		/// A null key returns the default without reaching the dictionary.
		/// </summary>
		public object GetObjectExtra(object key, object defaultValue = null)
		{
			if (key != null && m_objsExtras.ContainsKey(key))
			{
				return m_objsExtras[key];
			}
			return defaultValue;
		}

		/// <summary>
		/// The stored value must already be a T (a boxed T for value types), and no conversion
		/// happens; an int 3 read through GetFloatExtra returns the default.
		/// </summary>
		public T GetObjectExtra<T>(object key, T defaultValue = default(T))
		{
			object valueReturn = GetObjectExtra(key, null);
			if (valueReturn != null && valueReturn is T)
				return (T)valueReturn;
			return defaultValue;
		}

		#region t simple
		/// <summary>
		/// These shortcuts follow the same exact-type rule as GetObjectExtra&lt;T&gt;.
		/// </summary>
		public string GetStringExtra(object key, string defaultValue = "")
		{
			return GetObjectExtra<string>(key, defaultValue);
		}

		public int GetIntExtra(object key, int defaultValue = 0)
		{
			return GetObjectExtra<int>(key, defaultValue);
		}
		public short GetShortExtra(object key, short defaultValue = 0)
		{
			return GetObjectExtra<short>(key, defaultValue);
		}
		public float GetFloatExtra(object key, float defaultValue = 0f)
		{
			return GetObjectExtra<float>(key, defaultValue);
		}

		public bool GetBoolExtra(object key, bool defaultValue = false)
		{
			return GetObjectExtra<bool>(key, defaultValue);
		}

		#endregion
	}
}
