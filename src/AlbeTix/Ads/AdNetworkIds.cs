/*
 * Keeps a list of ad placements, each an AdType with a list of AdProviders/id pairs, edited in the
 * Unity inspector through the serialized private fields. SerializeAdPlacements flattens the whole
 * list into one '#'-separated string. It writes the placement count, then for each placement its
 * type and network count, then each network's name and id. For example, one placement with two
 * networks gives "1#type#2#name1#id1#name2#id2". SerializeTestDevices joins device ids with the
 * same separator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AlbeTix.Ads
{
	public class AdNetworkIds : MonoBehaviour 
	{
		[System.Serializable]
		public class AdNetwork
		{
			[SerializeField]
			private AdProviders m_name;	
			[SerializeField]
			private string m_id;

			public AdProviders name 
			{ 
				get
				{
					return m_name;
				} 
				set
				{
					m_name = value;
				}
			}

			public string id 
			{ 
				get
				{
					return m_id;
				} 
				set
				{
					m_id = value;
				}
			}
		}

		[System.Serializable]
		public class AdPlacement
		{
			[SerializeField]
			private AdType m_placementId;	
			[SerializeField]
			private List<AdNetwork> m_networks;

			public AdType placementId 
			{ 
				get
				{
					return m_placementId;
				} 
				set
				{
					m_placementId = value;
				}
			}

			public List<AdNetwork> networks 
			{ 
				get
				{
					return m_networks;
				} 
				set
				{
					m_networks = value;
				}
			}
		}

		[SerializeField]
		private List<AdPlacement> m_placements;

		public List<AdPlacement> placements 
		{ 
			get
			{
				return m_placements;
			} 
			set
			{
				m_placements = value;
			}
		}

		/// <summary>
		/// List.AddRange throws ArgumentNullException when testDevices is null, and an empty array
		/// returns an empty string.
		/// </summary>
		public static string SerializeTestDevices(string[] testDevices)
		{
			List<string> str = new List<string>();
			str.AddRange(testDevices);
			return string.Join("#", str.ToArray());
		}

		public string SerializeAdPlacements()
		{
			List<string> strTokens = new List<string>();

			// Each list is preceded by its count, so a reader that splits on '#' knows how many
			// tokens belong to it; both m_placements and every networks list must be non-null
			// here.
			strTokens.Add(m_placements.Count.ToString());

			foreach(AdPlacement placement in m_placements)
			{
				strTokens.Add(placement.placementId.ToString());
				strTokens.Add(placement.networks.Count.ToString());

				foreach(AdNetwork network in placement.networks)
				{
					strTokens.Add(network.name.ToString());
					strTokens.Add(network.id);
				}
			}

			return string.Join("#", strTokens.ToArray());
		}
	}
}
