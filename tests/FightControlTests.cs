/*
 * Feeds fake touches, key presses and popup clicks into fights and checks the drone's height, the
 * shot count, the double Escape exit and the exit popup. Touch sets finger 0 at a world x and
 * height 10, mapped to the screen by the main camera; in these tests x 24 falls in the shot area
 * and x 7.5 in the move area. ShotsFired is int.MaxValue minus the current weapon's ShotCount, so
 * a weapon not yet fired reads 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class FightControlTests : FightWorld
{
    private static void Touch(float x, TouchPhase phase)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = Camera.main.WorldToScreenPoint(new Vector3(x, 10)), phase = phase });
    }

    private static int ShotsFired(Player player)
    {
        return int.MaxValue - player.CurrentWeapon.ShotCount;
    }

    [Fact]
    public void ATouchOnTheShotAreaFiresAndOneHeldOnTheMoveAreaLiftsTheDrone()
    {
        Fight();
        UntilFightStarts();
        Player player = Scene.GameManager.Player;

        Touch(24, TouchPhase.Began);
        Engine.Frame();
        // A Began touch fires once. The Stationary touch held in the move area then lifts the
        // drone more than 0.3 in half a second without firing again.
        Assert.Equal(1, ShotsFired(player));

        Touch(7.5f, TouchPhase.Stationary);
        float y = player.transform.position.y;
        Engine.Run(0.5f);
        Assert.True(player.transform.position.y > y + 0.3f);
        Assert.Equal(1, ShotsFired(player));
    }

    /// <summary>
    /// Each row is a touch that must do nothing: an Ended touch on the shot area, a Began touch
    /// marked over the UI, and a Canceled touch on the move area. The drone then only sinks.
    /// </summary>
    [Theory]
    [InlineData(24, TouchPhase.Ended, false)]
    [InlineData(24, TouchPhase.Began, true)]
    [InlineData(7.5f, TouchPhase.Canceled, false)]
    public void AnEndedTouchOrOneOverTheUiNeitherFiresNorLifts(float x, TouchPhase phase, bool overUi)
    {
        Fight();
        UntilFightStarts();
        Player player = Scene.GameManager.Player;
        if (overUi)
        {
            // Finger id 0 is the id Touch uses, so this marks that touch as over the UI.
            EventSystem.current.PointersOverUI.Add(0);
        }

        Touch(x, phase);
        float y = player.transform.position.y;
        Engine.Run(0.5f);

        Assert.Equal(0, ShotsFired(player));
        Assert.True(player.transform.position.y < y);
    }

    [Fact]
    public void ADemoBotMovesAndFiresOnItsOwnWithNoFightAround()
    {
        BotOpponent bot = null;
        Engine.Build("startScene", () =>
        {
            // Builds only what the demo bot needs: six targets at x 26, from y 18 down to y 3 in
            // steps of 3, and a tagged shot-area trigger box, with no fight set up.
            Transform targets = SceneBuilder.Obj("BotTargets").transform;
            string[] names = { "TopTop", "TopBottom", "ShotTop", "ShotBottom", "BottomTop", "BottomBottom" };
            for (int i = 0; i < names.Length; i++)
            {
                SceneBuilder.Obj(names[i], targets, 26, 18 - 3 * i);
            }
            GameObject area = SceneBuilder.Obj("ShotArea", null, 15, 10);
            area.tag = "BotTrigger";
            SceneBuilder.Box(area, 34, 8);
            area.AddComponent<BotTriggerArea>().AreaType = BotTriggerArea.AreaTypes.ShotArea;
            bot = Object.Instantiate(Scene.BotPrefab, new Vector3(26, 10), Quaternion.identity);
            bot.PlayDemo = true;
        });
        int hits = 0;
        bot.OnReceivedDamage = () => hits++;

        Engine.Run(1);
        // The 1000 damage must reach OnReceivedDamage exactly once, while the bot keeps moving and
        // firing for five more seconds.
        bot.AddDamage(1000);
        Vector3 position = bot.transform.position;
        Engine.Run(5);

        Assert.NotEqual(position, bot.transform.position);
        Assert.True(Object.FindObjectsOfType<Shot>().Length >= 2);
        Assert.Equal(1, hits);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The null row is a plain bot fight, where Escape shows no hint and never leaves the fight
    /// scene.
    /// </summary>
    [Theory]
    [InlineData("challenge", "challengesScene")]
    [InlineData("tournament", "tournamentSceneNew")]
    [InlineData("beatemall", "beatEmAllScene")]
    [InlineData("bot", null)]
    public void EscapeTwiceWithinOneAndAHalfSecondsLeavesToTheModesScene(string mode, string scene)
    {
        Match.IsAChallenge = mode == "challenge";
        Match.ChallengePrefab = Scene.ChallengePrefab;
        Match.IsATournamentLevel = mode == "tournament";
        Match.TournamentLevelPrefab = Scene.TournamentLevelPrefab;
        Match.IsBeatEmAllTournament = mode == "beatemall";
        Fight();
        Engine.Run(1);
        int loads = SceneManager.LoadCount;
        GameObject hint = Scene.GameManager.PressAgainToExitText.gameObject;

        // The first press shows the hint. After 1.6 seconds, past the 1.5-second window, the hint
        // is gone and the second press only opens a new window, so no scene loads. The third press
        // comes 1.2 seconds later, inside that window, and loads the mode's scene.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(scene != null, hint.activeSelf);
        Engine.Run(1.6f);
        Assert.False(hint.activeSelf);
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(loads, SceneManager.LoadCount);
        Engine.Run(1.2f);
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();

        Assert.Equal(scene == null ? loads : loads + 1, SceneManager.LoadCount);
        Assert.Equal(scene ?? SceneBuilder.FightScene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RequestExitMatchPausesAndAsksStayingResumesRunningAwayLeaves()
    {
        Fight();
        UntilFightStarts();
        PopupMessage popup = Scene.GameManager.PopupGeneric;
        Transform bot = Scene.OpponentManager.OpponentTransform;

        // The request sets timeScale to 0, so the bot stays put for a whole second while the popup
        // asks. Declining sets timeScale back to 1 and the bot moves again.
        Scene.GameManager.RequestExitMatch();
        Vector3 position = bot.position;
        Engine.Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(position, bot.position);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Exit fight", popup.TextTitle.text);

        popup.NegativeButtonClick();
        Engine.Run(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(position, bot.position);
        Scene.GameManager.RequestExitMatch();
        // Agreeing loads startScene with timeScale back at 1 and records the match as not won.
        popup.PositiveButtonClick();
        Engine.Frame();

        Assert.Equal(1, Time.timeScale);
        Assert.Equal("startScene", SceneManager.GetActiveScene().name);
        Assert.False(Match.PlayerWonTheLastMatch);
    }
}
