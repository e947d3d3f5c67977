/*
 * Builds in code the prefabs and the fight scene a match needs and exposes them as fields for
 * Program, Game and ArmoryScene to read. The constructor registers the scene list and builds every
 * prefab at once: effects, five weapons with their shots, shield and reflector, the player, bot
 * and opponent drones, the powerups, and the challenge and tournament prefabs. NewMatch resets
 * MatchInfo and fills it from those prefabs. BuildFightScene then creates the camera, borders,
 * touch and bot-trigger areas, canvas, popups and managers, and wires them to the prefabs. The
 * static helpers Obj, Prefab, Ui, Box and Popup are shared with ArmoryScene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scene files: builds the prefabs and the fight scene as the scene file would hold them.
/// Sizes are in world units: the arena spans x 0..30 and y 0..20, the player on the left and the opponent on the right.
/// </summary>
public class SceneBuilder
{
    public const string FightScene = "fightScene";
    public const string ArmoryScene = "armoryScene";

    /// <summary>
    /// Every DroneNames value in declaration order. ArmoryScene prices drones by this order, and
    /// each powerup lists it as its suitable drones.
    /// </summary>
    public static readonly DroneNames[] AllDrones = (DroneNames[])Enum.GetValues(typeof(DroneNames));

    public Player PlayerPrefab;
    public BotOpponent BotPrefab;
    public Opponent OpponentPrefab;
    public Weapon NormalWeapon;
    public Weapon RocketWeapon;
    public Weapon HomingWeapon;
    public SoundBlasterWeapon SoundBlaster;
    public LaserWeapon Laser;
    public Shield ShieldPrefab;
    public ShotReflector ReflectorPrefab;
    public PowerupInfo[] InFightPowerups;
    public PowerupInfo[] StartPowerups;
    public CoinInfo[] StartPowerupCoins;
    public ChallengeBase ChallengePrefab;
    public TournamentLevel TournamentLevelPrefab;

    public GameManager GameManager;
    public PowerupManager PowerupManager;
    public OpponentManager OpponentManager;
    public BeatEmAllManager BeatEmAllManager;
    public ComboManager ComboManager;
    public Transform Canvas;
    public PopupMessage[] Popups;

    /// <summary>
    /// Explosion effect referenced by every shot, the shield and GameManager; BuildPrefabs must set
    /// it before the first MakeShot call.
    /// </summary>
    private Transform effect;

    public SceneBuilder()
    {
        // Clearing first means building another SceneBuilder does not list the names twice.
        UnityEngine.SceneManagement.SceneManager.ScenesInBuild.Clear();
        UnityEngine.SceneManagement.SceneManager.ScenesInBuild.AddRange(new[] { "startScene", FightScene, "challengesScene", "tournamentSceneNew", "beatEmAllScene", ArmoryScene });
        BuildPrefabs();
    }

    /// <summary>A fresh match, as the menu starts one: against a bot, with the simple drone.</summary>
    public MatchInfo NewMatch()
    {
        // Sets MatchInfo's private static field currentMatch to null through reflection before
        // CurrentMatch is read. If the field were renamed, GetField would return null and this
        // line would throw NullReferenceException.
        typeof(MatchInfo).GetField("currentMatch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        MatchInfo match = MatchInfo.CurrentMatch;
        match.IsOpponentABot = true;
        match.PlayerDrone = PlayerPrefab;
        match.BotDrone = BotPrefab;
        match.OpponentDrone = OpponentPrefab;
        match.FightSceneName = FightScene;
        return match;
    }

    /// <summary>
    /// Creates a GameObject at local position (x, y) under parent. SetParent with false keeps the
    /// local values, and a null parent leaves the object at the root.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The object comes from Engine.Prefab; its tag defaults to Untagged.
    /// </summary>
    public static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = Engine.Prefab(name);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Every UI object gets a RectTransform before T. With active false it is created hidden, which
    /// the popups and fight texts depend on.
    /// </summary>
    public static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        GameObject go = Obj(name, parent, 0, 0, active);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static BoxCollider2D Box(GameObject go, float width, float height)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    /// <summary>
    /// gravityScale defaults to 0.
    /// </summary>
    private static Rigidbody2D Body(GameObject go, bool kinematic, float gravityScale = 0)
    {
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = kinematic;
        body.gravityScale = gravityScale;
        return body;
    }

    /// <summary>
    /// Each effect carries a SelfDestroy with the given Delay, 0.5 unless stated.
    /// </summary>
    private static T Effect<T>(string name, float delay = 0.5f) where T : Component
    {
        GameObject go = Prefab(name);
        go.AddComponent<SelfDestroy>().Delay = delay;
        return go.AddComponent<T>();
    }

    private void BuildPrefabs()
    {
        // Must come first, because MakeShot copies this reference into each shot.
        effect = Effect<Transform>("Explosion");
        // MakeShot takes speed and damage, and MakeWeapon takes the shot delay; the normal shot
        // has velocity (12, 0), damage 10 and delay 0.4.
        NormalWeapon = MakeWeapon<Weapon>("Normal", MakeShot<Shot>("NormalShot", 12, 10), 0.4f);
        RocketWeapon = MakeWeapon<Weapon>("Rocket", MakeShot<RocketShot>("RocketShot", 6, 35), 0.8f);
        // The cast holds because the shot was just made as a RocketShot.
        RocketShot rocket = (RocketShot)RocketWeapon.WeaponShot;
        rocket.Magnitude = 0.5f;
        rocket.Frequency = 4;
        rocket.MoveSpeed = 1;
        rocket.MoveAcceleration = 0.5f;
        // Its Velocity is zero; MoveSpeed 8 and HommingFactor 3 are set on the shot itself below.
        HomingWeapon = MakeWeapon<Weapon>("Homing", MakeShot<HommingMissileShot>("HomingShot", 0, 25), 0.8f);
        HommingMissileShot homing = (HommingMissileShot)HomingWeapon.WeaponShot;
        homing.MoveSpeed = 8;
        homing.HommingFactor = 3;
        SoundBlaster = MakeWeapon<SoundBlasterWeapon>("SoundBlaster", MakeShot<SoundWaveShot>("SoundWaveShot", 8, 15), 0.8f);
        SoundBlaster.multipleShotCountAtOnce = 3;
        SoundBlaster.DelayBetweenShots = 0.2f;
        // Speed and damage are both 0; the beam prefab carries Length 30 and the layers it hits.
        LaserShot laserShot = MakeShot<LaserShot>("LaserShot", 0, 0);
        GameObject beam = Prefab("LaserBeam");
        beam.AddComponent<LineRenderer>();
        laserShot.LaserBeamPrefab = beam.AddComponent<LaserBeam>();
        laserShot.LaserBeamPrefab.Length = 30;
        // One bit per layer: Drone, HittableLeft and HittableRight. A name the project lacks gives
        // -1, which shifts to the top bit.
        laserShot.LaserBeamPrefab.HitLayers = (1 << LayerMask.NameToLayer("Drone")) | (1 << LayerMask.NameToLayer("HittableLeft")) | (1 << LayerMask.NameToLayer("HittableRight"));
        Laser = MakeWeapon<LaserWeapon>("Laser", laserShot, 0.2f);
        Laser.ActiveTime = 3;

        // The shield and the reflector share a 0.5 by 2.5 collider, and each is tagged with its
        // own name.
        ShieldPrefab = Prefab("Shield", "Shield").AddComponent<Shield>();
        Box(ShieldPrefab.gameObject, 0.5f, 2.5f);
        ShieldPrefab.ShotDestroyEffect = effect;
        ReflectorPrefab = Prefab("ShotReflector", "ShotReflector").AddComponent<ShotReflector>();
        Box(ReflectorPrefab.gameObject, 0.5f, 2.5f);

        // MakeDrone left the body with gravityScale 0; the player gets 0.5 here, and Game.Steer
        // reads this value to offset gravity.
        PlayerPrefab = MakeDrone<Player>("PlayerDrone", "Player");
        PlayerPrefab.GetComponent<Rigidbody2D>().gravityScale = 0.5f;
        PlayerPrefab.InitialWeaponPrefab = NormalWeapon;
        // Facing +1 puts the weapon mounts 1 unit to the right; the bot and opponent use -1 and
        // face left.
        PlayerPrefab.WeaponPositions = WeaponPositions(PlayerPrefab.transform, 1);
        PlayerPrefab.ShieldPrefab = ShieldPrefab;
        // The shield mount sits 1.5 units in front: +1.5 for the player and -1.5 for the
        // right-side drones.
        PlayerPrefab.ShieldPosition = Obj("ShieldPosition", PlayerPrefab.transform, 1.5f).transform;
        PlayerPrefab.CriticalDamageEffectPrefab = Prefab("CriticalDamage").transform;
        PlayerPrefab.CriticalDamageEffectPrefab.gameObject.AddComponent<AudioSource>();
        PlayerPrefab.DamageScreenEffect = Effect<ParticleSystem>("DamageScreenEffect");
        PlayerPrefab.JetEngineParticles = new[] { Obj("Jet", PlayerPrefab.transform, -1).AddComponent<ParticleSystem>() };
        PlayerPrefab.MaxHealth = 100;
        PlayerPrefab.DroneName = DroneNames.SIMPLEDRONE;

        BotPrefab = MakeDrone<BotOpponent>("BotDrone", "Bot");
        BotPrefab.InitialWeapon = NormalWeapon;
        BotPrefab.WeaponPositions = WeaponPositions(BotPrefab.transform, -1);
        BotPrefab.ShieldPrefab = ShieldPrefab;
        BotPrefab.ShieldPosition = Obj("ShieldPosition", BotPrefab.transform, -1.5f).transform;
        // The bot and the opponent reuse the player's critical-damage prefab.
        BotPrefab.CriticalDamageEffectPrefab = PlayerPrefab.CriticalDamageEffectPrefab;
        // Ranges: shot interval 0.6..1.4 and move speed 2..4.
        BotPrefab.ShotInterval = new RandomRangeFloat { Min = 0.6f, Max = 1.4f };
        BotPrefab.MoveSpeed = new RandomRangeFloat { Min = 2, Max = 4 };
        BotPrefab.FindBotTargetsFromScene = true;
        // The x factor is -1 for this left-facing drone.
        BotPrefab.ShotScaleFactor = new Vector2(-1, 1);
        BotPrefab.MaxHealth = 100;
        BotPrefab.droneName = DroneNames.GX512;
        Obj("Shell", BotPrefab.transform).AddComponent<SpriteRenderer>();
        // The health bar base starts inactive, 1.2 units above the bot.
        GameObject healthBase = Obj("HealthBarBase", BotPrefab.transform, 0, 1.2f, false);
        Obj("HealthBar", healthBase.transform).AddComponent<SpriteRenderer>();

        OpponentPrefab = MakeDrone<Opponent>("OpponentDrone", "Opponent");
        OpponentPrefab.GetComponent<Rigidbody2D>().isKinematic = true;
        OpponentPrefab.InitialWeaponPrefab = NormalWeapon;
        OpponentPrefab.WeaponPositions = WeaponPositions(OpponentPrefab.transform, -1);
        OpponentPrefab.ShieldPrefab = ShieldPrefab;
        OpponentPrefab.ShieldPosition = Obj("ShieldPosition", OpponentPrefab.transform, -1.5f).transform;
        OpponentPrefab.CriticalDamageEffectPrefab = PlayerPrefab.CriticalDamageEffectPrefab;
        OpponentPrefab.MoveSmoothFactor = 5;
        OpponentPrefab.MaxHealth = 100;
        Obj("Shell", OpponentPrefab.transform).AddComponent<SpriteRenderer>();

        // Powerups are built after the weapons, because four of them hold weapon prefabs.
        BuildPowerups();

        // Challenge: one fight, 150 points for a win and 10 for a loss; the tournament level below
        // uses three fights with 250 and 25.
        ChallengePrefab = Prefab("Challenge").AddComponent<ChallengeBase>();
        ChallengePrefab.PlayerDrone = PlayerPrefab;
        ChallengePrefab.OpponentDrone = BotPrefab;
        ChallengePrefab.FightsCount = 1;
        ChallengePrefab.WinPoint = 150;
        ChallengePrefab.LosePoint = 10;
        ChallengePrefab.PlayerCanExitChallengeMatch = true;
        TournamentLevelPrefab = Prefab("TournamentLevel").AddComponent<TournamentLevel>();
        TournamentLevelPrefab.OpponentDrone = BotPrefab;
        TournamentLevelPrefab.WinPoint = 250;
        TournamentLevelPrefab.LosePoint = 25;
        TournamentLevelPrefab.FightsCount = 3;
    }

    /// <summary>
    /// Every shot gets a kinematic body, a 0.4 by 0.3 collider, the tag Shot, velocity (speed, 0)
    /// and an empty voice-clip array.
    /// </summary>
    private T MakeShot<T>(string name, float speed, int damage) where T : Shot
    {
        GameObject go = Prefab(name, "Shot");
        Body(go, true);
        Box(go, 0.4f, 0.3f);
        go.AddComponent<AudioSource>();
        T shot = go.AddComponent<T>();
        shot.Velocity = new Vector2(speed, 0);
        shot.Damage = damage;
        shot.DestroyEffect = effect;
        shot.VoiceEffects = new AudioClip[0];
        return shot;
    }

    /// <summary>
    /// The shot position is 0.8 units forward, and DistanceBetweenShots is 0.6 on y.
    /// </summary>
    private static T MakeWeapon<T>(string name, Shot shot, float delay) where T : Weapon
    {
        GameObject go = Prefab(name + "Weapon", "Weapon");
        T weapon = go.AddComponent<T>();
        weapon.WeaponName = name;
        weapon.WeaponShot = shot;
        weapon.ShotDelay = delay;
        weapon.ShotPosition = Obj("ShotPosition", go.transform, 0.8f).transform;
        weapon.DistanceBetweenShots = new Vector2(0, 0.6f);
        return weapon;
    }

    /// <summary>
    /// Every drone gets the Drone layer, a kinematic body with no gravity, a 2 by 1.2 collider and
    /// an AudioSource before T.
    /// </summary>
    private static T MakeDrone<T>(string name, string tag) where T : Component
    {
        GameObject go = Prefab(name, tag);
        go.layer = LayerMask.NameToLayer("Drone");
        Body(go, true, 0);
        Box(go, 2, 1.2f);
        go.AddComponent<AudioSource>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// One mount per weapon, using the same five names that MakeWeapon gives the weapons.
    /// </summary>
    private static WeaponPosInfo[] WeaponPositions(Transform drone, float facing)
    {
        return new[] { "Normal", "Rocket", "Homing", "SoundBlaster", "Laser" }.Select(n =>
        {
            Transform pos = Obj(n + "Pos", drone, facing * 1f, -0.2f).transform;
            // Negative facing also mirrors the mount's x scale.
            pos.localScale = new Vector3(facing, 1, 1);
            return new WeaponPosInfo { WeaponName = n, WeaponPos = pos };
        }).ToArray();
    }

    private void BuildPowerups()
    {
        // The second argument is the MultiplayerId: 1 to 11 here, one distinct id per powerup.
        Powerup_Health health = MakePowerup<Powerup_Health>("Health", 1);
        health.HealthValue = 30;
        Powerup_Shield shield = MakePowerup<Powerup_Shield>("Shield", 2);
        shield.ShieldStrength = 40;
        Powerup_Weapon rocket = MakePowerup<Powerup_Weapon>("RocketWeapon", 3);
        rocket.WeaponPrefab = RocketWeapon;
        Powerup_Weapon homing = MakePowerup<Powerup_Weapon>("HomingWeapon", 4);
        homing.WeaponPrefab = HomingWeapon;
        Powerup_Weapon blaster = MakePowerup<Powerup_Weapon>("SoundBlasterWeapon", 5);
        blaster.WeaponPrefab = SoundBlaster;
        Powerup_Weapon laser = MakePowerup<Powerup_Weapon>("LaserWeapon", 6);
        laser.WeaponPrefab = Laser;
        laser.ShotCount = 1;
        PowerupMultipleShot multiple = MakePowerup<PowerupMultipleShot>("MultipleShot", 7);
        multiple.ShotCountAtOnce = 3;
        multiple.ShotCountMax = 4;
        PowerupFlipFlop flipFlop = MakePowerup<PowerupFlipFlop>("FlipFlop", 8);
        flipFlop.ActiveTime = 4;
        PowerupLigthsOnOff lights = MakePowerup<PowerupLigthsOnOff>("LightsOnOff", 9);
        lights.LightsOnOffPrefab = Effect<Image>("LightsOff", 3);
        lights.LightsOnOffPrefab.gameObject.AddComponent<RectTransform>();
        PowerupShockwave shockwave = MakePowerup<PowerupShockwave>("Shockwave", 10);
        shockwave.ShockWaveEffect = Effect<Transform>("ShockWave", 1);
        shockwave.ShockWaveScreenEffect = Effect<Transform>("ShockWaveScreen", 1);
        shockwave.FreezeTime = 3;
        PowerupShotReflector reflector = MakePowerup<PowerupShotReflector>("ShotReflector", 11);
        reflector.ShotReflectorPrefab = ReflectorPrefab;
        reflector.MaxDamageValue = 30;

        // The player list holds all eleven powerups and the bot list five of them. Those five
        // appear twice in InFightPowerups, once with ForBot, for 16 entries, each with Chance 10.
        Powerup[] forPlayer = { health, shield, rocket, homing, blaster, laser, multiple, flipFlop, lights, shockwave, reflector };
        Powerup[] forBot = { health, shield, rocket, multiple, reflector };
        InFightPowerups = forPlayer.Select(p => new PowerupInfo { Name = p.name, PowerupPrefab = p, Chance = 10 })
            .Concat(forBot.Select(p => new PowerupInfo { Name = p.name, PowerupPrefab = p, Chance = 10, ForBot = true })).ToArray();
        // Start powerups reuse five of the same prefabs under names prefixed Start, such as
        // StartHealth.
        StartPowerups = new Powerup[] { health, shield, rocket, shockwave, reflector }
            .Select(p => new PowerupInfo { Name = "Start" + p.name, PowerupPrefab = p, Chance = 10 }).ToArray();
        // One coin per start powerup, in the same order, with Id equal to the info's Name and a
        // price of 50. Program's bot mode uses index 1, the StartShield coin.
        StartPowerupCoins = StartPowerups.Select(p =>
        {
            CoinInfo coin = Prefab(p.Name + "Coin").AddComponent<CoinInfo>();
            coin.Id = p.Name;
            coin.Price = 50;
            return coin;
        }).ToArray();
    }

    private static T MakePowerup<T>(string name, byte id) where T : Powerup
    {
        GameObject go = Prefab(name, "Powerup");
        Box(go, 1, 1);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        go.AddComponent<AudioSource>();
        T powerup = go.AddComponent<T>();
        powerup.MultiplayerId = id;
        // Every powerup suits every drone.
        powerup.SuitableDrones = AllDrones;
        return powerup;
    }

    /// <summary>The fight scene, as its scene file holds it; the match is read from MatchInfo.CurrentMatch.</summary>
    public void BuildFightScene()
    {
        Engine.Build(FightScene, () =>
        {
            // Orthographic size 10 at y = 10 shows a height of 20, so the view spans y 0..20
            // around the arena's middle.
            GameObject cam = Obj("Main Camera", null, 15, 10);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>().orthographicSize = 10;
            cam.AddComponent<Animator>();
            // Area arguments: name, tag, layer, centre x, centre y, width, height. Each border
            // sits just outside the arena: left at x -1 and right at x 31 (2 wide, 24 tall), top
            // at y 21 and bottom at y -1 (34 wide).
            Area("BorderLeft", "GameBorder", 0, -1, 10, 2, 24);
            Area("BorderRight", "GameBorder", 0, 31, 10, 2, 24);
            Area("BorderTop", "GameBorder", 0, 15, 21, 34, 2);
            Area("BorderBottom", "GameBorder", 0, 15, -1, 34, 2);
            int touchLayer = LayerMask.NameToLayer("TouchArea");
            // The touch areas split the screen: the move area covers x -1..16 and the shot area x
            // 16..32, both y 0..20.
            Area("MoveArea", "MoveArea", touchLayer, 7.5f, 10, 17, 20);
            Area("ShotArea", "ShotArea", touchLayer, 24, 10, 16, 20);
            int ignore = LayerMask.NameToLayer("Ignore Raycast");
            // Three bands for the bot: top y 16..20, shot y 6..14 and bottom y 0..4.
            Area("TopHideArea", "BotTrigger", ignore, 15, 18, 34, 4).gameObject.AddComponent<BotTriggerArea>().AreaType = BotTriggerArea.AreaTypes.TopHideArea;
            Area("ShotArea", "BotTrigger", ignore, 15, 10, 34, 8).gameObject.AddComponent<BotTriggerArea>().AreaType = BotTriggerArea.AreaTypes.ShotArea;
            Area("BottomHideArea", "BotTrigger", ignore, 15, 2, 34, 4).gameObject.AddComponent<BotTriggerArea>().AreaType = BotTriggerArea.AreaTypes.BottomHideArea;
            Transform targets = Obj("BotTargets").transform;
            // Six target points at x 26, two inside each band; the names match the heights by
            // index.
            float[] heights = { 19, 17, 13, 7, 3, 1 };
            string[] names = { "TopTop", "TopBottom", "ShotTop", "ShotBottom", "BottomTop", "BottomBottom" };
            for (int i = 0; i < names.Length; i++)
            {
                Obj(names[i], targets, 26, heights[i]);
            }

            Canvas = Obj("Canvas").AddComponent<RectTransform>();
            // The three round texts start hidden, and each carries a SelfDestroy with
            // JustInactivate and Delay 1.
            Transform panel = Ui<RectTransform>("PanelFightStarting", Canvas);
            FightText("TextRoundNo", panel, string.Empty);
            FightText("TextGetReady", panel, "Get Ready");
            FightText("TextFight", panel, "Fight!");
            Ui<Animator>("ImagePlayerHealthBase", Canvas).gameObject.AddComponent<Image>();
            Ui<Image>("ImagePlayerHealthBar", Canvas.FindChild("ImagePlayerHealthBase"));
            Ui<Animator>("ImageOpponentHealthBase", Canvas).gameObject.AddComponent<Image>();
            Ui<Image>("ImageOpponentHealthBar", Canvas.FindChild("ImageOpponentHealthBase"));
            Ui<Image>("ImageShotCooldown", Canvas);
            Image darkBack = Ui<Image>("DarkBack", Canvas, false);
            // Order matters: GameManager takes indices 0..6 and BeatEmAllManager takes 7 and 8
            // below. An empty button label leaves that button hidden; the loading popup shows no
            // button at all.
            Popups = new[]
            {
                Popup("PopupWin", Canvas, darkBack, "You won!", string.Empty, "Double it", "Continue"),
                Popup("PopupLose", Canvas, darkBack, "You lost", "20", "Double it", "Continue"),
                Popup("PopupChallengeLose", Canvas, darkBack, "Challenge failed", "Wanna try again?", "Retry", "Back"),
                Popup("PopupGeneric", Canvas, darkBack, string.Empty, string.Empty, "OK", "Cancel"),
                Popup("PopupOpponentLeftTheFight", Canvas, darkBack, "Opponent left", "Your opponent left the fight", string.Empty, "OK"),
                Popup("PopupExtraPoints", Canvas, darkBack, "Extra points", string.Empty, string.Empty, "Great"),
                Popup("PopupAdLoading", Canvas, darkBack, "Loading", "Loading video...", string.Empty, string.Empty),
                Popup("PopupBeatEmAllWin", Canvas, darkBack, "Tournament won", string.Empty, string.Empty, "OK"),
                Popup("PopupBeatEmAllLose", Canvas, darkBack, "Tournament lost", "They beat you", string.Empty, "OK")
            };

            GameManager = Obj("GameManagerObj").AddComponent<GameManager>();
            GameManager.gameObject.AddComponent<AudioSource>();
            GameManager.TextPlayerName = Ui<Text>("TextPlayerName", Canvas);
            GameManager.TextOpponentName = Ui<Text>("TextOpponentName", Canvas);
            GameManager.PlayerWonIcon = Ui<Image>("PlayerWonIcon", Canvas);
            GameManager.OpponentWonIcon = Ui<Image>("OpponentWonIcon", Canvas);
            GameManager.PlayerSpawnPos = Obj("PlayerSpawnPos", null, 4, 10).transform;
            GameManager.PopupWin = Popups[0];
            GameManager.PopupLose = Popups[1];
            GameManager.PopupChallengeLose = Popups[2];
            GameManager.PopupGeneric = Popups[3];
            GameManager.PopupOpponentLeftTheFight = Popups[4];
            GameManager.PopupExtraPoints = Popups[5];
            GameManager.PopupAdLoading = Popups[6];
            GameManager.ButtonExitFight = Ui<Button>("ButtonExitFight", Canvas);
            GameManager.PressAgainToExitText = Ui<Text>("PressAgainToExitText", Canvas, false);
            GameManager.PressAgainToExitText.text = "Press again to exit";
            GameManager.DroneDestroyedEffect = effect;
            GameManager.DelayBetweenRounds = 2;
            GameManager.GetReadyTime = 2;
            GameManager.WonSounds = new[] { new AudioClip { name = "Won" } };
            GameManager.LoseSounds = new[] { new AudioClip { name = "Lost" } };
            GameManager.TutorialPrefab = Prefab("Tutorial").AddComponent<Tutorial>();
            GameManager.TutorialPrefab.gameObject.AddComponent<RectTransform>();

            PowerupManager = Obj("PowerupManagerObj").AddComponent<PowerupManager>();
            PowerupManager.InFightPowerups = InFightPowerups;
            PowerupManager.AvailableStartPowerups = StartPowerups;
            // A range of 0.4..0.7.
            PowerupManager.HealthRangeToSpawnPowerup = new RandomRangeFloat { Min = 0.4f, Max = 0.7f };
            // Powerups spawn at x 4 for the player and x 26 for the opponent, at heights 17 and 3.
            PowerupManager.PlayerPowerupTopPos = Obj("PlayerPowerupTopPos", null, 4, 17).transform;
            PowerupManager.PlayerPowerupBottomPos = Obj("PlayerPowerupBottomPos", null, 4, 3).transform;
            PowerupManager.OpponentPowerupTopPos = Obj("OpponentPowerupTopPos", null, 26, 17).transform;
            PowerupManager.OpponentPowerupBottomPos = Obj("OpponentPowerupBottomPos", null, 26, 3).transform;
            // The panel's button prefab is a StartPowerupButtonNew, the type Game.Steer searches
            // for and taps.
            PowerupManager.StartPowPanel = Ui<StartPowerupPanel>("StartPowerupPanel", Canvas);
            GameObject button = Prefab("StartPowerupButtonNew");
            button.AddComponent<Button>();
            Ui<Image>("Icon", button.transform);
            PowerupManager.StartPowPanel.ButtonPrefab = button.AddComponent<StartPowerupButtonNew>();
            // The single start-powerup button, with its own icon and child button prefab, is also
            // given to PowerupManager.
            StartPowerupButton oldButton = Ui<StartPowerupButton>("StartPowerupButton", Canvas);
            oldButton.gameObject.AddComponent<Animator>();
            oldButton.Icon = Ui<Image>("Icon", oldButton.transform, false);
            oldButton.panelChilds = Ui<Image>("PanelChilds", oldButton.transform);
            oldButton.ChildButtonPrefab = Prefab("StartPowerupChildButton").AddComponent<StartPowerupChildButton>();
            PowerupManager.StartPowButton = oldButton;

            OpponentManager = Obj("OpponentManagerObj").AddComponent<OpponentManager>();
            OpponentManager.OpponentSpawnPos = Obj("OpponentSpawnPos", null, 26, 10).transform;
            OpponentManager.OpponentColors = new[] { new Color(1, 0, 0), new Color(0, 0.6f, 1), new Color(1, 0.8f, 0) };

            BeatEmAllManager = Obj("BeatEmAllManagerObj").AddComponent<BeatEmAllManager>();
            // Three bots stand at x 26, at heights 5, 10 and 15, each with MaxHealth 50 instead of
            // the prefab's 100.
            BeatEmAllManager.Bots = new[] { 5f, 10f, 15f }.Select(y => new BeatEmAllManager.BotInfo { BotPrefab = BotPrefab, Position = new Vector2(26, y), MaxHealth = 50 }).ToArray();
            BeatEmAllManager.PopupWin = Popups[7];
            BeatEmAllManager.PopupLose = Popups[8];

            BackgroundAudioManager music = Obj("BackgroundAudioManagerObj").AddComponent<BackgroundAudioManager>();
            music.gameObject.AddComponent<AudioSource>();
            music.InFightMusic = new AudioClip { name = "FightMusic" };
            ComboManager = Obj("ComboManagerObj").AddComponent<ComboManager>();
            ComboManager.TextPlayerCombo = Ui<Text>("TextPlayerCombo", Canvas, false);
            ComboManager.TextOpponentCombo = Ui<Text>("TextOpponentCombo", Canvas, false);
            Obj("AdManagerObj").AddComponent<AdManager>();
        });
    }

    /// <summary>
    /// Places the object at the root, sets its tag and layer, and returns a collider of width by
    /// height centred there.
    /// </summary>
    private static BoxCollider2D Area(string name, string tag, int layer, float x, float y, float width, float height)
    {
        GameObject go = Obj(name, null, x, y);
        go.tag = tag;
        go.layer = layer;
        return Box(go, width, height);
    }

    private static void FightText(string name, Transform panel, string text)
    {
        Text label = Ui<Text>(name, panel, false);
        label.text = text;
        SelfDestroy hide = label.gameObject.AddComponent<SelfDestroy>();
        hide.JustInactivate = true;
        hide.Delay = 1;
    }

    /// <summary>
    /// The popup starts hidden. Both buttons are always created, so the button fields are never
    /// null, even when a label is empty.
    /// </summary>
    public static PopupMessage Popup(string name, Transform canvas, Image darkBack, string title, string message, string positive, string negative)
    {
        PopupMessage popup = Ui<PopupMessage>(name, canvas, false);
        popup.gameObject.AddComponent<AudioSource>();
        popup.DarkBackImage = darkBack;
        popup.TextTitle = Ui<Text>("TextTitle", popup.transform);
        popup.TextTitle.text = title;
        popup.TextMessage = Ui<Text>("TextMessage", popup.transform);
        popup.TextMessage.text = message;
        popup.ButtonPositive = PopupButton("ButtonPositive", popup.transform, positive);
        popup.ButtonNegative = PopupButton("ButtonNegative", popup.transform, negative);
        return popup;
    }

    private static Button PopupButton(string name, Transform popup, string label)
    {
        // The button is active only for a non-empty label; Game and ArmoryScene check activeSelf
        // before tapping it.
        Button button = Ui<Button>(name, popup, !string.IsNullOrEmpty(label));
        Ui<Text>("Text", button.transform).text = label;
        return button;
    }
}
