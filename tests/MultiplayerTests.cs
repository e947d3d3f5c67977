/*
 * Drives a networked fight through a Room in which the test plays the other device. Send delivers
 * a message made of a kind byte followed by its payload, and Sent reads what the local side has
 * sent back, filtered on that first byte. Open makes the match human-against-human, builds the
 * fight scene and runs one frame. Started also sends the handshake message suited to the role,
 * waits until play begins and reads off the handshake traffic. Heights travel as one byte, a
 * fraction of 20 scaled to 255.
 */
using System.Collections.Generic;
using System.Linq;
using Rooms;
using UnityEngine;
using Xunit;
using M = MultiplayerController.Messages;

public class MultiplayerTests : World
{
    private Room room;

    /// <summary>
    /// The host flag decides which handshake message each side sends first and which one it waits
    /// for.
    /// </summary>
    private void Open(bool host)
    {
        Match.IsOpponentABot = false;
        Match.OpponentDroneStrength = 2;
        room = Room.Open("You", "Rival", host, MultiplayerController.Instance);
        Fight();
        Engine.Frame();
    }

    private void Started(bool host = true)
    {
        Open(host);
        Send(host ? M.GetReadyToFight : M.ReadyToFight);
        UntilFightStarts();
        // Reads the handshake messages sent so far and ignores them, so a test's first Sent call
        // sees only what comes after the fight starts.
        room.ReceiveAtRemote();
    }

    private void Send(M kind, params byte[] data)
    {
        room.SendFromRemote(new[] { (byte)kind }.Concat(data).ToArray());
    }

    private List<byte[]> Sent(M kind)
    {
        // Matches on m[0] alone, which holds the kind byte that Send also puts first.
        return room.ReceiveAtRemote().Where(m => m[0] == (byte)kind).ToList();
    }

    private Opponent Rival
    {
        get { return (Opponent)Scene.OpponentManager.CurrentOpponent; }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EachRoleStartsTheFightOnTheOtherDevicesWord(bool host)
    {
        Open(host);
        // Only the host announces itself on opening; a client sends no ReadyToFight.
        Assert.Equal(host ? 1 : 0, Sent(M.ReadyToFight).Count);
        Engine.Run(1);
        // A second of silence from the other device leaves the fight unstarted.
        Assert.Equal(GameManager.GameStates.None, Scene.GameManager.GameState);

        Send(host ? M.GetReadyToFight : M.ReadyToFight);

        // The host answers with LogicReadyToFight, the client with GetReadyToFight.
        Assert.Single(Sent(host ? M.LogicReadyToFight : M.GetReadyToFight));
        UntilFightStarts();
        Assert.Equal("Rival", Scene.GameManager.TextOpponentName.text);
    }

    [Fact]
    public void TheOtherDevicesMoveAndShotDriveTheOpponent()
    {
        Started();
        // 15 / 20 × 255 = 191.25 goes on the wire as 191, which decodes to 191 / 255 × 20 ≈ 14.98,
        // hence the range rather than an exact 15.
        Send(M.PlayerMove, (byte)(15 / 20f * 255));
        Engine.Run(1);
        Assert.InRange(Rival.transform.position.y, 14.8f, 15.1f);

        Send(M.PlayerShot, 0);
        Engine.Frame();

        Shot shot = Object.FindObjectsOfType<Shot>().Single();
        Assert.Same(Rival.CurrentWeapon, shot.ParentWeapon);
        // Negative x means the rival's shot heads away from the opponent's side, toward the
        // player.
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0);
    }

    [Fact]
    public void HealthSyncSetsTheDroneItNames()
    {
        Started();
        Send(M.HealthSync, 30, 0, 0);
        // The wire value is half the health: 30 for drone 0 sets the player to 60.
        Assert.Equal(60, Scene.GameManager.Player.currentHealth);

        Send(M.HealthSync, 20, 1, 0);
        Engine.Run(0.6f);

        List<byte[]> syncs = Sent(M.HealthSync);
        Assert.Equal(20, syncs.Last(m => m[2] == 0)[1]);
        // The local reports use mirrored indexes: the rival's 20 comes back under index 0 and the
        // player's 30 under index 1.
        Assert.Equal(30, syncs.Last(m => m[2] == 1)[1]);

        Send(M.HealthSync, 44, 0, 1);
        Send(M.HealthSync, 188, 1, 1);
        // The last payload byte acts as a high byte: (44 + 1 × 256) × 2 = 600.
        Assert.Equal(600, Scene.GameManager.Player.currentHealth);
        Engine.Run(0.6f);
        syncs = Sent(M.HealthSync);
        Assert.Equal(new byte[] { (byte)M.HealthSync, 188, 0, 1 }, syncs.Last(m => m[2] == 0));
        Assert.Equal(new byte[] { (byte)M.HealthSync, 44, 1, 1 }, syncs.Last(m => m[2] == 1));
    }

    [Fact]
    public void APowerupSpawnFromTheOtherDeviceTakesItsIdAndHeight()
    {
        Started();
        // Id 8 arrives as a FlipFlop; 12 / 20 × 255 = 153, which decodes to exactly 12, so the
        // range closes at 12.
        Send(M.InGamePowerupSpawn, 8, (byte)(12 / 20f * 255));

        Powerup powerup = Object.FindObjectsOfType<Powerup>().Single();
        Assert.IsType<PowerupFlipFlop>(powerup);
        Assert.InRange(powerup.transform.position.y, 11.9f, 12);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void RoundEndedFromTheHostEndsTheRoundForTheSideItNames(byte side)
    {
        // The local device is the client here, so the round result is the remote host's to decide.
        Started(false);
        Player player = Scene.GameManager.Player;
        ((IDrone)(side == 0 ? (object)player : Rival)).AddDamage(1000);
        // The lethal damage alone scores nothing; the score waits for the host's RoundEnded.
        Assert.Equal(0, Match.PlayerScore + Match.OpponentScore);

        Send(M.RoundEnded, side);

        Assert.Equal(side, Match.PlayerScore);
        // Side 1 credits the player and side 0 credits the rival, and the losing drone is hidden.
        Assert.Equal(1 - side, Match.OpponentScore);
        Assert.Equal(side == 1, player.gameObject.activeSelf);
        Assert.Equal(side == 0, Rival.gameObject.activeSelf);
    }

    [Fact]
    public void AnOpponentQuietFor10SecondsLeavesThePlayerWithPoints()
    {
        Started();
        int coins = Coins;
        PopupMessage left = Scene.GameManager.PopupOpponentLeftTheFight;
        Engine.Run(6);
        // This move arrives at 6 s and restarts the silence count, so 9.5 s later only 9.5 s have
        // passed without a message.
        Send(M.PlayerMove, 128);
        Engine.Run(9.5f);
        Assert.False(left.gameObject.activeSelf);

        Engine.Run(1);

        // One more second makes 10.5 s of silence, past the limit, so the opponent counts as gone.
        Assert.True(left.gameObject.activeSelf);
        Assert.Equal(coins + Match.PointsWhenOpponentLeft, Coins);
    }

    [Fact]
    public void NoAnswerToReadyToFightShowsConnectionLostAndLeavesTheRoom()
    {
        Open(true);
        PopupMessage popup = Scene.GameManager.PopupGeneric;
        Engine.Run(4.9f);
        // The host's wait for an answer runs out between 4.9 and 5.1 seconds.
        Assert.False(popup.gameObject.activeSelf);

        Engine.Run(0.2f);

        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Connection lost", popup.TextTitle.text);
        popup.NegativeButtonClick();
        Engine.Frame();
        Assert.Equal("startScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(room.IsOpen);
    }
}
