using BR.UI;
using UnityEngine.UI;
using Xunit;

public class RemoteConfigTests : GameTest
{
    /// <summary>
    /// The start waits for both remote configs, and the store shows what the settings file sets: the hoverboard's price
    /// from the native plugin's properties ("price_csmBoard") times Firebase's price multiplier ("product_price_multiplier").
    /// </summary>
    [Fact]
    public void J3_RemoteConfig()
    {
        RemoteSettings("{ \"price_csmBoard\": \"400\", \"product_price_multiplier\": 2 }");

        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnConsumableShop");

        var store = StoreScenes.RunToScreen<GUIConsumableStore>(ConstGUI.consumableShop);
        Assert.Equal("800", store.transform.Find("Consumables/Viewport/Content/CardBoard/Price").GetComponent<Text>().text);
        AssertNoExceptions();
    }
}
