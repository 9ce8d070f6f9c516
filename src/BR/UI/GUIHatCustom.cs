/*
 * Store page that lists the selected character's head products and reports that character's
 * current customization value for part H.
 */
namespace BR.UI
{
	using Store;
	using System.Collections.Generic;
	
	public class GUIHatCustom : GUIStoreCustomBase
	{
		internal override List<BusCharacterCustomizationPartProduct> GetProducts()
		{
			return BusInventory.Instance.GetCharacterCustomizationHeadProduct(BusInventory.Instance.selectedCharacter);
		}
		
		internal override string GetCurrentPartSelected()
		{
			return busRushCharacter.customization.GetCustomization(CustomizationPart.H);
		}
	}
	
}
