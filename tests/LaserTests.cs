/*
 * Checks the laser weapon against a bot, and the lightning effect's bolts. Arm gives the laser one
 * second of life, hits the bot with a shock wave, and pins the player without gravity 0.2 above
 * the bot's height. It then hands over the laser through the in-fight weapon powerup and holds the
 * fire button. BotHealth reads the bot's private currentHealth by reflection. Check requires
 * exactly two bolt lines from Target1 to Target2, with every inner point 0.1 to 0.3 off the
 * straight line and the light at the midpoint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LaserTests : World
{
    private BotOpponent bot;
    private Player player;

    /// <summary>Fights a bot held still at the player's height, with a shield in front of it or not.</summary>
    private void Arm(int shield)
    {
        Scene.Laser.ActiveTime = 1;
        Fight();
        UntilFightStarts();
        player = Scene.GameManager.Player;
        bot = Scene.OpponentManager.CurrentBot;
        bot.ShockWaved(30, Engine.Prefab("Wave").transform);
        if (shield > 0)
        {
            bot.AddShield(shield);
        }
        var body = player.GetComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.velocity = Vector2.zero;
        body.position = new Vector2(body.position.x, bot.transform.position.y + 0.2f);
        Scene.InFightPowerups.Select(p => p.PowerupPrefab).OfType<Powerup_Weapon>().First(p => p.WeaponPrefab == Scene.Laser).DroneGotThisPowerup(player);
        Input.PressButton(player.FireButtonName);
    }

    private float BotHealth
    {
        get { return (float)typeof(BotOpponent).GetField("currentHealth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bot); }
    }

    [Fact]
    public void TheBeamWearsTheBotEachFrameUntilTheLaserRunsOut()
    {
        Arm(0);
        var drops = new List<float>();
        // Steps one frame at a time while the laser is still the current weapon, capped at 100
        // frames so a laser that never runs out still ends the loop.
        while (player.CurrentWeapon is LaserWeapon && drops.Count < 100)
        {
            float before = BotHealth;
            Engine.Frame();
            drops.Add(before - BotHealth);
        }
        // A one-second laser lasts 50 to 53 frames. The first frame's drop is left out of the
        // exact check, and every later frame takes exactly 1 health.
        Assert.InRange(drops.Count, 50, 53);
        Assert.All(drops.Skip(1), d => Assert.Equal(1, d));
        float after = BotHealth;

        // Once the laser has run out, another second of frames leaves health unchanged.
        Engine.Run(1);

        Assert.Equal(after, BotHealth);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBeamWearsAShieldBeforeTheBot()
    {
        Arm(30);
        Shield shield = bot.GetComponentInChildren<Shield>();
        Engine.Run(0.1f);
        LineRenderer line = Object.FindObjectsOfType<LaserBeam>().Single().GetComponent<LineRenderer>();
        // The beam's end point stops 0.25 short of the shield's x, to three decimals.
        Assert.Equal(shield.transform.position.x - 0.25f, line.GetPosition(1).x, 3);
        int value = shield.ShieldValue;
        Engine.Frame();
        Assert.Equal(value - 1, shield.ShieldValue);
        Assert.Equal(bot.MaxHealth, BotHealth);

        // The remaining 29 shield points wear away within 0.6 seconds. The shield is then
        // destroyed, which Unity's == null reports, and the beam reaches the bot.
        Engine.Run(0.6f);

        Assert.True(shield == null);
        Assert.True(BotHealth < bot.MaxHealth);
    }

    [Fact]
    public void ALightningRedrawsItsBoltBetweenItsTargetsWithinTheNoise()
    {
        Lightning lightning = null;
        Engine.Build("lightning", () =>
        {
            lightning = SceneBuilder.Obj("Lightning").AddComponent<Lightning>();
            lightning.lineRendererPrefab = Engine.Prefab("Line", typeof(LineRenderer));
            lightning.lightRendererPrefab = Engine.Prefab("Light");
            // One chain link drawn as two bolts, so Check expects exactly two line renderers.
            lightning.chainLength = 1;
            lightning.lightnings = 2;
            lightning.NoiseMin = 0.1f;
            lightning.NoiseMax = 0.3f;
            lightning.Target1 = SceneBuilder.Obj("A", null, 2, 3).transform;
            lightning.Target2 = SceneBuilder.Obj("B", null, 5, 7).transform;
        });
        Engine.Frame();
        Vector2[][] first = Check(lightning);
        // Moving the second target must redraw both bolts to the new end. Random noise makes the
        // first inner point differ between frames and between the two bolts.
        lightning.Target2.position = new Vector3(10, 3);

        Engine.Frame();

        Vector2[][] second = Check(lightning);
        Assert.NotEqual(first[0][1], second[0][1]);
        Assert.NotEqual(second[0][1], second[1][1]);
    }

    private static Vector2[][] Check(Lightning lightning)
    {
        Vector2 source = lightning.Target1.position, target = lightning.Target2.position;
        // dir is the unit vector from source to target.
        Vector2 dir = (target - source) / (target - source).magnitude;
        Vector2[][] lines = Object.FindObjectsOfType<LineRenderer>()
            .Select(l => Enumerable.Range(0, l.positionCount).Select(i => (Vector2)l.GetPosition(i)).ToArray()).ToArray();
        Assert.Equal(2, lines.Length);
        foreach (Vector2[] points in lines)
        {
            Assert.True(points.Length > 3);
            Assert.Equal(source, points[0]);
            Assert.Equal(target, points[points.Length - 1]);
            foreach (Vector2 p in points.Skip(1).Take(points.Length - 2))
            {
                // The 2D cross product of dir with the point's offset from source is its distance
                // from the straight line. That distance must lie in the noise range 0.1 to 0.3,
                // widened by 0.0001 on each side for float error.
                Assert.InRange(Mathf.Abs(dir.x * (p.y - source.y) - dir.y * (p.x - source.x)), 0.0999f, 0.3001f);
            }
        }
        Assert.Equal((source + target) / 2, (Vector2)GameObject.Find("Light(Clone)").transform.position);
        return lines;
    }
}
