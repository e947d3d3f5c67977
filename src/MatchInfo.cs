/*
 * Holds the state of one match in a single shared instance: whether the opponent is a networked
 * drone or a bot, the per-fight scores and fight counter, and mode flags for challenges and
 * tournaments. Callers record each fight's winner, advance the fight counter, and query
 * IsMatchOver and the winner properties. ResetMatch clears the scores and counter between matches
 * and leaves every other setting as it was.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchInfo
{
    //script specifications
    private static MatchInfo currentMatch;

    //in-game info
    public Player PlayerDrone;
    public Opponent OpponentDrone;
    public BotOpponent BotDrone;
    private int currentFight = 0;
    public bool IsOpponentABot;

    public int PlayerScore;
    public int OpponentScore;
    public int FightsCount = 3;

    public ChallengeBase ChallengePrefab;
    public bool IsAChallenge;

    public TournamentLevel TournamentLevelPrefab;
    public bool IsATournamentLevel;
    public bool IsBeatEmAllTournament;

    public int PointsForWinner = 100;
    public int PointsForLoser = 20;
    public int PointsWhenOpponentLeft = 50;
    public bool? PlayerWonTheLastMatch = null;

    public int ContinueCountByWatchingVideo;
    public string FightSceneName;
    public List<CoinInfo> StartupPowerupInfos = new List<CoinInfo>(0);
    public byte OpponentDroneStrength;
    public bool PlayerPlayedTheTutorialScene;

    /// <summary>
    /// The instance is created on first access and then reused, so every caller reads and writes
    /// the same settings and scores.
    /// </summary>
    public static MatchInfo CurrentMatch
    {
        get
        {
            if (currentMatch == null)
            {
                currentMatch = new MatchInfo();
            }

            return currentMatch;
        }
    }

    /// <summary>
    /// Only the scores and the fight counter are cleared; the opponent, mode flags, point values
    /// and powerup list keep their values.
    /// </summary>
    public void ResetMatch()
    {
        PlayerScore = 0;
        OpponentScore = 0;
        currentFight = 0;
    }

    public void PlayerWinAFight()
    {
        PlayerScore++;
    }

    public void OpponentWinAFight()
    {
        OpponentScore++;
    }

    public bool IsMatchOver
    {
        get
        {
            // A side needs a strict majority of FightsCount. With 3 fights, 3 / 2 + 1 = 2 wins;
            // with 5 fights, 3 wins. The scores are compared with ==, so the match counts as over
            // when a score equals the threshold.
            int winThreshold = FightsCount / 2 + 1;

            if (FightsCount == 1)
            {
                winThreshold = 1;
            }

            return PlayerScore == winThreshold || OpponentScore == winThreshold;
        }
    }

    /// <summary>
    /// A tie leaves both this and DidOpponentWin false.
    /// </summary>
    public bool DidPlayerWin
    {
        get
        {
            return PlayerScore > OpponentScore;
        }
    }

    public bool DidOpponentWin
    {
        get
        {
            return OpponentScore > PlayerScore;
        }
    }

    public int CurrentFight
    {
        get
        {
            return currentFight;
        }
    }

    public void NextFight()
    {
        currentFight++;
    }

    public string OpponentName
    {
        get
        {
            // A bot gets a fixed label, or an empty name in the beat-em-all tournament. A
            // networked opponent's name is read from OpponentDrone, which must already be
            // assigned.
            if (IsOpponentABot)
            {
                if (IsBeatEmAllTournament)
                {
                    return string.Empty;
                }
                else
                {
                    return "AutoDrone";
                }
            }
            else
            {

                return OpponentDrone.OpponentName;
            }
        }
    }
    public void MessageReceived(byte[] data)
    {

    }

    public bool IsMultiplayerMatch
    {
        get
        {
            return !IsOpponentABot;
        }
    }
}
