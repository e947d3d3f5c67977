/*
 * Exercises powerups on a started bot fight from FightWorld. Most tests skip spawning and hand a
 * powerup straight to a drone by calling DroneGotThisPowerup on the prefab that Prefab finds by
 * name in the scene's in-fight list. The spawning tests instead pass a probability of 1 to Ready,
 * so that crossing the health threshold spawns a powerup every time, while the others keep the
 * default of 0. The last three tests cover the start powerups, which the player picks before the
 * fight and pays for with coins when tapping them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerupTests : FightWorld
{
    private Powerup Prefab(string name)
    {
        return Scene.InFightPowerups.First(p => p.Name == name).PowerupPrefab;
    }

    [Fact]
    public void BelowTheThresholdAPowerupSpawnsBesideTheDroneAndTouchingItTakesIt()
    {
        // A probability of 1 makes each spawn chance succeed, so the damage below is enough to
        // produce a powerup.
        Player player = Ready(1);

        // 65 damage leaves 35 health, under the threshold; the powerup appears at x = 4, beside
        // the player, somewhere between heights 3 and 17.
        player.AddDamage(65);
        Powerup powerup = Object.FindObjectsOfType<Powerup>().Single();
        Assert.Equal(4, powerup.transform.position.x);
        Assert.InRange(powerup.transform.position.y, 3, 17);
        // Moving the body onto the powerup and running one frame lets the contact pick it up.
        player.GetComponent<Rigidbody2D>().position = powerup.transform.position;
        Engine.Frame();

        Assert.True(powerup.IsConsumed);
        // Unity's overloaded == reports the picked-up powerup as destroyed.
        Assert.True(powerup == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PowerupsSpawnOnlyBelowTheThresholdUpToTheMaxAFightAndOnlyWhatSuitsTheDrone()
    {
        Player player = Ready(1);
        foreach (PowerupInfo info in Scene.InFightPowerups)
        {
            // Health is allowed only on the SIMPLEDRONE and MultipleShot only on the GX512, and
            // every other powerup on no drone, so exactly one powerup can spawn for each side.
            info.PowerupPrefab.SuitableDrones = info.Name == "Health" ? new[] { DroneNames.SIMPLEDRONE }
                : info.Name == "MultipleShot" ? new[] { DroneNames.GX512 } : new DroneNames[0];
        }

        player.AddDamage(25);
        // 25 damage leaves 75 health, above the threshold, so nothing spawns.
        Assert.Empty(Object.FindObjectsOfType<Powerup>());
        player.AddDamage(40);
        player.AddDamage(10);
        // Only one Health is found after the second hit, because the first hit below the threshold
        // already used the fight's single allowed spawn.
        Assert.IsType<Powerup_Health>(Object.FindObjectsOfType<Powerup>().Single());
        Bot.AddDamage(65);
        // The bot still gets its own spawn, at x = 26 beside it, even though the player has used
        // its allowance.
        Assert.Equal(26, Object.FindObjectsOfType<PowerupMultipleShot>().Single().transform.position.x);

        Scene.PowerupManager.MaxInFightPowerup = 2;
        player.AddDamage(5);
        // Raising the limit to 2 lets the player's next hit add a second Health.
        Assert.Equal(2, Object.FindObjectsOfType<Powerup_Health>().Length);
        Scene.PowerupManager.Reset();
        // The frame lets the destruction started by Reset take effect before the count is checked.
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<Powerup>());
        player.AddDamage(5);
        // After Reset the count starts over, so one new Health spawns.
        Assert.Single(Object.FindObjectsOfType<Powerup_Health>());
    }

    [Fact]
    public void HealthAddsItsValueUpToTheMaximum()
    {
        Player player = Ready();
        player.AddDamage(50);
        Bot.AddDamage(50);

        // Starting from 50 health, one Health brings each drone to 80, so it adds 30.
        Prefab("Health").DroneGotThisPowerup(player);
        Prefab("Health").DroneGotThisPowerup(Bot);
        Assert.Equal(80, player.currentHealth);
        Assert.Equal(0.8f, BotBar, 3);
        Prefab("Health").DroneGotThisPowerup(player);
        // 80 + 30 is capped at the maximum of 100.
        Assert.Equal(100, player.currentHealth);
    }

    [Theory]
    [InlineData("Shield", 4, 0)]
    [InlineData("ShotReflector", 3, 3)]
    public void AShieldOrReflectorStopsShotsUntilWornOut(string name, int lasts, int turnedBack)
    {
        Player player = Ready();
        int botHits = 0;
        Bot.OnReceivedDamage = () => botHits++;
        Prefab(name).DroneGotThisPowerup(player);
        // The guard is the child of the player whose tag equals the powerup's name.
        Transform guard = player.transform.Cast<Transform>().Single(t => t.tag == name);

        // One shot more than the guard lasts: the guard is gone after shot number lasts, and the
        // extra shot does its 10 damage.
        for (int i = 1; i <= lasts + 1; i++)
        {
            Fly(BotFires());
            Assert.Equal(i > lasts ? 90 : 100, player.currentHealth);
            Assert.Equal(i < lasts, guard != null);
        }
        // The Shield only absorbs shots, while the ShotReflector sends each of its 3 shots back
        // into the bot.
        Assert.Equal(turnedBack, botHits);
    }

    [Theory]
    [InlineData("RocketWeapon", "Rocket")]
    [InlineData("SoundBlasterWeapon", "SoundBlaster")]
    public void AWeaponLastsItsShotCountThenTheFirstWeaponIsBack(string name, string weapon)
    {
        Player player = Ready();
        // Moves the bot out of the line of fire, so no hit changes the weapon's state.
        BotAside();
        Prefab(name).DroneGotThisPowerup(player);

        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(weapon, player.CurrentWeapon.WeaponName);
            // Waiting a second between presses lets the shot delay pass, so each press fires.
            Engine.Run(1);
            Assert.NotEqual(0, Fire(player));
        }
        Assert.Equal("Normal", player.CurrentWeapon.WeaponName);
        // After the three shots the first weapon is back with a shot delay of 0.8.
        Assert.Equal(0.8f, player.CurrentWeapon.ShotDelay, 4);
    }

    [Fact]
    public void MultipleShotFiresShotCountAtOnceForShotCountMaxPresses()
    {
        Player player = Ready();
        BotAside();
        Prefab("MultipleShot").DroneGotThisPowerup(player);

        // Four presses fire 3 shots each; the fifth press fires the single shot of the normal
        // weapon.
        foreach (int shots in new[] { 3, 3, 3, 3, 1 })
        {
            Engine.Run(1);
            Assert.Equal(shots, Fire(player));
        }
    }

    [Fact]
    public void FlipFlopTurnsGravityAndControlsOverForItsActiveTimeOrUntilTheRoundEnds()
    {
        Player player = Ready();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        var normal = (body.gravityScale, player.VerticalForce, player.transform.localScale.y);
        // Gravity, vertical force and vertical scale are all negated while the powerup acts.
        var flipped = (-normal.Item1, -normal.Item2, -normal.Item3);

        Prefab("FlipFlop").DroneGotThisPowerup(player);
        Assert.Equal(flipped, (body.gravityScale, player.VerticalForce, player.transform.localScale.y));
        Engine.Run(3.9f);
        // The effect lasts about 4 seconds: still flipped at 3.9 s, normal again at 4.1 s.
        Assert.Equal(flipped, (body.gravityScale, player.VerticalForce, player.transform.localScale.y));
        Engine.Run(0.2f);
        Assert.Equal(normal, (body.gravityScale, player.VerticalForce, player.transform.localScale.y));

        Prefab("FlipFlop").DroneGotThisPowerup(player);
        // Taking it twice in a row still leaves normal values 4.2 s later.
        Prefab("FlipFlop").DroneGotThisPowerup(player);
        Engine.Run(4.2f);
        Assert.Equal(normal, (body.gravityScale, player.VerticalForce, player.transform.localScale.y));

        Prefab("FlipFlop").DroneGotThisPowerup(player);
        // Reset on the drone ends the effect before its time runs out.
        player.Reset();
        Engine.Run(4.2f);
        Assert.Equal(normal, (body.gravityScale, player.VerticalForce, player.transform.localScale.y));
    }

    [Fact]
    public void LightsOffCoverTheScreenForAWhile()
    {
        Player player = Ready();

        Prefab("LightsOnOff").DroneGotThisPowerup(player);
        // The cover is the instantiated clone under the canvas, found by its clone name.
        Transform lights = Scene.Canvas.FindChild("LightsOff(Clone)");

        Assert.True(lights != null);
        Engine.Run(2.9f);
        Assert.True(lights != null);
        Engine.Run(0.2f);
        // The cover is destroyed between 2.9 and 3.1 seconds.
        Assert.True(lights == null);
    }

    [Fact]
    public void AShockwaveFreezesTheOpponentForFreezeTime()
    {
        Player player = Ready();
        // The bot is let loose and given half a second so it is already moving when the freeze
        // begins.
        Bot.enabled = true;
        Engine.Run(0.5f);

        Prefab("Shockwave").DroneGotThisPowerup(player);
        Vector3 frozen = Bot.transform.position;
        Engine.Run(2.9f);
        Assert.Equal(frozen, Bot.transform.position);
        Engine.Run(0.3f);
        // The freeze lasts about 3 seconds: no movement at 2.9 s, movement again at 3.2 s.
        Assert.NotEqual(frozen, Bot.transform.position);
    }

    [Fact]
    public void ChosenStartPowerupsShowOnThePanelAndATapUsesOneAndTakesItsPrice()
    {
        // The first two start powerups in the coin list are Health and Shield, and the panel shows
        // one button for each.
        Match.StartupPowerupInfos.AddRange(Scene.StartPowerupCoins.Take(2));
        Fight();
        Engine.Frame();
        StartPowerupButtonNew[] buttons = Object.FindObjectsOfType<StartPowerupButtonNew>();
        Assert.Equal(new[] { "Health", "Shield" }, buttons.Select(b => b.Powerup.name));
        Assert.True(Scene.PowerupManager.StartPowPanel.gameObject.activeSelf);
        int used = 0;
        Scene.PowerupManager.OnPowerupConsumed = () => used++;

        // A tap before the fight has started does nothing and costs nothing.
        buttons[1].ConsumePowerup();
        Assert.Equal(300, Coins);
        UntilFightStarts();
        buttons[1].ConsumePowerup();
        Engine.Frame();

        Assert.NotNull(Scene.GameManager.Player.GetComponentInChildren<Shield>());
        // The Shield costs 50 coins: 300 − 50 = 250.
        Assert.Equal(250, Coins);
        Assert.Equal(1, used);
        Assert.Equal(buttons.Take(1), Object.FindObjectsOfType<StartPowerupButtonNew>());
        // Only the Health button stays, and it is the one start powerup left.
        Assert.Equal(1, Scene.PowerupManager.ActiveStartupPowerupCount);
    }

    [Fact]
    public void WithNoStartPowerupChosenThePanelStaysHidden()
    {
        Fight();
        Engine.Frame();

        // With nothing chosen the panel stays hidden and no start powerup is counted.
        Assert.False(Scene.PowerupManager.StartPowPanel.gameObject.activeSelf);
        Assert.Equal(0, Scene.PowerupManager.ActiveStartupPowerupCount);
    }

    [Fact]
    public void TheOlderStartPowerupButtonUsesAChildThenItsLastPowerupAlone()
    {
        Fight();
        Engine.Frame();
        StartPowerupButton button = Scene.PowerupManager.StartPowButton;
        Powerup health = Scene.PowerupManager.GetStartPowerupByName("StartHealth");
        // Adds the Health with a price of 50 and the Shield with a price of 40.
        button.AddPowerup(health, 50, false);
        button.AddPowerup(Scene.PowerupManager.GetStartPowerupByName("StartShield"), 40, false);
        StartPowerupChildButton[] children = button.panelChilds.transform.Cast<Transform>().Select(t => t.GetComponent<StartPowerupChildButton>()).ToArray();
        Assert.Equal(2, children.Length);

        // A tap before the fight has started is ignored.
        children[1].ConsumePowerup();
        Assert.Equal(300, Coins);
        UntilFightStarts();
        Player player = Scene.GameManager.Player;
        // Toggle opens the panel; using the Shield costs 40 (300 → 260), hides its child and
        // closes the panel again.
        button.Toggle();
        children[1].ConsumePowerup();

        Assert.NotNull(player.GetComponentInChildren<Shield>());
        Assert.Equal(260, Coins);
        Assert.False(children[1].gameObject.activeSelf);
        Assert.Equal(new[] { "open", "close" }, button.GetComponent<Animator>().Triggers);
        Assert.True(button.Icon.gameObject.activeSelf);
        // With one powerup left, the button's own icon shows that powerup's sprite.
        Assert.Equal(health.GetComponent<SpriteRenderer>().sprite, button.Icon.sprite);

        player.AddDamage(40);
        // With a single powerup left, Toggle uses it directly: health goes 60 → 90 and coins 260 →
        // 210, then the button hides.
        button.Toggle();
        Assert.Equal(90, player.currentHealth);
        Assert.Equal(210, Coins);
        Assert.False(button.gameObject.activeSelf);

        button.Clear();
        button.AddPowerup(Scene.PowerupManager.GetStartPowerupByName("StartShield"), 40, true);
        player.AddDamage(40);
        button.Toggle();
        // The Shield is taken after the 40 damage, so it blocks none of it: 90 − 40 = 50, and the
        // 40 coins come off 210.
        Assert.Equal(50, player.currentHealth);
        Assert.Equal(170, Coins);
    }
}
