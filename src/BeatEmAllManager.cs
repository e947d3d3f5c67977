/*
 * Runs a fight against several bots. It spawns each configured bot through the game manager's
 * opponent manager, applies each bot's max health, and on every death either retargets the
 * opponent manager or ends the fight. The fight ends with a win or lose popup whose button reloads
 * the scene. SpawnBots must run before SetStartParameters, which reads CurrentBots at the same
 * index as Bots.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BeatEmAllManager : MonoBehaviour
{
    /// <summary>
    /// One entry per bot: its prefab, its start position and its max health.
    /// </summary>
    [System.Serializable]
    public class BotInfo
    {
        public BotOpponent BotPrefab;
        public Vector2 Position;
        public float MaxHealth = 100f;
    }

    public BotInfo[] Bots;

    public PopupMessage PopupWin;
    public PopupMessage PopupLose;

    private GameManager gameManager;

    private void Awake()
    {
        // Needs an object named GameManagerObj that carries a GameManager to exist when Awake
        // runs.
        gameManager = GameObject.Find("GameManagerObj").GetComponent<GameManager>();
    }

    public void SpawnBots()
    {
        for (int i = 0; i < Bots.Length; i++)
        {
            gameManager.opponentManager.SpawnBot(Bots[i].BotPrefab);
            // Repositions by index i, so this relies on the i-th spawned bot sitting at index i.
            gameManager.opponentManager.RespositionBot(i, Bots[i].Position);
        }
    }

    public void SetStartParameters()
    {
        for (int i = 0; i < Bots.Length; i++)
        {
            gameManager.opponentManager.CurrentBots[i].SetMaxHealth(Bots[i].MaxHealth);
        }
    }

    public void BotDestroyed(BotOpponent bot)
    {
        OpponentManager opponentManager = gameManager.opponentManager;
        // The bot is removed first so that ThereAreBotsAlive below counts only the remaining bots.
        opponentManager.RemoveBot(bot);

        // The opponent manager keeps pointing at a living bot; the last one is pointed at when it dies so it ends the fight.
        BotOpponent current = opponentManager.ThereAreBotsAlive ? opponentManager.CurrentBots[0] : bot;
        opponentManager.CurrentBot = current;
        opponentManager.CurrentOpponent = current;

        // While bots remain, only this bot is destroyed and the fight goes on; after the last one,
        // OpponentDead takes over.
        if (opponentManager.ThereAreBotsAlive)
        {
            gameManager.DestroyBot(bot);
        }
        else
        {
            gameManager.OpponentDead();
        }
    }

    public void PlayerFinishedTheTournament()
    {
        // The win message is the current match's points for the winner.
        ShowPopup(PopupWin, MatchInfo.CurrentMatch.PointsForWinner.ToString());
    }

    public void PlayerIsDead()
    {
        ShowPopup(PopupLose, null);
    }

    private void ShowPopup(PopupMessage popup, string message)
    {
        // Pressing the popup's button reloads beatEmAllScene, which restarts the whole fight.
        popup.OnNegativeButtonClicked = () =>
        {
            SceneManager.LoadScene("beatEmAllScene");
        };
        popup.ShowMessage(null, message, string.Empty, "OK");
    }
}
