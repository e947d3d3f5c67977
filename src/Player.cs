/*
 * Runs the local player's drone: it reads axis, button and touch input, pushes a Rigidbody2D up or
 * down, fires the current weapon and tracks health with a UI fill bar and a critical-damage
 * effect. Update collects input and sets stillTouchingMoveArea, which FixedUpdate reads in the
 * physics step. Both do nothing until MakeReady sets canPlay, and they also stop during a
 * shockwave freeze. In multiplayer matches it sends shot, position, weapon-reset and (as host)
 * health messages through MultiplayerController. Powerups act on it through its public drone
 * methods, and several of those undo themselves later by calling Invoke with a method name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour, IDrone
{
    [HideInInspector]
    public float currentHealth;
    public float MaxHealth;

    /// <summary>
    /// Thrust applied each physics step. FlipFlop and DisableFlipFlop negate it, so its sign can be
    /// negative while the flip is active.
    /// </summary>
    public float VerticalForce = 6f;
    public string VerticalAxisName = "Vertical";
    public string FireButtonName = "Fire1";

    private Transform thisTransform;
    private Rigidbody2D thisRigid;

    public Weapon InitialWeaponPrefab;
    [HideInInspector]
    public Weapon CurrentWeapon;
    public WeaponPosInfo[] WeaponPositions;

    public Shield ShieldPrefab;
    public Transform ShieldPosition;

    /// <summary>
    /// Minimum seconds between position messages sent to the opponent.
    /// </summary>
    public float serverMessageInterval = 0.1f;
    private float lastPositionMessageSentTime = 0f;
    private float lastShotMessageSentTime = 0f;

    /// <summary>
    /// Minimum seconds between host health-sync messages.
    /// </summary>
    private float healthSyncInterval = 0.1f;
    private float lastHealthSyncTime = 0;

    private Image imageRemainingHealth;

    private GameManager gameManager;

    /// <summary>
    /// canPlay gates all input and damage. canShot gates only firing, so CantShoot can stop shots
    /// while movement goes on.
    /// </summary>
    private bool canPlay = false;
    private bool canShot = false;
    /// <summary>
    /// Set by Freeze and cleared by UnFreeze. While it is set, Update and FixedUpdate return at
    /// once.
    /// </summary>
    private bool freezed = false;

    private bool flipflopped;
    private Vector2 initialPosition;
    /// <summary>
    /// Fire rate taken from the armory, applied again each time the initial weapon is re-created in
    /// AddWeapon. It stays 0 until SetPropsByPlayerArmory finds an entry.
    /// </summary>
    private int initialWeaponFireRate;

    public AudioClip DamageSoundEffect;
    private AudioSource audioSource;

    private DroneNames droneName;
    public DroneNames DroneName
    {
        get
        {
            return droneName;
        }
        set
        {
            droneName = value;
        }
    }

    public ParticleSystem DamageScreenEffect;

    public Transform CriticalDamageEffectPrefab;
    private Transform criticalDamageEffect;
    /// <summary>
    /// Health at or below which the critical-damage effect is shown. Start rescales it against
    /// MaxHealth.
    /// </summary>
    private float criticalDamageHealth = 40f;
    private Animator healthBarAnimator;

    private ComboManager comboManager;

    public delegate void WeaponChangedDelegate(Weapon newWeapon);
    public WeaponChangedDelegate OnWeaponChanged;

    public ParticleSystem[] JetEngineParticles;

    void Awake()
    {
        thisRigid = GetComponent<Rigidbody2D>();
        imageRemainingHealth = GameObject.Find("ImagePlayerHealthBar").GetComponent<Image>();
        thisTransform = transform;
        initialPosition = thisTransform.position;

        // Equips the starting weapon here, so CurrentWeapon exists before any other script's Start
        // can call SetPropsByPlayerArmory on it.
        AddWeapon(InitialWeaponPrefab);
    }

    void Start()
    {
        gameManager = GameObject.Find("GameManagerObj").GetComponent<GameManager>();
        currentHealth = MaxHealth;

        // Computes (40 / MaxHealth) * 100, clamped to 40–200. MaxHealth 100 gives 40, MaxHealth 20
        // gives 200, and any MaxHealth of 100 or more gives 40.
        criticalDamageHealth = Mathf.Clamp((criticalDamageHealth / MaxHealth) * 100, 40, 200);

        audioSource = GetComponent<AudioSource>();
        comboManager = GameObject.Find("ComboManagerObj").GetComponent<ComboManager>();
        healthBarAnimator = GameObject.Find("ImagePlayerHealthBase").GetComponent<Animator>();
    }

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }
    }

    /// <summary>
    /// Finds the armory entry for this drone's name and derives health, fire rate and thrust from
    /// it. If there is no entry, the inspector values stay as they are.
    /// </summary>
    public void SetPropsByPlayerArmory()
    {
        DroneArmoryInfo info = Armory.Instance.Drones.Where(d => d.DroneName == droneName).FirstOrDefault();

        if (info == null)
        {
            return;
        }

        // For example, a Strength product of 50 is raised to 100, and 1500 is cut to 1000.
        MaxHealth = Mathf.Clamp(info.Strength * DroneArmoryInfo.STRENGTHFACTOR, 100, 1000);
        currentHealth = MaxHealth;

        initialWeaponFireRate = info.FireRate;
        CurrentWeapon.SetFireRate(info.FireRate);

        // Thrust starts at 5.4 plus the scaled Speed, kept between 3 and 20.
        VerticalForce = Mathf.Clamp(5.4f + (info.Speed * DroneArmoryInfo.SPEEDFACTOR), 3f, 20f);
    }
    /// <summary>
    /// Written by Update from touch raycasts and read in the next FixedUpdate.
    /// </summary>
    bool stillTouchingMoveArea;
    void FixedUpdate()
    {
        if (!canPlay || freezed)
        {
            return;
        }

        float moveVertical = Input.GetAxis(VerticalAxisName);
        bool isAbleToPlay = false;

        // A touch on the move area gives full thrust, as if the axis were fully pressed. Otherwise
        // the axis value in -1..1 scales the force.
        if (stillTouchingMoveArea)
        {
            thisRigid.AddForce(new Vector2(0, VerticalForce));
            isAbleToPlay = true;
        }
        else
        {
            isAbleToPlay = moveVertical != 0;

            thisRigid.AddForce(new Vector2(0, moveVertical * VerticalForce));
        }

        //Jets effect
        foreach (ParticleSystem jetEngine in JetEngineParticles)
        {
            // The jets run only while there is thrust input this step.
            if (isAbleToPlay)
            {
                jetEngine.Play();
            }
            else
            {
                jetEngine.Stop();
            }
        }
    }

    void Update()
    {
        if (!canPlay || freezed)
        {
            return;
        }
        // Both timers grow each frame and are cleared when a message is sent.
        // lastShotMessageSentTime is never read here.
        lastPositionMessageSentTime += Time.deltaTime;
        lastShotMessageSentTime += Time.deltaTime;

        //Shot
        if (Input.GetButtonDown(FireButtonName) && canShot)
        {
            // Shot returns null when no shot was fired, for example during the weapon's cooldown,
            // so only real shots are sent to the opponent.
            bool isShotSuccess = CurrentWeapon.Shot(thisTransform, Vector2.one, 1, false) != null;

            if (isShotSuccess && MatchInfo.CurrentMatch.IsMultiplayerMatch)
            {
                MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.PlayerShot, (byte)CurrentWeapon.WeaponShot.ShotType }, false);
            }

            // When a limited weapon has run out, the drone falls back to a new copy of the initial
            // weapon.
            if (CurrentWeapon.ShotCount <= 0)
            {
                AddWeapon(InitialWeaponPrefab);
            }
        }

        //Shot for mobile
        stillTouchingMoveArea = false;

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                // Only fingers that are still down count. Ended or canceled touches are skipped.
                if (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Stationary && touch.phase != TouchPhase.Moved)
                {
                    continue;
                }

                // A zero-length ray at the touch's world point finds colliders under the finger,
                // and only on layer 8 (mask 1 << 8 = 256).
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector2.zero, 10, 1 << 8);

                if (hit.collider != null)
                {
                    // Touches over UI elements are ignored, so tapping a button does not also
                    // fire.
                    if (hit.collider.gameObject.tag == "ShotArea" && !EventSystem.current.IsPointerOverGameObject(touch.fingerId) && canShot)
                    {
                        bool isShotSuccess = CurrentWeapon.Shot(thisTransform, Vector2.one, 1, false) != null;

                        if (isShotSuccess && !MatchInfo.CurrentMatch.IsOpponentABot)
                        {
                            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.PlayerShot, (byte)CurrentWeapon.WeaponShot.ShotType }, false);
                        }

                        if (CurrentWeapon.ShotCount <= 0)
                        {
                            AddWeapon(InitialWeaponPrefab);
                        }
                    }
                    else if (hit.collider.gameObject.tag == "MoveArea")
                    {
                        stillTouchingMoveArea = true;
                    }
                }
            }
        }

        if (MatchInfo.CurrentMatch.IsMultiplayerMatch && lastPositionMessageSentTime >= serverMessageInterval)
        {
            // Maps height onto one byte as y / 20 * 255, for example y = 10 gives 127. The
            // encoding only makes sense for y between 0 and 20.
            byte position = (byte)((thisTransform.position.y / 20) * 255);

            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.PlayerMove, position }, false);

            lastPositionMessageSentTime = 0;
        }

        lastHealthSyncTime += Time.deltaTime;

        if (MatchInfo.CurrentMatch.IsMultiplayerMatch && lastHealthSyncTime >= healthSyncInterval && MultiplayerController.Instance.IsHost)
        {
            lastHealthSyncTime = 0;
            // Packs health into bytes: half the health modulo 256, a constant 1, then health
            // divided by 512. For example, 700 health gives 94, 1, 1.
            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.HealthSync, (byte)((int)(currentHealth / 2) % 256), 1, (byte)(currentHealth / 512) }, false);
        }
    }

    /// <summary>
    /// Entry point for hits. Damage is applied first, then the combo manager is told about the hit.
    /// </summary>
    public void RecievedShot(Shot shot)
    {
        AddDamage(shot.Damage);

        if (comboManager != null)
        {
            comboManager.GotShot(shot);
        }
    }

    /// <summary>
    /// When health drops, the bar animation plays and the fill change is delayed by 0.5 s through
    /// Invoke. Increases update at once. After that it adds or removes the single critical-damage
    /// effect depending on criticalDamageHealth.
    /// </summary>
    private void RefreshHealthbar(bool decreasingHealth)
    {
        if (decreasingHealth)
        {
            healthBarAnimator.enabled = true;
            healthBarAnimator.Play("HealthbarAnim");
            Invoke("RefreshHealthbarPos", 0.5f);
        }
        else
        {
            RefreshHealthbarPos();
        }

        if (currentHealth <= criticalDamageHealth)
        {
            // Only one effect is kept, parented to the drone so it follows movement.
            if (criticalDamageEffect == null)
            {
                criticalDamageEffect = Instantiate(CriticalDamageEffectPrefab, thisTransform.position, CriticalDamageEffectPrefab.transform.rotation);
                criticalDamageEffect.GetComponent<AudioSource>().Play();
                criticalDamageEffect.parent = thisTransform;
            }
        }
        else if (criticalDamageEffect != null)
        {
            Destroy(criticalDamageEffect.gameObject);
            criticalDamageEffect = null;
        }
    }

    private void RefreshHealthbarPos()
    {
        // Fill is the fraction of health left, for example 30 of 120 gives 0.25.
        imageRemainingHealth.fillAmount = currentHealth / MaxHealth;
    }

    public void AddDamage(float damage)
    {
        // Damage before MakeReady or after Reset has no effect.
        if (!canPlay)
        {
            return;
        }

        currentHealth -= damage;

        // The bar is redrawn here only in single-player or on the host. Other clients change it
        // only through SetHealth.
        if (!MatchInfo.CurrentMatch.IsMultiplayerMatch)
        {
            RefreshHealthbar(true);
        }
        else if (MultiplayerController.Instance.IsHost)
        {
            RefreshHealthbar(true);
        }

        if (currentHealth <= 0)
        {
            // Health at or below zero ends the round through GameManager. No damage effect or
            // powerup spawn follows.
            gameManager.PlayerDead(reallyDead: false);
        }
        else
        {
            ShowDamageScreenEffect(damage);

            // Passes the remaining health fraction so the powerup manager can compare it against
            // its spawn threshold.
            gameManager.powerupManager.SpawnInFightPowerupIfOK(true, currentHealth / MaxHealth);
        }
    }

    /// <summary>
    /// Hits of 5 or less show nothing. Bigger hits spawn a particle copy whose start size shrinks
    /// as damage grows: 10 gives 4.1, 20 gives 3.7, 30 gives 3.
    /// </summary>
    private void ShowDamageScreenEffect(float damage)
    {
        if (damage <= 5)
        {
            return;
        }

        ParticleSystem currentEffect = Instantiate(DamageScreenEffect, DamageScreenEffect.transform.position, DamageScreenEffect.transform.rotation);

        ParticleSystem.MainModule mainModule = currentEffect.main;

        if (damage <= 5)
        {
            mainModule.startSize = 5f;
        }
        else if (damage <= 15)
        {
            mainModule.startSize = 4.1f;
        }
        else if (damage <= 25)
        {
            mainModule.startSize = 3.7f;
        }
        else
        {
            mainModule.startSize = 3f;
        }
    }

    public void MakeReady()
    {
        canPlay = true;
        canShot = true;

        // Turns physics on so forces and gravity move the drone. Reset turns it off again.
        thisRigid.isKinematic = false;

        if (comboManager != null)
        {
            comboManager.UnSuccessfulShot();
            comboManager.ResetOpponentComboCount();
        }
    }

    /// <summary>
    /// Returns the drone to its start state for a new round: input off, flip undone, start
    /// position, full health, initial weapon and kinematic body.
    /// </summary>
    public void Reset()
    {
        canPlay = false;
        freezed = false;

        // The flip must be undone before anything else, otherwise gravity, thrust and scale would
        // stay inverted into the next round.
        if (flipflopped)
        {
            DisableFlipFlop();
        }

        thisRigid.position = initialPosition;
        currentHealth = MaxHealth;
        RefreshHealthbar(false);

        AddWeapon(InitialWeaponPrefab);

        // Sleeping clears motion, and the kinematic body type stops gravity until MakeReady.
        thisRigid.Sleep();
        thisRigid.bodyType = RigidbodyType2D.Kinematic;

        if (comboManager != null)
        {
            comboManager.UnSuccessfulShot();
            comboManager.ResetOpponentComboCount();
        }
    }

    public void CantShoot()
    {
        canShot = false;
    }

    public void AddShield(float value)
    {
        Shield currentShield = Instantiate(ShieldPrefab, ShieldPosition.position, Quaternion.identity);
        currentShield.transform.parent = thisTransform;
        currentShield.ParentTransform = thisTransform;
        // The value is cut to an integer, for example 12.7 gives 12.
        currentShield.ShieldValue = (int)value;
        // The shield goes on the layer the opponent's shots are expected to hit.
        currentShield.gameObject.layer = LayerMask.NameToLayer("HittableLeft");
    }

    public void AddHealth(float value)
    {
        // Kept within 0..MaxHealth. For example, 90 + 25 with a MaxHealth of 100 gives 100.
        currentHealth = Mathf.Clamp(currentHealth + value, 0, MaxHealth);
        RefreshHealthbar(false);
    }

    /// <summary>
    /// Replaces the current weapon with a new instance placed and scaled at the slot whose
    /// WeaponName matches. WeaponPositions must contain a matching entry. The return value is the
    /// new instance.
    /// </summary>
    public Weapon AddWeapon(Weapon weapon)
    {
        if (CurrentWeapon != null)
        {
            Destroy(CurrentWeapon.gameObject);
        }

        Transform weaponPos = WeaponPositions.Where(w => w.WeaponName == weapon.WeaponName).FirstOrDefault().WeaponPos;

        CurrentWeapon = Instantiate(weapon, weaponPos.position, weapon.transform.rotation);
        CurrentWeapon.transform.localScale = weaponPos.localScale;

        CurrentWeapon.transform.parent = thisTransform;
        CurrentWeapon.transform.localScale = weaponPos.localScale;

        CurrentWeapon.IsAPlayerWeapon = true;
        CurrentWeapon.ParentDrone = this;

        // The weapon reports each shot's result to ShotDestroyed, which feeds the combo manager.
        CurrentWeapon.OnShotDestroyed = ShotDestroyed;

        // The comparison is against the prefab argument. Re-equipping the initial weapon restores
        // the armory fire rate and tells the opponent about the switch.
        if (weapon == InitialWeaponPrefab)
        {
            CurrentWeapon.SetFireRate(initialWeaponFireRate);

            if (MatchInfo.CurrentMatch.IsMultiplayerMatch)
            {
                MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.SwitchToInitialWeapon }, false);
            }
        }

        if (OnWeaponChanged != null)
        {
            // Listeners receive the prefab, not the new instance.
            OnWeaponChanged(weapon);
        }

        return CurrentWeapon;
    }

    public void SwitchToMultipleShotMode(int shotCountAtOnce, int shotCountMax)
    {
        CurrentWeapon.SwitchToMultipleShotMode(shotCountAtOnce, shotCountMax);
    }

    public void SwitchToInitialWeapon()
    {
        AddWeapon(InitialWeaponPrefab);
    }

    public void ConsumeStartPowerup(Powerup powerup)
    {
        if (powerup != null)
        {
            powerup.DroneGotThisPowerup(this);
        }
    }

    /// <summary>
    /// Freezes the drone and spawns an effect that removes itself after the same number of seconds
    /// that the freeze lasts.
    /// </summary>
    public void ShockWaved(int howmanySeconds, Transform shockwaveEffect)
    {
        Freeze();

        Transform currentShockWave = Instantiate(shockwaveEffect, thisRigid.position, shockwaveEffect.rotation);

        var selfDestroy = currentShockWave.gameObject.AddComponent<SelfDestroy>();
        selfDestroy.Delay = howmanySeconds;

        Invoke("UnFreeze", howmanySeconds);
    }

    private void Freeze()
    {
        freezed = true;
        // Sleeping drops the body's current motion, and the freezed flag keeps input from adding
        // new force.
        thisRigid.Sleep();
    }

    private void UnFreeze()
    {
        freezed = false;
        thisRigid.WakeUp();
    }

    /// <summary>
    /// Inverts gravity, thrust and vertical scale for activeTime seconds. A second call while
    /// active is ignored, so the timer is not extended.
    /// </summary>
    public void FlipFlop(int activeTime)
    {
        if (flipflopped)
        {
            return;
        }

        flipflopped = true;

        thisRigid.gravityScale *= -1;
        VerticalForce *= -1;
        thisTransform.localScale = new Vector2(thisTransform.localScale.x, thisTransform.localScale.y * -1);

        Invoke("DisableFlipFlop", activeTime);
    }

    private void DisableFlipFlop()
    {
        // Guards against a second reversal when Reset has already undone the flip before the
        // Invoke fires.
        if (!flipflopped)
        {
            return;
        }

        flipflopped = false;
        thisRigid.gravityScale *= -1;
        VerticalForce *= -1;
        thisTransform.localScale = new Vector2(thisTransform.localScale.x, thisTransform.localScale.y * -1);
    }

    public void AddShotReflector(int maxDamage, ShotReflector shotReflectorPrefab)
    {
        // Places the reflector 0.1 units left of the shield position.
        Vector2 shotReflectorPos = new Vector2(ShieldPosition.position.x - 0.1f, ShieldPosition.position.y);

        ShotReflector currentReflector = Instantiate(shotReflectorPrefab, shotReflectorPos, Quaternion.identity);
        currentReflector.MaxDamageValue = maxDamage;
        currentReflector.transform.parent = thisTransform;
        currentReflector.ParentTransform = thisTransform;
        currentReflector.gameObject.layer = LayerMask.NameToLayer("HittableLeft");
    }

    public Transform ThisTransform
    {
        get
        {
            return thisTransform;
        }
    }

    public string PlayerName
    {
        get
        {
            // Against a bot the local player is shown as "You". Otherwise the name comes from the
            // multiplayer session.
            if (MatchInfo.CurrentMatch.IsOpponentABot)
            {
                return "You";
            }

            return MultiplayerController.Instance.ParticipantName;
        }
    }

    public Transform GetTransform
    {
        get
        {
            return thisTransform;
        }
    }

    /// <summary>
    /// Sets health from outside, for example from a sync message, and animates the bar only when
    /// the new value is lower.
    /// </summary>
    public void SetHealth(float value)
    {
        bool decreasing = currentHealth > value;

        currentHealth = value;
        RefreshHealthbar(decreasing);
    }

    /// <summary>
    /// Callback set on each weapon. It is true when a shot counted as successful.
    /// </summary>
    private void ShotDestroyed(bool result)
    {
        if (result)
        {
            comboManager.SuccessfulShot(CurrentWeapon);
        }
        else
        {
            comboManager.UnSuccessfulShot();
        }
    }
}
