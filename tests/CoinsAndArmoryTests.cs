/*
 * Saves coins or armory state, then drops the singleton with Fresh so the next Instance reads
 * PlayerPrefs again, and checks what comes back. Each test starts with 300 coins, as the sums
 * show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Coins and armory are kept in PlayerPrefs and read back by fresh singletons, as on the next start.</summary>
public class CoinsAndArmoryTests : World
{
    private static int ReloadedCoins()
    {
        Fresh(typeof(VirtualCurrencyManager), "_Instance");
        return Coins;
    }

    private static Armory ReloadedArmory()
    {
        Fresh(typeof(Armory), "_Instance");
        return Armory.Instance;
    }

    [Fact]
    public void TheBalanceIsSavedWithItsCheckValueAndReadBack()
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(120);

        // 300 starting coins plus 120 gives 420, and the check value is stored beside the balance
        // as 32 lowercase hex characters under its own key.
        Assert.Equal(420, ReloadedCoins());
        Assert.Matches("^[0-9a-f]{32}$", PlayerPrefs.GetString("TotCur_SC"));
    }

    [Fact]
    public void OnlyAChangeFiresTheEventAndOnlyASavingChangeIsKept()
    {
        int changes = 0;
        VirtualCurrencyManager.Instance.OnCurrencyChanged = () => changes++;
        // Adding zero changes nothing, so no event fires. The 50 added with false fires the event
        // and shows 350 but is not saved, so a reload gives 300.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(0);
        VirtualCurrencyManager.Instance.AddVirtualCurrency(50, false);

        Assert.Equal(1, changes);
        Assert.Equal(350, Coins);
        Assert.Equal(300, ReloadedCoins());
    }

    /// <summary>
    /// Overwriting the balance without its check value, or blanking the check value, makes the
    /// reload drop the saved 500 and fall back to 300.
    /// </summary>
    [Theory]
    [InlineData("TotCur", "9999")]
    [InlineData("TotCur_SC", "")]
    public void ATamperedBalanceOrAMissingCheckValueResetsTheBalance(string key, string value)
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(200);
        PlayerPrefs.SetString(key, value);

        Assert.Equal(300, ReloadedCoins());
    }

    [Fact]
    public void ASpendNeverGoesBelowZero()
    {
        // Spending 500 from 300 clamps at 0, and at 0 coins only a zero price can be bought.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(-500);

        Assert.Equal(0, ReloadedCoins());
        Assert.True(VirtualCurrencyManager.Instance.CanBuyThisItem(0));
        Assert.False(VirtualCurrencyManager.Instance.CanBuyThisItem(1));
    }

    [Fact]
    public void DronesAndLevelsAreSavedAndReadBackByANewArmory()
    {
        Assert.Equal(new[] { DroneNames.SIMPLEDRONE }, Armory.Instance.Drones.Select(d => d.DroneName));
        Armory.Instance.AddDroneToArmory(DroneNames.GX512, 100);
        DroneArmoryInfo bought = Armory.Instance.Drones[1];
        bought.SetSpeed(3, true);
        bought.SetStrength(2, true);
        bought.SetFireRate(4, false);

        Armory armory = ReloadedArmory();
        DroneArmoryInfo gx = armory.Drones.Single(d => d.DroneName == DroneNames.GX512);
        Assert.True(armory.HasThisDrone(DroneNames.SIMPLEDRONE));
        Assert.False(armory.HasThisDrone(DroneNames.PREDATOR));
        // Speed 3 and Strength 2 were set with true and come back; FireRate 4 was set with false
        // and reloads as 2.
        Assert.Equal(new[] { 3, 2, 2 }, new[] { gx.Speed, gx.Strength, gx.FireRate });
        Assert.Equal(new[] { 4, 3, 4 }, new[] { gx.MaxSpeed, gx.MaxStrength, gx.MaxFireRate });
    }

    [Fact]
    public void ABoughtDroneStaysPaidForAfterARestart()
    {
        Armory.Instance.AddDroneToArmory(DroneNames.GX512, 100);

        Assert.True(ReloadedArmory().HasThisDrone(DroneNames.GX512));
        // The 100 paid for the drone stays spent: 300 - 100 leaves 200 after the reload.
        Assert.Equal(200, ReloadedCoins());
    }
}
