/*
 * Store page that lists the selected character's legs products and reports that character's
 * current customization value for part L.
 */
namespace BR.UI
{
	using Store;
	using System.Collections.Generic;
	
	public class GUIPantCustom : GUIStoreCustomBase
	{
		internal override List<BusCharacterCustomizationPartProduct> GetProducts()
		{
			return BusInventory.Instance.GetCharacterCustomizationLegsProduct(BusInventory.Instance.selectedCharacter);
		}
		
		internal override string GetCurrentPartSelected()
		{
			return busRushCharacter.customization.GetCustomization(CustomizationPart.L);
		}
	}
	
}
