using System.Collections.Generic;
using UnityEngine;

namespace AlbeTix.Store
{
	/// <summary>
	/// Provides unique Ids for IAPs on the different stores.
	/// </summary>
	[System.Serializable]
	public class IAPIdProvider
	{
		public IAPIdProvider(string gplay, string itunes, string amazon,
							string samsung, string windowsStore)
		{
			Set(gplay, itunes, amazon, samsung, windowsStore);
		}

		/// <summary>
		/// Leaves every id null; the id list is built on first use.
		/// </summary>
		public IAPIdProvider()
		{
			
		}

		[SerializeField]
		string m_googlePlay;
		[SerializeField]
		string m_itunes;
		[SerializeField]
		string m_amazon;
		[SerializeField]
		string m_samsung;
		[SerializeField]
		string m_windowsStore;

		/// <summary>
		/// Gets or sets the product id for the GooglePlay store.
		/// </summary>
		public string googlePlay
		{
			set
			{
				m_googlePlay = value;
			}
			get
			{
				return m_googlePlay;
			}
		}

		/// <summary>
		/// Gets or sets the product id for the iTunes store.
		/// </summary>		
		public string itunes
		{
			set
			{
				m_itunes = value;
			}
			get
			{
				return m_itunes;
			}
		}

		/// <summary>
		/// Gets or sets the product id for the Amazon store.
		/// </summary>
		public string amazon
		{
			set
			{
				m_amazon = value;
			}
			get
			{
				return m_amazon;
			}
		}

		/// <summary>
		/// Gets or sets the product id for the Samsung store.
		/// </summary>
		public string samsung
		{
			set
			{
				m_samsung = value;
			}
			get
			{
				return m_samsung;
			}
		}

		/// <summary>
		/// Gets or sets the product id for the Windows store.
		/// </summary>
		public string windowsStore
		{
			set
			{
				m_windowsStore = value;
			}
			get
			{
				return m_windowsStore;
			}
		}


		/// <summary>
		/// Not serialized, so it is null after loading and is rebuilt lazily. Setting one id
		/// through its property does not refresh it, but Set, AnyValidId and Contains do.
		/// </summary>
		private List<string> m_all;

		/// <summary>
		/// Gets an array containing all Ids.
		/// </summary>
		public string[] all
		{
			get
			{
				if (m_all == null)
					UpdateAll();
				// Returns a copy in the fixed order Google Play, iTunes, Amazon, Samsung, Windows.
				// Null ids keep their slots.
				return m_all.ToArray();
			}
		}

		#region Methods

		/// <summary>
		/// Sets the ids for different platforms.
		/// </summary>
		/// <param name="gplay">Google Play Store Id.</param>
		/// <param name="itunes">Apples AppStore Id.</param>
		/// <param name="amazon">Amazon Id.</param>
		/// <param name="samsung">Samsung Id.</param>
		/// <param name="windowsStore">Windows Id.</param>
		public void Set(string gplay, string itunes, string amazon, 
						 string samsung, string windowsStore)
		{
			googlePlay = gplay;
			this.itunes = itunes;
			this.amazon = amazon;
			this.samsung = samsung;
			this.windowsStore = windowsStore;

			UpdateAll();
		}

		/// <summary>
		/// Determines whether or not any platform specific Id is defined.
		/// </summary>
		public bool AnyValidId()
		{
			// Rebuilt first so ids changed through the properties are seen. Null or empty ids do
			// not count.
			UpdateAll();
			foreach (string id in all)
			{
				if (id != null && id.Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether this iap provider contains the specified id for any platform.
		/// </summary>
		/// <returns><c>true</c> if this provider contains the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="iap">Iap.</param>
		public bool Contains(string iap)
		{
			// Exact, case-sensitive match against every store. A null argument matches any store
			// whose id is null.
			UpdateAll();
			return m_all.Contains(iap);
		}

		/// <summary>
		/// Reuses one list, which always holds exactly five entries, one per store.
		/// </summary>
		void UpdateAll()
		{
			if (m_all == null)
				m_all = new List<string>();
			m_all.Clear();
			m_all.Add(googlePlay);
			m_all.Add(itunes);
			m_all.Add(amazon);
			m_all.Add(samsung);
			m_all.Add(windowsStore);
		}

		#endregion


	}
}
