/*
 * Plays whole matches in challenge, tournament and tutorial set-ups and checks the combo texts.
 * Mode sets the match flags and prefabs for one mode name. Ready waits up to 30 seconds for the
 * playing state with a player that can play. PlayTo gives the bot or the player 1000 damage once
 * per fight until the match ends. Shown returns the text of a visible Text or popup message. Next
 * steps one frame and names the active scene only if exactly one scene load happened.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>World with the match modes set as Program.cs sets them, and the fights driven to their ends.</summary>
public abstract class ModeWorld : World
{
    protected void Mode(string mode)
    {
        Match.IsAChallenge = mode == "challenge";
        Match.ChallengePrefab = Scene.ChallengePrefab;
        Match.IsATournamentLevel = mode == "tournament";
        Match.TournamentLevelPrefab = Scene.TournamentLevelPrefab;
        Match.IsBeatEmAllTournament = mode == "beatemall";
    }

    protected void Ready()
    {
        // Player?.CanPlay == true counts a missing player as not ready instead of throwing.
        Assert.True(Engine.Run(30, () => Scene.GameManager.GameState == GameManager.GameStates.Playing && Scene.GameManager.Player?.CanPlay == true));
    }

    /// <summary>Plays fights, the bot or the player dying in each, until the match is over.</summary>
    protected void PlayTo(bool win)
    {
        // Capped at five fights, so a match that never ends fails the assert below instead of
        // looping.
        for (int i = 0; i < 5 && !Match.IsMatchOver; i++)
        {
            Ready();
            if (win)
            {
                Scene.OpponentManager.CurrentBot.AddDamage(1000);
            }
            else
            {
                Scene.GameManager.Player.AddDamage(1000);
            }
        }
        Assert.True(Match.IsMatchOver);
    }

    protected static string Shown(Component c)
    {
        // Returns null while the component is hidden, so one assert checks both visibility and
        // text. A component that is not a Text must sit on an object with a PopupMessage.
        return c.gameObject.activeInHierarchy ? (c as Text ?? c.GetComponent<PopupMessage>().TextMessage).text : null;
    }

    protected static string Next()
    {
        int loads = SceneManager.LoadCount;
        Engine.Frame();
        return SceneManager.LoadCount == loads + 1 ? SceneManager.GetActiveScene().name : null;
    }
}

public class MatchModeTests : ModeWorld
{
    [Fact]
    public void AChallengeUsesItsDronesFightsAndPointsAndItsRetryReloadsTheScene()
    {
        Mode("challenge");
        // Clearing both drones shows that the challenge supplies its own opponent drone.
        Match.PlayerDrone = null;
        Match.BotDrone = null;
        Scene.ChallengePrefab.CanSpawnInFightPowerups = false;
        Fight();
        int coins = Coins;
        Ready();

        Assert.Same(Scene.ChallengePrefab.OpponentDrone, Match.BotDrone);
        Assert.NotNull(Scene.OpponentManager.CurrentBot);
        // A challenge is one fight paying 150 to the winner and 10 to the loser, and the loss
        // below adds just those 10 coins.
        Assert.Equal((1, 150, 10), (Match.FightsCount, Match.PointsForWinner, Match.PointsForLoser));
        Assert.Equal("Death Match", Scene.Canvas.FindChild("PanelFightStarting").FindChild("TextRoundNo").GetComponent<Text>().text);
        Assert.False(Scene.PowerupManager.gameObject.activeSelf);
        PlayTo(false);
        Assert.Equal("Wanna try again?", Shown(Scene.Popups[2]));
        Assert.Equal(coins + 10, Coins);
        // The retry popup's positive button reloads the fight scene.
        Scene.Popups[2].PositiveButtonClick();
        Assert.Equal(SceneBuilder.FightScene, Next());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ATournamentLevelPaysItsPointsAndLeadsBackToTheTournament()
    {
        Mode("tournament");
        Game game = Fight();
        game.TakeAdOffer = false;
        // Gives the bot 1000 damage on each frame where the player can play, so every fight is
        // won. The level counts three fights, ends after two wins, and pays 250.
        game.EachFrame = () =>
        {
            if (Scene.GameManager.GameState == GameManager.GameStates.Playing && Scene.GameManager.Player.CanPlay)
            {
                Scene.OpponentManager.CurrentBot.AddDamage(1000);
            }
        };
        int coins = Coins;

        Assert.Equal("tournamentSceneNew", game.PlayFight());
        Assert.Equal((3, 2, 0), (Match.FightsCount, Match.PlayerScore, Match.OpponentScore));
        Assert.Equal(coins + 250, Coins);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTutorialHoldsTheFirstMatchUntilGotItAndIsNotShownAgain()
    {
        // Zero marks the tutorial as unread, so the first fight stops in TutorialShowing with no
        // player until GotIt. The next load of the fight scene shows no tutorial.
        PlayerPrefs.SetInt("TutorialRead", 0);
        Fight();
        Engine.Run(5);

        Tutorial tutorial = Object.FindObjectsOfType<Tutorial>().Single();
        Assert.Equal(GameManager.GameStates.TutorialShowing, Scene.GameManager.GameState);
        Assert.Null(Scene.GameManager.Player);
        tutorial.GotIt();
        Ready();
        Assert.Empty(Object.FindObjectsOfType<Tutorial>());

        SceneManager.LoadScene(SceneBuilder.FightScene);
        Assert.Equal(SceneBuilder.FightScene, Next());
        Fight();
        Ready();
        Assert.Empty(Object.FindObjectsOfType<Tutorial>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ComboRunsShowFromTwoHitsAndEndWithAMissOrAReset()
    {
        Fight();
        Ready();
        ComboManager combo = Scene.ComboManager;
        Player player = Scene.GameManager.Player;

        // One hit shows nothing and three show "Combo x3". A miss resets the run, so the next hit
        // is a run of one and hides the text.
        combo.SuccessfulShot(null);
        Assert.Null(Shown(combo.TextPlayerCombo));
        combo.SuccessfulShot(null);
        combo.SuccessfulShot(null);
        Assert.Equal("Combo x3", Shown(combo.TextPlayerCombo));
        combo.UnSuccessfulShot();
        combo.SuccessfulShot(null);
        Assert.Null(Shown(combo.TextPlayerCombo));

        // The opponent's run counts shots the player receives. ResetOpponentComboCount starts it
        // over, so the next hit is again a run of one.
        player.RecievedShot(Scene.NormalWeapon.WeaponShot);
        player.RecievedShot(Scene.NormalWeapon.WeaponShot);
        Assert.Equal("Combo x2", Shown(combo.TextOpponentCombo));
        combo.ResetOpponentComboCount();
        player.RecievedShot(Scene.NormalWeapon.WeaponShot);
        Assert.Null(Shown(combo.TextOpponentCombo));
        Assert.Empty(Engine.Errors);
    }
}
