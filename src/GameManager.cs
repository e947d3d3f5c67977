/*
 * Runs one fight scene from setup to result, keeping match progress in the shared
 * MatchInfo.CurrentMatch. Awake and Start find the helper managers, then BeginMatch runs at once
 * or after the tutorial is dismissed, and it sets up the match for a challenge, a tournament
 * level, a beat-em-all run or an online game. Each round moves from StartANewFight to
 * FightStarting to FightStarted through timed Invoke calls. A round ends when PlayerDead or
 * OpponentDead records the winner and then either schedules the next round or closes the match
 * with rewards and popups that load the next scene. In online games only the host decides when a
 * round ends and sends that result to the other side as a byte message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for GameState. It moves to Ready when a round is being set up and to Playing
    /// once the fight begins, and the network timeout check reads it.
    /// </summary>
    private GameStates gameState;
    private Player player;
    [HideInInspector]
    public OpponentManager opponentManager;
    [HideInInspector]
    public PowerupManager powerupManager;

    public Text TextPlayerName;
    public Text TextOpponentName;

    public Image PlayerWonIcon;
    public Image OpponentWonIcon;

    public Transform PlayerSpawnPos;

    public PopupMessage PopupWin;
    public PopupMessage PopupLose;
    public PopupMessage PopupChallengeLose;
    public PopupMessage PopupGeneric;
    public PopupMessage PopupOpponentLeftTheFight;
    public PopupMessage PopupExtraPoints;
    public PopupMessage PopupAdLoading;

    public Button ButtonExitFight;
    public Transform DroneDestroyedEffect;

    /// <summary>
    /// Seconds that PrepareToANewFight waits before the next round starts.
    /// </summary>
    public float DelayBetweenRounds;
    /// <summary>
    /// Seconds between the "get ready" text and the moment both drones are released to fight.
    /// </summary>
    public float GetReadyTime = 3f;

    public AudioClip[] WonSounds;
    public AudioClip[] LoseSounds;
    public AudioClip FightSound;
    public AudioClip GetReadySound;
    private AudioSource audioSource;

    /// <summary>
    /// Raised only when the first round of a match begins, not on later rounds.
    /// </summary>
    public event GameStateChangedDelegate OnFightStarted;
    public event GameStateChangedDelegate OnFightEnded;
    public event GameStateChangedDelegate OnRoundStarted;
    /// <summary>
    /// Raised on every death that counts, before the drone is hidden and the win is recorded.
    /// </summary>
    public event GameStateChangedDelegate OnRoundEnded;
    /// <summary>
    /// Raised while a round is being set up, before the round text is shown and before the drones
    /// can move.
    /// </summary>
    public event GameStateChangedDelegate OnRoundStarting;
    public delegate void GameStateChangedDelegate();


    public GameStates GameState
    {
        get { return gameState; }
        set
        {
            gameState = value;
        }
    }
    /// <summary>
    /// Awake runs before Start, so powerupManager and BeatEmAllManagerObj are already set when
    /// BeginMatch uses them. The beat-em-all object stays active only in that tournament mode.
    /// </summary>
    private void Awake()
    {
        powerupManager = GameObject.Find("PowerupManagerObj").GetComponent<PowerupManager>();
        BeatEmAllManagerObj = GameObject.Find("BeatEmAllManagerObj").GetComponent<BeatEmAllManager>();
        BeatEmAllManagerObj.gameObject.SetActive(MatchInfo.CurrentMatch.IsBeatEmAllTournament);
    }

    // Use this for initialization
	private void Start ()
	{
	    audioSource = GetComponent<AudioSource>();
	    GameObject.Find("BackgroundAudioManagerObj").GetComponent<BackgroundAudioManager>().StartInFightMusic();


        opponentManager = GameObject.Find("OpponentManagerObj").GetComponent<OpponentManager>();

        // GetInt returns 0 for a key that has never been saved, so a first launch shows the
        // tutorial before the match.
        if (PlayerPrefs.GetInt("TutorialRead") == 1)
        {
            BeginMatch();
        }
        else
        {
            ShowTutorial();
        }
	}




    /// <summary>
    /// Removes the handler from the MultiplayerController instance, which outlives this scene, so
    /// later messages cannot reach this destroyed manager. It then leaves the room.
    /// </summary>
    void OnDestroy()
    {
        if (MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {
            MultiplayerController.Instance.OnMessageReceived -= OnMultiplayerMessageReceived;
            MultiplayerController.Instance.LeaveRoom();
        }
    }

    public Player Player { get { return player; } }
    #region Tutorial
    public Tutorial TutorialPrefab;

    /// <summary>
    /// Defers BeginMatch until the tutorial's OnGotIt callback fires. Meanwhile the state stays
    /// TutorialShowing.
    /// </summary>
    private void ShowTutorial()
    {
        var tutorial = Instantiate(TutorialPrefab, Vector2.zero, Quaternion.identity);
        tutorial.transform.SetParent(GameObject.Find("Canvas").transform, false);
        tutorial.OnGotIt = () =>
        {
            BeginMatch();
        };
        GameState = GameStates.TutorialShowing;
    }
    #endregion

    private ChallengeBase challenge;
    private TournamentLevel tournamentLevel;

    /// <summary>
    /// Sets up the match by mode. A challenge provides both drones, the points and whether in-fight
    /// powerups may spawn, while a tournament level provides only the bot drone and the points.
    /// After that the player drone is spawned and the bot or online start path is chosen.
    /// </summary>
    private void BeginMatch()
    {
        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            // The challenge instance is kept in a field because later code reads its FightsCount
            // and PlayerCanExitChallengeMatch from it.
            challenge = Instantiate(MatchInfo.CurrentMatch.ChallengePrefab);

            MatchInfo.CurrentMatch.PlayerDrone = challenge.GetPlayerDrone();
            MatchInfo.CurrentMatch.BotDrone = challenge.GetOpponentDrone();

            MatchInfo.CurrentMatch.PointsForWinner = challenge.WinPoint;
            MatchInfo.CurrentMatch.PointsForLoser = challenge.LosePoint;

            powerupManager.gameObject.SetActive(challenge.CanSpawnInFightPowerups);
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            tournamentLevel = Instantiate(MatchInfo.CurrentMatch.TournamentLevelPrefab);

            MatchInfo.CurrentMatch.BotDrone = tournamentLevel.GetOpponentDrone();

            MatchInfo.CurrentMatch.PointsForWinner = tournamentLevel.WinPoint;
            MatchInfo.CurrentMatch.PointsForLoser = tournamentLevel.LosePoint;
        }

        if (!MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            BeatEmAllManagerObj.gameObject.SetActive(false);
        }

        player = Instantiate(MatchInfo.CurrentMatch.PlayerDrone, PlayerSpawnPos.position, Quaternion.identity);
        // Copies the name from the prefab to the new instance. StartANewMatchWithBot passes this
        // name to SpawnBot.
        player.DroneName = MatchInfo.CurrentMatch.PlayerDrone.DroneName;
        player.SetPropsByPlayerArmory();

        // && binds tighter than ||, so this is true for a challenge that allows exit, for any
        // tournament level, or for beat-em-all. Short-circuiting means challenge is read only when
        // the match is a challenge.
        canExitMatch = MatchInfo.CurrentMatch.IsAChallenge && challenge.PlayerCanExitChallengeMatch ||
                       MatchInfo.CurrentMatch.IsATournamentLevel || MatchInfo.CurrentMatch.IsBeatEmAllTournament;
        // The on-screen exit button is hidden here. Leaving the match goes through the Escape key
        // in Update.
        ButtonExitFight.gameObject.SetActive(false);

        if (MatchInfo.CurrentMatch.IsOpponentABot)
        {
            StartANewMatchWithBot();
        }
        else
        {
            StartMultiplayerGame();
        }
        
        TextPlayerName.text = player.PlayerName;
        TextOpponentName.text = MatchInfo.CurrentMatch.OpponentName;
    }

    /// <summary>
    /// Spawns the bot or bots, resets the match, and sets the number of fights. The default is 1
    /// for beat-em-all and 3 otherwise, and a challenge or tournament level replaces it with its
    /// own count. The first round then starts.
    /// </summary>
    public void StartANewMatchWithBot()
    {
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            BeatEmAllManagerObj.SpawnBots();
            BeatEmAllManagerObj.SetStartParameters();
        }
        else
        {
            opponentManager.BotPrefab = MatchInfo.CurrentMatch.BotDrone;
            opponentManager.SpawnBot(player.DroneName);
        }
        
        // ResetMatch runs before FightsCount is assigned, so the count set just below is the one
        // that takes effect.
        MatchInfo.CurrentMatch.ResetMatch();
        MatchInfo.CurrentMatch.FightsCount = MatchInfo.CurrentMatch.IsBeatEmAllTournament ? 1 : 3;
        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            MatchInfo.CurrentMatch.FightsCount = challenge.FightsCount;
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            MatchInfo.CurrentMatch.FightsCount = tournamentLevel.FightsCount;
        }
        MatchInfo.CurrentMatch.IsOpponentABot = true;

        PlayerWonIcon.gameObject.SetActive(false);
        OpponentWonIcon.gameObject.SetActive(false);

        StartANewFight();
        SetStartPowerup();
    }


    /// <summary>
    /// Beat-em-all skips startup powerups. In other modes the previous startup powerups are cleared
    /// and each chosen one is added again. The second argument is true only when exactly one was
    /// chosen, and all chosen ids are sent to analytics in one call.
    /// </summary>
    private void SetStartPowerup()
    {
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            return;
        }

        powerupManager.ClearStartPowerups();
        
        var count = MatchInfo.CurrentMatch.StartupPowerupInfos.Count;

        if (count == 0)
        {
            return;
        }

        var ids = new List<string>();

        foreach (var info in MatchInfo.CurrentMatch.StartupPowerupInfos)
        {
            powerupManager.AddStartPowerupByInfo(info, count == 1);
            ids.Add(info.Id);
        }
        AnalyticsManager.PlayerSelectedPowerups(ids.ToArray());
    }



    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (canExitMatch)
            {
                // Two Escape presses less than 1.5 seconds apart leave the match. A single press
                // shows the hint text and starts the window. For example, presses at 10.0s and
                // 11.2s exit, but presses at 10.0s and 11.6s only start a new window.
                if (backButtonPressedOnce && Time.timeSinceLevelLoad - lastTimeBackButtonPressed < 1.5f)
                {
                    ExitMatch();
                }
                else
                {
                    backButtonPressedOnce = true;
                    lastTimeBackButtonPressed = Time.timeSinceLevelLoad;
                    PressAgainToExitText.gameObject.SetActive(true);
                }
            }
        }

        // Hides the hint once the 1.5 second window has passed. This runs every frame, whether or
        // not a key was pressed.
        if (backButtonPressedOnce && Time.timeSinceLevelLoad - lastTimeBackButtonPressed >= 1.5f)
        {
            PressAgainToExitText.gameObject.SetActive(false);
        }
    }

    public void RequestExitMatch()
    {
        // Pauses the game while the confirmation is open. Both buttons set timeScale back to 1, so
        // play resumes whichever one is chosen.
        Time.timeScale = 0f;
        PopupGeneric.OnPositiveButtonClicked = () =>
        {
            Time.timeScale = 1f;
            ExitMatch();
        };
        PopupGeneric.OnNegativeButtonClicked = () =>
        {
            Time.timeScale = 1f;
        };
        PopupGeneric.ShowMessage("Exit fight", "Exiting fight means losing the match!", "Run away", "Stay & Fight");
    }

    

    /// <summary>
    /// Marks the match as lost, then loads the menu scene for the current mode. Any mode not listed
    /// goes to the start scene.
    /// </summary>
    private void ExitMatch()
    {
        MatchInfo.CurrentMatch.PlayerWonTheLastMatch = false;
        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            SceneManager.LoadScene("challengesScene");
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            SceneManager.LoadScene("tournamentSceneNew");
        }
        else if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            SceneManager.LoadScene("beatEmAllScene");
        }
        else
        {
            SceneManager.LoadScene("startScene");
        }
    }

    #region Crapy Networking Updated

    private float timeoutForGetReadyNetworkMessage = 5f;
    /// <summary>
    /// Spawns the online opponent and applies its strength. It then subscribes to network messages
    /// before the host sends ReadyToFight, so a reply cannot arrive before the handler is in place.
    /// A 5 second check is scheduled to catch the case where no round starts.
    /// </summary>
    public void StartMultiplayerGame()
    {
        MatchInfo.CurrentMatch.ResetMatch();
        opponentManager.OpponentPrefab = MatchInfo.CurrentMatch.OpponentDrone;
        opponentManager.SpawnMultiplayerOpponent();
        MatchInfo.CurrentMatch.IsOpponentABot = false;
        // Replaces the prefab reference in the match info with the spawned instance.
        MatchInfo.CurrentMatch.OpponentDrone = opponentManager.CurrentOpponent as Opponent;
        (opponentManager.CurrentOpponent as Opponent).SetPropsByArmory(MatchInfo.CurrentMatch.OpponentDroneStrength);

        Debug.Log("Match Op St: " + MatchInfo.CurrentMatch.OpponentDroneStrength);
        PlayerWonIcon.gameObject.SetActive(false);
        OpponentWonIcon.gameObject.SetActive(false);

        SetStartPowerup();


        MultiplayerController.Instance.OnMessageReceived += OnMultiplayerMessageReceived;
        if (MultiplayerController.Instance.IsHost)
        {
            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.ReadyToFight }, false);
        }

        Invoke("CantStartMatchWithoutNetworkMessage", timeoutForGetReadyNetworkMessage);
    }




    /// <summary>
    /// Reads the first byte as the command. Empty or null data is ignored, and payloads too short
    /// for their command are dropped.
    /// </summary>
    void OnMultiplayerMessageReceived(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            return;
        }

        MultiplayerController.Messages command = (MultiplayerController.Messages)data[0];

        // Replies with LogicReadyToFight before starting the round locally.
        if (command == MultiplayerController.Messages.GetReadyToFight)
        {
            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.LogicReadyToFight }, false);
            StartANewFight();
        }

        else if (command == MultiplayerController.Messages.ReadyToFight)
        {

            StartANewFight();
        }

        else if (command == MultiplayerController.Messages.HealthSync)
        {
            if (data.Length < 4)
            {
                return;
            }

            // Joins bytes 1 and 3 into a value, with byte 3 as the high byte, then doubles it. For
            // example, data[1]=44 and data[3]=1 give (44 + 256) * 2 = 600. Byte 2 picks the
            // target: 0 for the local player and 1 for the opponent.
            int health = (data[1] + data[3] * 256) * 2;
            if (data[2] == 0)
            {
                        player.SetHealth(health);
                        Debug.Log("pl hl sync rec: " + health);
            }
            else if (data[2] == 1)
            {

                        var enemy = opponentManager.CurrentOpponent as Opponent;
                        enemy.SetHealth(health);
                        Debug.Log("op hl sync rec: " + health);
            }
        }
        
        else if (command == MultiplayerController.Messages.RoundEnded)
        {
            if (data.Length < 2)
            {
                return;
            }

            // The byte is given from the receiver's point of view. When the host's player dies it
            // sends 1, so the receiver runs OpponentDead. Passing true skips the host-only branch,
            // so the result is applied here and not sent again.
            if (data[1] == 0)
            {
                PlayerDead(true);

            }
            else
            {
                OpponentDead(true);
            }
        }
    }
    /// <summary>
    /// Called by Invoke 5 seconds after StartMultiplayerGame. If a network message started a round
    /// by then, the state is Ready or Playing and nothing happens. Otherwise a popup offers only a
    /// way back to the start scene.
    /// </summary>
    void CantStartMatchWithoutNetworkMessage()
    {
        if (GameState == GameStates.Playing || GameState == GameStates.Ready)
        {
            return;
        }

        PopupGeneric.OnNegativeButtonClicked = () =>
        {
            SceneManager.LoadScene("startScene");
        };
        PopupGeneric.ShowMessage("Connection lost", "Can't communicate with opponent!", string.Empty, "Exit fight");
    }

    #endregion

    /// <summary>
    /// Handles the player's death and counts it as a win for the opponent. The guard passes only
    /// while both drones are active. The first death in a round hides one of them, so any further
    /// report in that round is ignored. In an online game a guest returns without acting and waits
    /// for the host's RoundEnded message.
    /// </summary>
    public void PlayerDead(bool reallyDead = false)
    {
        if (!(player.gameObject.activeSelf && opponentManager.OpponentTransform.gameObject.activeSelf))
        {
            return;
        }

        if (!reallyDead && MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {

            if (MultiplayerController.Instance.IsHost)
            {
                // Tells the guest that the host's player died. The guest applies it as an opponent
                // death.
                MultiplayerController.Instance.SendMessage(new byte[] {(byte)MultiplayerController.Messages.RoundEnded, 1}, false);
                }
                else
                {
                    return;
                }
        }

        if (OnRoundEnded != null)
        {
            OnRoundEnded();
        }

        // Resets the opponent and the player, then hides the player and spawns the destroyed
        // effect at its position.
        opponentManager.ResetOpponent(true);
        player.Reset();
        player.gameObject.SetActive(false);
        Instantiate(DroneDestroyedEffect, player.ThisTransform.position, Quaternion.identity);

        // Records the round, then either ends the match by DidPlayerWin or schedules the next
        // round after DelayBetweenRounds.
        MatchInfo.CurrentMatch.OpponentWinAFight();
        OpponentWonIcon.gameObject.SetActive(true);

        if (MatchInfo.CurrentMatch.IsMatchOver)
        {
            if (MatchInfo.CurrentMatch.DidPlayerWin)
            {
                PlayerWonTheMatch();
            }
            else
            {
                OpponentWonTheMatch();
            }
        }
        else
        {
            PrepareToANewFight();
        }
    }


    /// <summary>
    /// Awards PointsForWinner and sends the score. Online matches also send a win result.
    /// Beat-em-all passes control to its manager and shows no popup. Otherwise the win popup shows
    /// the points and offers the rewarded ad or a return to the mode's menu scene.
    /// </summary>
    private void PlayerWonTheMatch()
    {
        MatchInfo.CurrentMatch.PlayerWonTheLastMatch = true;
        if (OnFightEnded != null)
        {
            OnFightEnded();
        }
        // Random.Range with int arguments leaves out the upper bound, so the index always falls
        // inside WonSounds.
        audioSource.PlayOneShot(WonSounds[UnityEngine.Random.Range(0, WonSounds.Length)]);
        VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForWinner, true);
        Leaderboard.Instance.SendScore();
        if (MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {
            Leaderboard.Instance.SendMatchResultRelated(true);
        }

        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            BeatEmAllManagerObj.PlayerFinishedTheTournament();
            RateUsManager.Played();
            return;
        }

        PopupWin.OnNegativeButtonClicked = () =>
        {
            if (MatchInfo.CurrentMatch.IsAChallenge)
            {
                SceneManager.LoadScene("challengesScene");
            }
            else if (MatchInfo.CurrentMatch.IsATournamentLevel)
            {
                SceneManager.LoadScene("tournamentSceneNew");
            }
            else
            {
                SceneManager.LoadScene("startScene");
            }
        };
        PopupWin.OnPositiveButtonClicked = WatchVideoAndEarnDoublePoints_Won;
        PopupWin.TextMessage.text = MatchInfo.CurrentMatch.PointsForWinner.ToString();
        PopupWin.ShowPopupWithDefaultTexts();
        RateUsManager.Played();
    }

    /// <summary>
    /// Mirrors PlayerDead for an opponent death and counts it as a win for the player. The same
    /// guard passes only while both drones are active, and the same host-only rule applies. The
    /// host sends 0, so the guest applies a player death.
    /// </summary>
    public void OpponentDead(bool reallyDead = false)
    {
        if (!(opponentManager.OpponentTransform.gameObject.activeSelf && player.gameObject.activeSelf))
        {
            return;
        }

        if (!reallyDead && MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {

            if (MultiplayerController.Instance.IsHost)
            {
                
                    MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.RoundEnded, 0 }, false);
                }
                else
                {
                    return;
                }
            }
        if (OnRoundEnded != null)
        {
            OnRoundEnded();
        }
        // The effect is spawned at the opponent's position before the opponent is hidden.
        Instantiate(DroneDestroyedEffect, opponentManager.OpponentTransform.position, Quaternion.identity);
        opponentManager.OpponentTransform.gameObject.SetActive(false);

        player.Reset();

        MatchInfo.CurrentMatch.PlayerWinAFight();
        PlayerWonIcon.gameObject.SetActive(true);

        if (MatchInfo.CurrentMatch.IsMatchOver)
        {
            if (MatchInfo.CurrentMatch.DidPlayerWin)
            {
                PlayerWonTheMatch();
            }
            else
            {
                OpponentWonTheMatch();
            }
        }
        else
        {
            PrepareToANewFight();
        }
    }

    /// <summary>
    /// Spawns the destroyed effect at the bot's position, then destroys the bot's GameObject.
    /// </summary>
    public void DestroyBot(BotOpponent bot)
    {
        Instantiate(DroneDestroyedEffect, bot.transform.position, Quaternion.identity);
        Destroy(bot.gameObject);
    }


    /// <summary>
    /// Awards PointsForLoser in every mode except beat-em-all, which hands control to its manager.
    /// A challenge offers a retry, which reloads the current scene by build index. A tournament
    /// level offers only OK. An online loss also sends a loss result and offers the rewarded ad.
    /// </summary>
    private void OpponentWonTheMatch()
    {

        MatchInfo.CurrentMatch.PlayerWonTheLastMatch = false;
        if (OnFightEnded != null)
        {
            OnFightEnded();
        }
        audioSource.PlayOneShot(LoseSounds[UnityEngine.Random.Range(0, LoseSounds.Length)]);
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            BeatEmAllManagerObj.PlayerIsDead();
            RateUsManager.Played();
            return;
        }

        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForLoser, true);
            PopupChallengeLose.OnPositiveButtonClicked = () =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            };
            PopupChallengeLose.OnNegativeButtonClicked = () =>
            {
                SceneManager.LoadScene("challengesScene");
            };
            PopupChallengeLose.ShowPopupWithDefaultTexts();
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForLoser, true);
            PopupLose.OnNegativeButtonClicked = () =>
            {
                SceneManager.LoadScene("tournamentSceneNew");
            };
            PopupLose.ShowMessage(null, "0", null, "OK");
        }
        else
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForLoser, true);
            Leaderboard.Instance.SendMatchResultRelated(false);
            PopupLose.OnNegativeButtonClicked = () =>
            {
                SceneManager.LoadScene("startScene");
            };
            PopupLose.OnPositiveButtonClicked = WatchVideoAndEarnDoublePoints_Losed;
            PopupLose.ShowPopupWithDefaultTexts();
        }
        Leaderboard.Instance.SendScore();

        RateUsManager.Played();
    }

    /// <summary>
    /// Shows a loading popup and sets the ad callbacks. If the ad gives no reward, the game returns
    /// to the mode's menu scene. If it does, PointsForLoser is granted a second time, matching the
    /// grant already made in OpponentWonTheMatch, and the extra points popup is shown. The ad
    /// variant is picked by match mode.
    /// </summary>
    private void WatchVideoAndEarnDoublePoints_Losed()
    {
        PopupAdLoading.ShowPopupWithDefaultTexts();

        var adManager = GameObject.Find("AdManagerObj").GetComponent<AdManager>();
        adManager.OnNotRewarded = () =>
        {
            PopupAdLoading.HideMessage();
            if (MatchInfo.CurrentMatch.IsAChallenge)
            {
                SceneManager.LoadScene("challengesScene");
            }
            else if (MatchInfo.CurrentMatch.IsATournamentLevel)
            {
                SceneManager.LoadScene("tournamentSceneNew");
            }
            else
            {
                SceneManager.LoadScene("startScene");
            }
        };
        adManager.OnRewarded = () =>
        {
            PopupAdLoading.HideMessage();
            VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForLoser, true);
            Leaderboard.Instance.SendScore();

            PopupExtraPoints.OnNegativeButtonClicked = () =>
            {
                if (MatchInfo.CurrentMatch.IsAChallenge)
                {
                    SceneManager.LoadScene("challengesScene");
                }
                else if (MatchInfo.CurrentMatch.IsATournamentLevel)
                {
                    SceneManager.LoadScene("tournamentSceneNew");
                }
                else
                {
                    SceneManager.LoadScene("startScene");
                }
            };
            PopupExtraPoints.ShowMessage(null, MatchInfo.CurrentMatch.PointsForLoser.ToString(), string.Empty, "Great");
        };


        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            adManager.ShowRewardedVideo_DoublePoints_Challenge();
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            adManager.ShowRewardedVideo_DoublePoints_Tournament();
        }
        else
        {
            adManager.ShowRewardedVideo_DoublePoints_Multiplayer();
        }
    }

    /// <summary>
    /// Same flow for a win, granting PointsForWinner a second time. For example, with
    /// PointsForWinner = 50, the player gets 50 on winning and another 50 after the reward, 100 in
    /// total. The popup shows the extra 50.
    /// </summary>
    private void WatchVideoAndEarnDoublePoints_Won()
    {
        PopupAdLoading.ShowPopupWithDefaultTexts();

        var adManager = GameObject.Find("AdManagerObj").GetComponent<AdManager>();
        adManager.OnNotRewarded = () =>
        {
            PopupAdLoading.HideMessage();
            if (MatchInfo.CurrentMatch.IsAChallenge)
            {
                SceneManager.LoadScene("challengesScene");
            }
            else if (MatchInfo.CurrentMatch.IsATournamentLevel)
            {
                SceneManager.LoadScene("tournamentSceneNew");
            }
            else
            {
                SceneManager.LoadScene("startScene");
            }
        };
        adManager.OnRewarded = () =>
        {
            PopupAdLoading.HideMessage();
            VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsForWinner, true);
            Leaderboard.Instance.SendScore();

            PopupExtraPoints.OnNegativeButtonClicked = () =>
            {
                if (MatchInfo.CurrentMatch.IsAChallenge)
                {
                    SceneManager.LoadScene("challengesScene");
                }
                else if (MatchInfo.CurrentMatch.IsATournamentLevel)
                {
                    SceneManager.LoadScene("tournamentSceneNew");
                }
                else
                {
                    SceneManager.LoadScene("startScene");
                }
            };
            PopupExtraPoints.ShowMessage(null, MatchInfo.CurrentMatch.PointsForWinner.ToString(), string.Empty, "Great");
        };


        if (MatchInfo.CurrentMatch.IsAChallenge)
        {
            adManager.ShowRewardedVideo_DoublePoints_Challenge();
        }
        else if (MatchInfo.CurrentMatch.IsATournamentLevel)
        {
            adManager.ShowRewardedVideo_DoublePoints_Tournament();
        }
        else
        {
            adManager.ShowRewardedVideo_DoublePoints_Multiplayer();
        }
    }


    /// <summary>
    /// Invoke looks up the method by its string name, so renaming StartANewFight stops the next
    /// round from starting.
    /// </summary>
    private void PrepareToANewFight()
    {
        Invoke("StartANewFight", DelayBetweenRounds);
    }

    /// <summary>
    /// First step of each round. It shows and resets both drones and powerups, then advances the
    /// fight counter. Beat-em-all passes false to ResetOpponent. After one second FightStarting
    /// shows the get-ready text, and GetReadyTime later FightStarted releases the drones.
    /// </summary>
    private void StartANewFight()
    {
        GameState = GameStates.Ready;
        player.gameObject.SetActive(true);
        opponentManager.OpponentTransform.gameObject.SetActive(true);
        player.Reset();
        opponentManager.ResetOpponent(!MatchInfo.CurrentMatch.IsBeatEmAllTournament);
        powerupManager.Reset();
        MatchInfo.CurrentMatch.NextFight();

        if (OnRoundStarting != null)
        {
            OnRoundStarting();
        }
        var textRound = GameObject.Find("Canvas").transform
            .FindChild("PanelFightStarting")
            .FindChild("TextRoundNo");

        // Uses CurrentFight as it stands after NextFight. Beat-em-all takes priority, then a
        // single-fight match, then the last fight. For example, with FightsCount = 3, fight 2
        // shows "Round 2" and fight 3 shows "Final Round".
        string roundText = "Round " + MatchInfo.CurrentMatch.CurrentFight;
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
        {
            roundText = "Beat'm all";
        }
        else if (MatchInfo.CurrentMatch.FightsCount == 1)
        {
            roundText = "Death Match";
        }
        else if (MatchInfo.CurrentMatch.CurrentFight == MatchInfo.CurrentMatch.FightsCount)
        {
            roundText = "Final Round";
        }

        textRound.gameObject.GetComponent<Text>().text = roundText;
        textRound.gameObject.SetActive(true);

        Invoke("FightStarting", 1f);
    }

    private void FightStarting()
    {
        
        var textRound = GameObject.Find("Canvas").transform
            .FindChild("PanelFightStarting")
            .FindChild("TextGetReady");
        textRound.gameObject.SetActive(true);

        Invoke("FightStarted", GetReadyTime);
        audioSource.PlayOneShot(GetReadySound);
    }

    /// <summary>
    /// Shows the fight text, releases the player and the opponent, and raises the start events. The
    /// state becomes Playing only after all listeners have run.
    /// </summary>
    private void FightStarted()
    {
        GameObject.Find("Canvas").transform
            .FindChild("PanelFightStarting")
            .FindChild("TextFight")
            .gameObject.SetActive(true);
        audioSource.PlayOneShot(FightSound);
        player.MakeReady();
        opponentManager.StartFighting();

        if (OnFightStarted != null && MatchInfo.CurrentMatch.CurrentFight == 1)
        {
            OnFightStarted();
        }
        if (OnRoundStarted != null)
        {
            OnRoundStarted();
        }
        GameState = GameStates.Playing;
    }

    /// <summary>
    /// Awards PointsWhenOpponentLeft, hides the opponent and resets the player. The only way out
    /// offered is the start scene.
    /// </summary>
    public void MultiplayerOpponentNotResponding()
    {
        VirtualCurrencyManager.Instance.AddVirtualCurrency(MatchInfo.CurrentMatch.PointsWhenOpponentLeft, true);
        opponentManager.OpponentTransform.gameObject.SetActive(false);
        player.Reset();

        PopupOpponentLeftTheFight.OnNegativeButtonClicked = () =>
        {
            SceneManager.LoadScene("startScene");
        };
        PopupOpponentLeftTheFight.ShowPopupWithDefaultTexts();

    }

    #region Enums
    public enum GameStates
    {
        None,
        Playing,
        Paused,
        TutorialShowing,
        Ready
    }
    #endregion

    #region Screenshot
    /// <summary>
    /// Static, so the value is shared by every GameManager and stays across scene loads.
    /// </summary>
    private static int screenshotCount = 0;
    #endregion

    public Text PressAgainToExitText;

    [HideInInspector]
    public BeatEmAllManager BeatEmAllManagerObj;

    /// <summary>
    /// Set in BeginMatch. Update only accepts Escape presses while this is true.
    /// </summary>
    private bool canExitMatch = false;

    private bool backButtonPressedOnce = false;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last Escape press. Update compares it against the 1.5 second
    /// window.
    /// </summary>
    private float lastTimeBackButtonPressed;
}
