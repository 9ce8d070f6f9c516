/*
 * Server region picker. The index saved under "id_server_region" (0 when unset) is reselected on
 * Start. A click stores the new index and reselects it. Selection is shown by turning on the
 * "BGRegionSelected" child of the button at that index and turning it off on every other button.
 * GetRegionName maps enum values to region code strings.
 */
using UnityEngine;

namespace BR.UI
{
	public class GUISelectServerRegion : global::UI.GUIBase
	{
		[SerializeField]
		RectTransform m_regionContent;
		
		
		public enum ServerRegion
		{
			eu_ohio,
			eu_virginia,
			eu_california,
			eu_oregon,
			asia_munbai,
			asia_seoul,
			asia_singapore,
			asia_sydney,
			asia_tokyo,
			canada_montreal,
			ue_frankfurt,
			ue_ireland,
			ue_london,
			southamerica_saopaulo
		}
		
		/// <summary>
		/// Each listed value maps to one fixed code string. Enum values without a case fall through
		/// to default and return string.Empty.
		/// </summary>
		public string GetRegionName ( ServerRegion regionName )
		{
			switch(regionName)
			{
				case ServerRegion.eu_ohio:
					return "us-east-2";
					
				case ServerRegion.eu_virginia:
					return "us-east-1";
					
				case ServerRegion.eu_california:
					return "us-west-1";
					
				case ServerRegion.eu_oregon:
					return "us-west-2";
					
				case ServerRegion.asia_seoul:
					return "ap-northeast-2";
					
				case ServerRegion.asia_singapore:
					return "ap-southeast-1";
					
				case ServerRegion.asia_sydney:
					return "ap-southeast-2";
					
				case ServerRegion.asia_tokyo:
					return "ap-northeast-1";
					
				case ServerRegion.canada_montreal:
					return "ca-central-1";
					
				case ServerRegion.ue_frankfurt:
					return "eu-central-1";
					
				case ServerRegion.ue_ireland:
					return "eu-west-1";
					
				case ServerRegion.ue_london:
					return "eu-west-2";
					
				case ServerRegion.southamerica_saopaulo:
					return "sa-east-1";
					
				default:
					return string.Empty;
			}
		}
		
		protected override void Start() 
		{
			base.Start();
			SelectRegion(FilePlayerPrefs.GetInt("id_server_region", 0));	
		}
		
		public void SelectRegionOnClick(int index)
		{
			// The index is saved before the highlight changes, so the choice persists even if the
			// screen closes right away.
			FilePlayerPrefs.SetInt("id_server_region", index);
			SelectRegion(index);
		}
		
		void SelectRegion(int index)
		{
			// Buttons are matched by child order, so a stored index must equal the sibling index
			// of its button under m_regionContent. An index outside 0..childCount-1 leaves every
			// highlight off.
			int _numChild = m_regionContent.childCount;
			
			for(int i = 0; i < _numChild; i++)
			{
				Transform _regionButton = m_regionContent.GetChild(i);
				_regionButton.Find("BGRegionSelected").gameObject.SetActive(i == index);
			}
		}
		
		public override void OnCancel()
		{
			base.OnCancel();
			global::UI.GUIManager.instance.BackUI(null, false);
		}
	}
}
