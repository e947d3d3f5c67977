/*
 * Builds the armory screen for each test and drives its buttons and purchase calls directly.
 * Results are read back from the coin count and its label, the popup's title and message, the
 * active tab, and the drones the Armory singleton holds after Fresh on its _Instance. The
 * assertions start every test at 300 coins, so each price shows as a difference: a GX512 costs
 * 200, and a first speed upgrade of the starting drone costs 100.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The armory screen as the example builds it: buying drones, upgrades, the coin store and its popups.</summary>
public class ArmoryTests : World
{
    private readonly ArmoryScene armory = new ArmoryScene { Print = t => { } };

    public ArmoryTests()
    {
        Fresh(typeof(Purchaser), "m_StoreController");
        armory.Build();
        Engine.Frame();
    }

    /// <summary>
    /// Null while the popup is hidden; otherwise the title and message joined by a colon, as in
    /// Oopps: Not enough coins!
    /// </summary>
    private string Shown
    {
        get { return armory.Popup.gameObject.activeSelf ? armory.Popup.TextTitle.text + ": " + armory.Popup.TextMessage.text : null; }
    }

    private static DroneArmoryInfo Saved(DroneNames drone)
    {
        // Fresh on _Instance comes before the lookup, and FirstOrDefault gives null for a drone
        // the armory lacks, which the PREDATOR check relies on.
        Fresh(typeof(Armory), "_Instance");
        return Armory.Instance.Drones.FirstOrDefault(d => d.DroneName == drone);
    }

    private void AssertCoins(int coins)
    {
        Assert.Equal(coins, Coins);
        Assert.Equal(coins.ToString(), armory.Manager.TextCoins.text);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Only the chosen panel is active, and a tab button shows its active background only when it
    /// is the chosen tab.
    /// </summary>
    private void AssertTab(bool shop)
    {
        Assert.Equal(shop, armory.Manager.ShopPanel.activeSelf);
        Assert.Equal(!shop, armory.Manager.CustomizePanel.activeSelf);
        foreach (TabButton tab in new[] { armory.Manager.ShopTabButton, armory.Manager.CustomizeTabButton })
        {
            Assert.Same(shop == (tab == armory.Manager.ShopTabButton) ? tab.ActiveBackground : tab.InactiveBackground, tab.GetComponent<Image>().sprite);
        }
    }

    private void AssertSpeedBar(int active, int inactive)
    {
        Transform bar = armory.CustomizeManager.CustomizePanels.First(p => p.DroneName == DroneNames.SIMPLEDRONE).SpeedProgressbar.transform;
        // Items are counted by clone name, because Instantiate appends (Clone) to the source name.
        Assert.Equal(active, bar.Cast<Transform>().Count(t => t.name == "ActiveItem(Clone)"));
        Assert.Equal(inactive, bar.Cast<Transform>().Count(t => t.name == "InactiveItem(Clone)"));
    }

    [Fact]
    public void BuyingADroneTakesItsPriceAndAddsItToTheSavedArmory()
    {
        ArmoryBuyButton speed = armory.UpgradeButton(DroneNames.GX512, "Speed");
        speed.TryBuy();
        // Upgrading a drone that is not owned yet fails before any coins are spent.
        Assert.Equal("Oopps: Can't buy this item", Shown);
        armory.Manager.ShowShopTab();

        armory.DroneBuyManager.BuyDrone("GX512");

        AssertCoins(100);
        Assert.Equal("New drone acquired: You can upgrade new drone", Shown);
        Assert.Equal(new[] { "BuyTWOBITS", "BuyMONSTERDRONE", "BuyALIENDRONE", "BuyPREDATOR" },
            armory.DroneBuyManager.DroneBuyInfos.Where(d => d.BuyButton.gameObject.activeSelf).Select(d => d.BuyButton.name));
        armory.Popup.PositiveButtonClick();
        // The new-drone popup's positive button switches to the customize tab, the reverse of the
        // shop tab chosen above.
        AssertTab(false);
        Assert.Equal(1, Saved(DroneNames.GX512).Speed);
        speed.TryBuy();
        Assert.Equal(2, Saved(DroneNames.GX512).Speed);
        AssertCoins(0);
    }

    [Fact]
    public void AnUpgradeRaisesTheLevelTakesThePriceAndRaisesTheNextPrice()
    {
        ArmoryBuyButton speed = armory.UpgradeButton(DroneNames.SIMPLEDRONE, "Speed");
        Text label = speed.transform.FindChild("Text").GetComponent<Text>();
        // The starting drone begins at speed 2 with its next upgrade priced at 100, so the bar
        // shows 2 active and 2 inactive items.
        Assert.Equal("100", label.text);
        AssertSpeedBar(2, 2);

        speed.TryBuy();
        Engine.Frame();

        // After one upgrade, 300 - 100 = 200 coins, the next price is 150, and one inactive item
        // has turned active; the second upgrade costs 150, leaving 50.
        AssertCoins(200);
        Assert.Null(Shown);
        Assert.Equal(3, Saved(DroneNames.SIMPLEDRONE).Speed);
        Assert.Equal("150", label.text);
        AssertSpeedBar(3, 1);
        speed.TryBuy();
        AssertCoins(50);
        Assert.Equal("300", label.text);
        Assert.Equal(1, Saved(DroneNames.SIMPLEDRONE).FireRate);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TooFewCoinsShowsThePopupWhoseButtonOpensTheShopAndCantBuyOpensNothing(bool upgrade)
    {
        armory.Manager.ShowCustomizeTab();
        if (upgrade)
        {
            // Taking 250 from 300 leaves 50, short of the 100 upgrade price; the PREDATOR branch
            // fails with all 300 coins, so that drone costs more.
            VirtualCurrencyManager.Instance.AddVirtualCurrency(-250);
            armory.UpgradeButton(DroneNames.SIMPLEDRONE, "Speed").TryBuy();
        }
        else
        {
            armory.DroneBuyManager.BuyDrone("PREDATOR");
        }

        AssertCoins(upgrade ? 50 : 300);
        Assert.Equal("Oopps: Not enough coins!", Shown);
        armory.Popup.PositiveButtonClick();
        AssertTab(true);
        Assert.Null(Saved(DroneNames.PREDATOR));
        Assert.Equal(2, Saved(DroneNames.SIMPLEDRONE).Speed);

        // Back on the customize tab, so the can't-buy popup's button can be seen to leave the tab
        // unchanged.
        armory.Manager.ShowCustomizeTab();
        armory.UpgradeButton(DroneNames.GX512, "Speed").TryBuy();
        Assert.Equal("Oopps: Can't buy this item", Shown);
        armory.Popup.PositiveButtonClick();
        AssertTab(false);
    }

    [Fact]
    public void APurchaseInTheStoreEndsInTheFailurePopupAndAddsNoCoins()
    {
        armory.Manager.ShowShopTab();
        Engine.Frame();

        armory.Purchaser.Buy2000Coins();

        Assert.Equal("Something went wrong :(: PaymentDeclined", Shown);
        AssertCoins(300);
    }

    [Theory]
    [InlineData("2000coins", 16000)]
    [InlineData("5000coins", 40000)]
    [InlineData("10000coins", 80000)]
    [InlineData("50000coins", 400000)]
    public void ABoughtProductAddsItsCoinsAndShowsTheSuccessPopup(string product, int coins)
    {
        // Each product adds eight times the number in its id, and the total must hold after Fresh
        // on the currency manager's _Instance.
        Assert.Equal(PurchaseProcessingResult.Complete, armory.Purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(product))));

        AssertCoins(300 + coins);
        Assert.Equal("Success: Purchased successfuly", Shown);
        Fresh(typeof(VirtualCurrencyManager), "_Instance");
        Assert.Equal(300 + coins, Coins);
    }
}
