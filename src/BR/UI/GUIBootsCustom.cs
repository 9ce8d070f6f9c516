/*
 * Store page that lists the selected character's boots products and reports that character's
 * current customization value for part B.
 */
namespace BR.UI
{
	using Store;
	using System.Collections.Generic;
	
	public class GUIBootsCustom : GUIStoreCustomBase
	{
		internal override List<BusCharacterCustomizationPartProduct> GetProducts()
		{
			return BusInventory.Instance.GetCharacterCustomizationBootsProduct(BusInventory.Instance.selectedCharacter);
		}

		internal override string GetCurrentPartSelected()
		{
			return busRushCharacter.customization.GetCustomization(CustomizationPart.B);
		}
	}

}
