/*
 * Drives an AI opponent drone that moves between random points in hide and shot areas and fires on
 * a timer. Awake and Start resolve the health bar, the scene target markers, the managers and the
 * initial weapon. Update moves the bot toward the current target and picks a new one on arrival;
 * PlayerAreaChanged can also replace it early. Damage runs through AddDamage into health, the bar
 * refresh and the critical-damage effect, and is reported to the game manager at zero. canPlay
 * gates movement and damage: Reset clears it, MakeReady sets it, and demo bots set it in Start.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Bot behaviors script
/// </summary>
public class BotOpponent : MonoBehaviour, IOpponent, IDrone
{
    /// <summary>
    /// A fresh random delay is drawn from this range after every shot.
    /// </summary>
    public RandomRangeFloat ShotInterval;
    private float currentHealth;
    public float MaxHealth;
    private Transform thisTransform;
    private Rigidbody2D thisRigid;

    // Weapon part
    public Weapon InitialWeapon;
    Weapon CurrentWeapon;

    public WeaponPosInfo[] WeaponPositions;

    // Exstra powers
    public Shield ShieldPrefab;
    public Transform ShieldPosition;

    // Health Bar
    Image imageRemainingHealth;
    // Alternate health bar
    Transform spriteRemainingHealth;

    // Move and shot part
    public RandomRangeFloat MoveSpeed;
    /// <summary>
    /// World point the bot moves toward; it is replaced once the bot comes within one unit of it.
    /// </summary>
    Vector3 target;

    public bool FindBotTargetsFromScene;
    public Transform TopHideAreaTop;
    public Transform TopHideAreaBottom;
    public Transform ShotAreaTop;
    public Transform ShotAreaBottom;
    public Transform BottomHideTop;
    public Transform BottomHideBottom;

    /// <summary>
    /// Set by the trigger callbacks; the shot timer only runs while this is true.
    /// </summary>
    bool canShoot;
    float shotRemTime;

    public float ShotVelocityFactor = -1;
    public Vector2 ShotScaleFactor = Vector2.one;

    /// <summary>
    /// Chance that SelectTarget picks a hide point, split evenly between top and bottom; 0.3 gives
    /// about 15% each and 70% shot area.
    /// </summary>
    public float HidePercentage = 0.3f;
    /// <summary>
    /// Chance that PlayerAreaChanged sends the bot into the shot area; otherwise it goes to the top
    /// or bottom hide area with equal odds.
    /// </summary>
    public float AttackPercentage = 0.3f;
    GameManager gameManager;
	bool canPlay;
    bool freezed;

    /// <summary>
    /// Use for demo playing
    /// </summary>
    public bool PlayDemo;

    public delegate void ReceivedDamageDelegate();
    public ReceivedDamageDelegate OnReceivedDamage;

    public Transform CriticalDamageEffectPrefab;

    /// <summary>
    /// Absolute health value, not a fraction: with MaxHealth 100 the effect appears at 40%, with
    /// MaxHealth 200 at 20%.
    /// </summary>
    readonly float criticalDamageHealth = 40;
    Transform criticalDamageEffect;

    ComboManager comboManager;

    Animator healthBarAnimator;

    float curSpeed;
    /// <summary>
    /// speedStep grows by curSpeed * deltaTime / 11.8 each frame and, through SmoothStep, is the
    /// lerp factor; SelectTarget resets both values.
    /// </summary>
    float speedStep;

    public DroneNames droneName;
    public DroneNames DroneName { get { return droneName; } set { droneName = value; } }

	void  Awake ()
    {
        thisTransform = transform;
        // Sets health bar
        if(!PlayDemo)
        {
            GameObject BotHealthBarObj = GameObject.Find("ImageOpponentHealthBar");
            if (BotHealthBarObj != null)
            {
                imageRemainingHealth = BotHealthBarObj.GetComponent<Image>();
            }
        }

        // Set beat em all tournament health bar
        if (MatchInfo.CurrentMatch.IsBeatEmAllTournament && !PlayDemo)
        {
            // In beat-em-all tournaments the shared screen bar is hidden and each bot shows its
            // own child sprite bar, whose x scale tracks health.
            GameObject HealthBarBaseObj = GameObject.Find("ImageOpponentHealthBase");
            if (HealthBarBaseObj != null)
                HealthBarBaseObj.SetActive(false);

            Transform spriteRemainingHealthBase = thisTransform.FindChild("HealthBarBase");
            spriteRemainingHealthBase.gameObject.SetActive(true);

            spriteRemainingHealth = spriteRemainingHealthBase.FindChild("HealthBar");
        }

        // Used by Freeze, UnFreeze and ShockWaved to place the effect.
        thisRigid = GetComponentInChildren<Rigidbody2D>();

        // Bot targets part
        if (FindBotTargetsFromScene)
        {
            // Replaces the six inspector-assigned markers with named children of the scene's
            // "BotTargets" object.
            Transform botTargets = GameObject.Find("BotTargets").transform;

            TopHideAreaTop = botTargets.FindChild("TopTop");
            TopHideAreaBottom = botTargets.FindChild("TopBottom");

            ShotAreaTop = botTargets.FindChild("ShotTop");
            ShotAreaBottom = botTargets.FindChild("ShotBottom");

            BottomHideTop = botTargets.FindChild("BottomTop");
            BottomHideBottom = botTargets.FindChild("BottomBottom");
        }
	}
    void  Start ()
    {
        if(!PlayDemo)
        gameManager = GameObject.Find("GameManagerObj").GetComponent<GameManager>();

        currentHealth = MaxHealth;
        // SelectTarget also draws curSpeed and resets speedStep, so movement is set up before the
        // first Update.
        target = SelectTarget();

        AddWeapon(InitialWeapon);

        // Demo bots start at once; other bots wait for MakeReady.
        if (PlayDemo)
            canPlay = true;

        var comboObj = GameObject.Find("ComboManagerObj");
        if (comboObj != null)
            comboManager = comboObj.GetComponent<ComboManager>();

        if(!PlayDemo)
        {
            var healthBarObj = GameObject.Find("ImageOpponentHealthBase");
            if (healthBarObj != null)
                healthBarAnimator = healthBarObj.GetComponent<Animator>();
        }
    }
	void  Update ()
	{
        if (!canPlay) return;

        if (freezed) return;

        if (Time.timeScale == 0) return;

        // Example: curSpeed 5.9 adds 0.5 per second, so the factor reaches 1 after about 2 seconds
        // (11.8 / 5.9).
        speedStep += (curSpeed * Time.deltaTime) / 11.8f;

        // Lerps from the current position, not from a fixed start, so the step compounds each
        // frame; once speedStep reaches 1 the bot lands exactly on the target.
        thisTransform.position = Vector2.Lerp(thisTransform.position, target, Mathf.SmoothStep(0, 1, speedStep));

        if (canShoot)
        {
            if (shotRemTime <= 0)
            {
                Shot();
                shotRemTime = ShotInterval.GetValue;

                // When the current weapon reports no shots left, it is replaced by a new instance
                // of InitialWeapon.
                if(CurrentWeapon.ShotCount <= 0)
                {
                    AddWeapon(InitialWeapon);
                }
            }
            else
            {
                // Counts down only while canShoot, so time spent outside the shot area does not
                // shorten the next wait.
                shotRemTime -= Time.deltaTime;
            }
        }

        if ((thisTransform.position - target).sqrMagnitude < 1)
        {
            target = SelectTarget();
        }
	}

    public void RecievedShot(Shot shot)
    {
        AddDamage(shot.Damage);
    }

    /// <summary>
    /// Refreshes health bar
    /// </summary>
    void RefreshHealthbar(bool decreasingHealth)
    {
        // A sprite bar updates at once. The image bar plays its animation on a decrease and
        // updates its fill 0.5 seconds later through Invoke.
        if (spriteRemainingHealth != null)
            RefreshHealthbarPos();
        else if(decreasingHealth)
        {
            healthBarAnimator.enabled = true;
            healthBarAnimator.Play("HealthbarAnim");

            Invoke("RefreshHealthbarPos", 0.5f);
        }
        else
            RefreshHealthbarPos();

        // The effect is spawned only once and parented to the bot; it is destroyed again when
        // healing or Reset lifts health above the threshold.
        if(currentHealth <= criticalDamageHealth)
        {
            if(criticalDamageEffect == null)
            {
                criticalDamageEffect = Instantiate(CriticalDamageEffectPrefab, thisTransform.position, CriticalDamageEffectPrefab.transform.rotation);
                criticalDamageEffect.parent = thisTransform;
            }    
        }
        else if(criticalDamageEffect != null)
        {
            Destroy(criticalDamageEffect.gameObject);
            criticalDamageEffect = null;
        }
    }

    void RefreshHealthbarPos()
    {
        // Both bars show the fraction currentHealth / MaxHealth; for example, 30 / 120 gives 0.25.
        if (spriteRemainingHealth != null)
            spriteRemainingHealth.localScale = new Vector3(currentHealth / MaxHealth, 1, 1);
        else
            imageRemainingHealth.fillAmount = currentHealth / MaxHealth;
    }

    /// <summary>
    /// Adds damage to bot
    /// </summary>
    /// <param name="damage">Damage to add</param>
    public void AddDamage(float damage)
    {
        // Fires before the demo and canPlay checks, so listeners are told of every hit, including
        // hits on demo bots and dead bots.
        if (OnReceivedDamage != null)
            OnReceivedDamage();

        if (PlayDemo) return;

		// canPlay is cleared on death, so later hits are ignored and the death is reported only
		// once.
		if (!canPlay) return;

        currentHealth -= damage;
        RefreshHealthbar(true);

        if (currentHealth <= 0)
        {
            // if bot is dead
			canPlay = false;

            if (MatchInfo.CurrentMatch.IsBeatEmAllTournament)
            {
                // in beat em all tournament mode
                gameManager.BeatEmAllManagerObj.BotDestroyed(this);
            }
            else
            {
                // if not beat em all tournament mode
                gameManager.OpponentDead(false);
            }
        }
        else
        {
            // Surviving hits pass the remaining health fraction to the powerup manager.
            gameManager.powerupManager.SpawnInFightPowerupIfOK(false, currentHealth / MaxHealth);
        }
    }

    /// <summary>
    /// Entering a BotTrigger area enables shooting only if it is a shot area; entering a hide area
    /// disables it.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "BotTrigger")
        {
            if (other.GetComponent<BotTriggerArea>().AreaType == BotTriggerArea.AreaTypes.ShotArea)
            {
                canShoot = true;
            }
            else
            {
                canShoot = false;
            }
        }
    }
    /// <summary>
    /// Leaving any BotTrigger area disables shooting, whatever its type.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "BotTrigger")
        {
            canShoot = false;
        }
    }

    /// <summary>
    /// Selects bot's target area to move
    /// </summary>
    /// <returns>Target position</returns>
    Vector2 SelectTarget()
    {
        // Each new target draws a new speed and restarts the interpolation from zero.
        curSpeed = MoveSpeed.GetValue;
        speedStep = 0;

        // The x coordinate comes from the area's bottom marker, and y is uniform between its
        // bottom and top markers.
        if (UnityEngine.Random.value <= HidePercentage) //hiding
        {
            if (UnityEngine.Random.value < 0.5)
            {
                return new Vector2(TopHideAreaBottom.position.x, UnityEngine.Random.Range(TopHideAreaBottom.position.y, TopHideAreaTop.position.y));
            }
            else
            {
                return new Vector2(BottomHideBottom.position.x, UnityEngine.Random.Range(BottomHideBottom.position.y, BottomHideTop.position.y));
            }
        }
        else
        {
            return new Vector2(ShotAreaBottom.position.x, UnityEngine.Random.Range(ShotAreaBottom.position.y, ShotAreaTop.position.y));
        }
    }

    /// <summary>
    /// Shots
    /// </summary>
    void  Shot ()
	{
        CurrentWeapon.Shot(thisTransform, ShotScaleFactor, ShotVelocityFactor, true);
	}

    /// <summary>
    /// Played from BotTriggerArea script when the player area changes
    /// </summary>
    /// <param name="newArea">New player area</param>
    public void PlayerAreaChanged(BotTriggerArea.AreaTypes newArea)
    {
        // Only the player entering the shot area matters. speedStep restarts, but curSpeed keeps
        // its last value.
        if (newArea == BotTriggerArea.AreaTypes.ShotArea)
        {
            speedStep = 0;
            if (UnityEngine.Random.value <= AttackPercentage) //selects target point according to probability
            {
                target = new Vector2(ShotAreaBottom.position.x, UnityEngine.Random.Range(ShotAreaBottom.position.y, ShotAreaTop.position.y));
            }
            else if (UnityEngine.Random.value < 0.5)
            {
                target = new Vector2(TopHideAreaBottom.position.x, UnityEngine.Random.Range(TopHideAreaBottom.position.y, TopHideAreaTop.position.y));

            }
            else
            {
                target = new Vector2(BottomHideBottom.position.x, UnityEngine.Random.Range(BottomHideBottom.position.y, BottomHideTop.position.y));
            }
        }
    }
    /// <summary>
    /// Reset this bot
    /// </summary>
	public void Reset()
	{
        // Leaves the bot stopped; MakeReady must be called before it moves or takes damage again.
        canPlay = false;
        freezed = false;

		currentHealth = MaxHealth;

		// false skips the animation, so the bar updates at once and any critical effect is
		// removed.
		RefreshHealthbar(false);

        AddWeapon(InitialWeapon);
	}
    /// <summary>
    /// Makes this bot ready to play
    /// </summary>
	public void MakeReady()
	{
		canPlay = true;
	}
    /// <summary>
    /// Colors bots shell color
    /// </summary>
    /// <param name="color">Color to paint</param>
    public void ColorThis(Color color)
    {
        // Looks up the child named "Shell" and does nothing if it is absent.
        Transform shell = transform.FindChild("Shell");

        if(shell != null)
        {
            shell.GetComponent<SpriteRenderer>().color = color;
        }
    }

    /// <summary>
    /// Adds shield to bot drone
    /// </summary>
    /// <param name="value">Stopper damage value</param>
    public void AddShield(float value)
    {
        // The shield is parented to the bot, placed on the HittableRight layer, and its value is
        // truncated to an int (12.7 becomes 12).
        Shield shield = Instantiate(ShieldPrefab, ShieldPosition.position, Quaternion.identity);
        shield.transform.localScale = ShieldPosition.localScale;
        shield.transform.parent = thisTransform;
        shield.ParentTransform = thisTransform;
        shield.transform.localScale = ShieldPosition.localScale;

        shield.ShieldValue = (int)value;

        shield.gameObject.layer = LayerMask.NameToLayer("HittableRight");
    }

    /// <summary>
    /// Add shot reflector
    /// </summary>
    /// <param name="maxDamage">Maximum damage</param>
    public void AddShotReflector(int maxDamage, ShotReflector shotReflectorPrefab)
    {
        // Placed 0.1 units left of ShieldPosition; otherwise set up like the shield.
        var shotReflectorPos = new Vector2(ShieldPosition.position.x - 0.1f, ShieldPosition.position.y);

        ShotReflector reflector = Instantiate(shotReflectorPrefab, shotReflectorPos, Quaternion.identity);
        reflector.MaxDamageValue = maxDamage;
        reflector.transform.localScale = ShieldPosition.localScale;
        reflector.transform.parent = thisTransform;
        reflector.ParentTransform = thisTransform;

        reflector.gameObject.layer = LayerMask.NameToLayer("HittableRight");
    }

    /// <summary>
    /// Adds health to bot drone
    /// </summary>
    /// <param name="value">Value to add</param>
    public void AddHealth(float value)
    {
        // increases health fill amount
        currentHealth = Mathf.Clamp(currentHealth + value, 0, MaxHealth);
        // Health is clamped to [0, MaxHealth]; for example, 90 + 25 with MaxHealth 100 gives 100.
        RefreshHealthbar(false);
    }
    /// <summary>
    /// Sets the Max health of this drone
    /// </summary>
    /// <param name="newValue">New MAx health value</param>
    public void SetMaxHealth(float newValue)
    {
        // Refills health to the new maximum without refreshing the bar.
        MaxHealth = newValue;
        currentHealth = MaxHealth;
    }
    
    /// <summary>
    /// Adds weapon to drone
    /// </summary>
    /// <param name="weapon">Weapon type</param>
    /// <returns>Created weapon</returns>
    public Weapon AddWeapon(Weapon weapon)
    {
        // The bot holds one weapon at a time; the previous weapon is destroyed first.
        if(CurrentWeapon != null)
        {
            Destroy(CurrentWeapon.gameObject);
        }

        // WeaponPositions must contain an entry whose WeaponName matches the weapon's; its
        // transform gives the spawn point and scale.
        Transform weaponPosition = WeaponPositions.Where(w => w.WeaponName == weapon.WeaponName).FirstOrDefault().WeaponPos;

        CurrentWeapon = Instantiate(weapon, weaponPosition.position, weapon.transform.rotation);
        CurrentWeapon.transform.localScale = weaponPosition.localScale;
        CurrentWeapon.ParentDrone = this;
        CurrentWeapon.transform.parent = thisTransform;
        CurrentWeapon.transform.localScale = weaponPosition.localScale;
        // Shot results come back through ShotDestroyed to update the combo count.
        CurrentWeapon.OnShotDestroyed = ShotDestroyed;

        return CurrentWeapon;
    }

    /// <summary>
    /// Selects the area settings depending on player drone
    /// </summary>
    /// <param name="playerDrone">Player drone</param>
    public void SetPowersByPlayerDrone(DroneNames playerDrone)
    {
    }

    /// <summary>
    /// Switches to multy shot mode for some interval
    /// </summary>
    /// <param name="shotCountAtOnce">How many shots will shot at once</param>
    /// <param name="shotCountMax">How many times shots will shot</param>
    public void SwitchToMultipleShotMode(int shotCountAtOnce, int shotCountMax)
    {
        CurrentWeapon.SwitchToMultipleShotMode(shotCountAtOnce, shotCountMax);
    }

    /// <summary>
    /// Freezes the bot, spawns the effect that destroys itself after the same number of seconds,
    /// and schedules UnFreeze.
    /// </summary>
    public void ShockWaved(int howmanySeconds, Transform shockwaveEffect)
    {
        Freeze();

        var effect = Instantiate(shockwaveEffect, thisRigid.position, shockwaveEffect.rotation);
        var selfDestroy = effect.gameObject.AddComponent<SelfDestroy>();
        selfDestroy.Delay = howmanySeconds;

        Invoke("UnFreeze", howmanySeconds);
    }
    /// <summary>
    /// While freezed is set, Update returns early, and the rigidbody is put to sleep.
    /// </summary>
    void Freeze()
    {
        freezed = true;
        thisRigid.Sleep();
    }
    void UnFreeze()
    {
        freezed = false;
        thisRigid.WakeUp();
    }

    public void FlipFlop(int activeTime)
    {
        
    }

	#region BotFollower
	public Transform GetTransform  
	{
		get{ return thisTransform; }
	}
	#endregion

    /// <summary>
    /// A false result resets the opponent combo count, when a ComboManager was found in Start.
    /// </summary>
    void ShotDestroyed(bool result)
    {
        if (result == false && comboManager != null)
        {
            comboManager.ResetOpponentComboCount();
        }
    }

    public void SwitchToInitialWeapon()
    {
        AddWeapon(InitialWeapon);
    }
}
