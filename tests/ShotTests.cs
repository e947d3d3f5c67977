/*
 * Holds the fight helpers shared with the powerup tests, and the tests of shots and weapons. Ready
 * builds a bot fight, sets the powerup spawn probability before play begins, waits until the fight
 * starts, then stops the bot and keeps the player hovering. Fire presses fire for one frame and
 * counts the new shots by comparing before and after. Fly waits for a shot to end and then for the
 * health bars to catch up. BotFires fires the bot's weapon by hand, since the bot itself is
 * disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A started bot fight with the bot held still (it neither moves nor fires on its own) and the player hovering.</summary>
public abstract class FightWorld : World
{
    protected Player Ready(float powerupProbability = 0)
    {
        Fight();
        Scene.PowerupManager.InFightPowerupProbability = powerupProbability;
        UntilFightStarts();
        // The bot is disabled so that only the shots a test makes itself can hit anything.
        Bot.enabled = false;
        Player player = Scene.GameManager.Player;
        Hover(player);
        return player;
    }

    /// <summary>Holds the axis at the value that keeps the drone at its height.</summary>
    protected static void Hover(Player player)
    {
        // The upward push of axis × VerticalForce equals the pull of gravity: with gravity.y =
        // −10, scale 2 and force 40, the axis is 0.5. FlipFlop negates both scale and force, so
        // the same value still hovers.
        Input.SetAxis(player.VerticalAxisName, -Physics2D.gravity.y * player.GetComponent<Rigidbody2D>().gravityScale / player.VerticalForce);
    }

    /// <summary>Moves the bot up out of the player's line of fire.</summary>
    protected void BotAside()
    {
        Bot.transform.position = new Vector3(26, 18);
    }

    protected BotOpponent Bot
    {
        get { return Scene.OpponentManager.CurrentBot; }
    }

    /// <summary>The bot's health as its bar shows it (the bar follows a hit after half a second).</summary>
    protected float BotBar
    {
        get { return Scene.Canvas.FindChild("ImageOpponentHealthBase").FindChild("ImageOpponentHealthBar").GetComponent<Image>().fillAmount; }
    }

    protected Shot BotFires()
    {
        // Uses the bot's own scale and velocity factors, so the shot matches one the bot would
        // fire itself.
        return Bot.GetComponentInChildren<Weapon>().Shot(Bot.transform, Bot.ShotScaleFactor, Bot.ShotVelocityFactor, true);
    }

    /// <summary>Runs until the shot has ended, then long enough for the health bars to follow.</summary>
    protected static void Fly(Shot shot)
    {
        // The shot must end within 5 seconds, or the assert fails.
        Assert.True(Engine.Run(5, () => shot == null));
        Engine.Run(0.6f);
    }

    /// <summary>Presses the fire button for a frame; returns how many shots that made.</summary>
    protected static int Fire(Player player)
    {
        // A snapshot of the existing shots, so that only the ones this press made are counted.
        var before = new HashSet<Shot>(Object.FindObjectsOfType<Shot>());
        Input.PressButton(player.FireButtonName);
        Engine.Frame();
        return Object.FindObjectsOfType<Shot>().Count(s => !before.Contains(s));
    }
}

public class ShotTests : FightWorld
{
    [Fact]
    public void APlayerShotFliesToTheBotAndDoesItsDamage()
    {
        Player player = Ready();

        // The first press fires, because nothing has been fired yet.
        Assert.Equal(1, Fire(player));
        Fly(Object.FindObjectsOfType<Shot>().Single());

        // One plain shot takes the bot's bar from 1 to 0.9.
        Assert.Equal(0.9f, BotBar, 3);
        Assert.Equal(100, player.currentHealth);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(true, false, false, true)]
    [InlineData(false, false, false, true)]
    [InlineData(true, true, false, false)]
    [InlineData(true, false, true, false)]
    public void AnObstacleEndsAShotUnlessOneOfThemLetsItThrough(bool component, bool dontCollide, bool goesThrough, bool stops)
    {
        Player player = Ready();
        // The rock stands at x = 15, between the player and the bot, and carries the Obstacle tag.
        GameObject rock = SceneBuilder.Obj("Rock", null, 15, 10);
        rock.tag = "Obstacle";
        SceneBuilder.Box(rock, 1, 4);
        // The tag alone stops a shot; an Obstacle component with DontCollideWithShots set, or a
        // shot with CanGoThroughObstacles set, lets it pass.
        if (component)
        {
            rock.AddComponent<Obstacle>().DontCollideWithShots = dontCollide;
        }
        // The weapon is fired directly, leaving the fire button and its delay out.
        Shot shot = player.CurrentWeapon.Shot(player.transform, Vector2.one, 1, true);
        shot.CanGoThroughObstacles = goesThrough;

        Engine.Run(1);
        Assert.Equal(stops, shot == null);
        Fly(shot);
        // A shot that passes still reaches the bot for its 10 damage.
        Assert.Equal(stops ? 1 : 0.9f, BotBar, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AShotTurnedBackPassesThroughItsShooterAndEndsAtTheBorder(bool playersShot)
    {
        Player player = Ready();
        Shot shot = playersShot ? player.CurrentWeapon.Shot(player.transform, Vector2.one, 1, true) : BotFires();
        // Reflect turns the shot back toward its own shooter, whether that is the player or the
        // bot.
        shot.Reflect();

        Fly(shot);

        // Neither drone is hurt, and Fly confirms the shot ends.
        Assert.Equal(100, player.currentHealth);
        Assert.Equal(1, BotBar);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARocketSwingsAroundItsLaunchHeightAndSpeedsUp()
    {
        Player player = Ready();
        BotAside();
        player.AddWeapon(Scene.RocketWeapon);
        Engine.Frame();
        Fire(player);
        Transform rocket = Object.FindObjectsOfType<RocketShot>().Single().transform;
        float launch = rocket.position.y;

        var points = new List<Vector3>();
        Engine.Run(1.2f, () => { points.Add(rocket.position); return false; });

        // Every recorded height stays within 0.5 of the launch height, plus a small tolerance.
        Assert.All(points, p => Assert.InRange(p.y, launch - 0.501f, launch + 0.501f));
        Assert.True(points.Max(p => p.y) > launch + 0.1f && points.Min(p => p.y) < launch - 0.1f);
        // The last frame's step in x must exceed the first frame's step by more than 1.3 times.
        Assert.True(points[points.Count - 1].x - points[points.Count - 2].x > 1.3f * (points[1].x - points[0].x));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AHomingMissileChasesTheOtherDroneOffItsLine(bool playersMissile)
    {
        Player player = Ready();
        // Raising the bot to 16 takes it off the player's line, so only a shot that steers can
        // reach it.
        Bot.transform.position = new Vector3(26, 16);
        Shot missile = playersMissile
            ? player.AddWeapon(Scene.HomingWeapon).Shot(player.transform, Vector2.one, 1, true)
            : Bot.AddWeapon(Scene.HomingWeapon).Shot(Bot.transform, Bot.ShotScaleFactor, Bot.ShotVelocityFactor, true);

        Fly(missile);

        // A homing hit does 25 damage in either direction.
        Assert.Equal(playersMissile ? 0.75f : 1, BotBar, 3);
        Assert.Equal(playersMissile ? 100 : 75, player.currentHealth);
    }

    [Fact]
    public void ASoundBlasterLetsItsWavesGoOneAfterAnotherAndEachGrowsOnceMoving()
    {
        Player player = Ready();
        player.AddWeapon(Scene.SoundBlaster);
        Engine.Frame();
        // One press releases three waves.
        Assert.Equal(3, Fire(player));
        SoundWaveShot[] waves = Object.FindObjectsOfType<SoundWaveShot>();
        Vector3 start = waves[0].transform.position;

        foreach (int moving in new[] { 1, 2, 3 })
        {
            // Checks at 0.1, 0.3 and 0.5 s: by each check one more wave has moved more than 0.3 to
            // the right and grown past a scale of 1.05.
            Engine.Run(moving == 1 ? 0.1f : 0.2f);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(i < moving, waves[i].transform.position.x > start.x + 0.3f);
                Assert.Equal(i < moving, waves[i].transform.localScale.x > 1.05f);
            }
        }
    }

    [Theory]
    [InlineData(1, 3)]
    [InlineData(3, 5)]
    public void TheArmorysFireRateSetsHowOftenTheDroneFires(int fireRate, int shots)
    {
        // Set before Ready, so the player drone is built with this fire rate.
        Armory.Instance.Drones.First(d => d.DroneName == DroneNames.SIMPLEDRONE).FireRate = fireRate;
        Player player = Ready();
        BotAside();

        Engine.Run(2.1f, () => { Input.PressButton(player.FireButtonName); return false; });

        // The normal weapon's count starts at int.MaxValue and falls with each shot, so the
        // difference is the number of shots fired.
        Assert.Equal(shots, int.MaxValue - player.CurrentWeapon.ShotCount);
    }

    [Fact]
    public void TheShotDelayHoldsFireShortensWithEachHitDownToItsFloorAndComesBackAfterAMiss()
    {
        Player player = Ready();
        Weapon weapon = player.CurrentWeapon;
        // A large maximum keeps the bot alive through the many hits below.
        Bot.SetMaxHealth(1000);

        Assert.Equal(1, Fire(player));
        Engine.Run(0.7f);
        // At 0.7 s the starting delay of 0.8 is still running, so the press fires nothing.
        Assert.Equal(0, Fire(player));
        Fly(Object.FindObjectsOfType<Shot>().Single());
        // A hit divides the delay by 1.3: 0.8 / 1.3 ≈ 0.615.
        Assert.Equal(0.8f / 1.3f, weapon.ShotDelay, 4);
        // Fire is pressed every frame until the repeated hits bring the delay down to its floor of
        // 0.2.
        Assert.True(Engine.Run(15, () => { Input.PressButton(player.FireButtonName); return weapon.ShotDelay <= 0.2f; }));
        Assert.Equal(0.2f, weapon.ShotDelay, 4);

        BotAside();
        Engine.Run(2.5f);
        // With the bot out of the way the shots miss, and within 2.5 s the delay is back to 0.8.
        Assert.Equal(0.8f, weapon.ShotDelay, 4);
    }
}
