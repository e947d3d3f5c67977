/*
 * Drives a drone that mirrors a peer over the network. Messages from MultiplayerController set its
 * target height, fire its weapon, spawn or consume powerups and swap weapons, while Update glides
 * the rigidbody toward that height. The drone keeps its own health, shows it on a UI bar with a
 * critical-damage effect, and reports its death or a silent peer to GameManager. Nothing moves,
 * times out or takes damage until MakeReady sets canPlay; Reset clears that flag and refills
 * health. When this side is host, it periodically sends the drone's health to the peer.
 */
using UnityEngine;
using System.Linq;

public class Opponent : MonoBehaviour, IOpponent, IDrone
{
    public bool MirrorPlayer;
    private float currentHealth;
    public float MaxHealth;
    private Transform thisTransform;
    private Rigidbody2D thisRigid;
    public float VerticalForce = 6f;
    public float MoveSmoothFactor = 1f;
    public string ParticipantId;
    public Weapon InitialWeaponPrefab;
    [HideInInspector]
    public Weapon CurrentWeapon;
    public WeaponPosInfo[] WeaponPositions;
    public Shield ShieldPrefab;
    public Transform ShieldPosition;
    private UnityEngine.UI.Image imageRemainingHealth;
    private GameManager gameManager;
    private Vector2 targetPos;
    private float healthSyncInterval = .5f;
    private float timeoutForMessageReceive = 10;//seconds
    private bool canPlay;
    private bool freezed;
    private float lastHealthSyncTime;
    private float lastMessageReceiveTime;
    public AudioClip DamageSoundEffect;
    private AudioSource audioSource;
    private readonly float criticalDamageHealth = 40;

    public Transform CriticalDamageEffectPrefab;
    private Transform criticalDamageEffect;
    private Vector2 initialPosition;
    private ComboManager comboManager;
    private Animator healthBarAnimator;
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

    /// <summary>
    /// Caches the rigidbody and the health bar image, which is found by scene object name. It also
    /// records the spawn position and attaches the initial weapon, so CurrentWeapon is set before
    /// any message arrives.
    /// </summary>
    void Awake()
    {
        thisRigid = GetComponent<Rigidbody2D>();
        imageRemainingHealth = GameObject.Find("ImageOpponentHealthBar").GetComponent<UnityEngine.UI.Image>();
        thisTransform = transform;
        initialPosition = thisTransform.position;
        AddWeapon(InitialWeaponPrefab);
    }

    /// <summary>
    /// Registers this drone with MultiplayerController and subscribes to its messages. The combo
    /// manager is optional and may stay null.
    /// </summary>
    void Start()
    {
        gameManager = GameObject.Find("GameManagerObj").GetComponent<GameManager>();
        MultiplayerController.Instance.Opponent = this;
        currentHealth = MaxHealth;
        targetPos = thisTransform.position;
        MultiplayerController.Instance.OnMessageReceived += MessageReceived;
        GameObject comboManagerObj = GameObject.Find("ComboManagerObj");

        if (comboManagerObj != null)
        {
            comboManager = comboManagerObj.GetComponent<ComboManager>();
        }

        healthBarAnimator = GameObject.Find("ImageOpponentHealthBase").GetComponent<Animator>();
    }

    /// <summary>
    /// Unsubscribing stops the controller from calling into a destroyed drone.
    /// </summary>
    void OnDestroy()
    {
        MultiplayerController.Instance.OnMessageReceived -= MessageReceived;
    }

    void Update()
    {
        if (!canPlay || freezed)
        {
            return;
        }
        // This counts the time since the last message, and any message resets it. Ten quiet
        // seconds while playing report the peer as not responding and restart the count.
        lastMessageReceiveTime += Time.deltaTime;
        if (lastMessageReceiveTime >= timeoutForMessageReceive)
        {
            gameManager.MultiplayerOpponentNotResponding();
            lastMessageReceiveTime = 0;
            return;
        }
        // Lerp with factor MoveSmoothFactor * deltaTime closes that fraction of the gap each
        // frame. For example, a factor of 1 at 60 fps moves about one sixtieth of the remaining
        // distance.
        thisRigid.MovePosition(Vector2.Lerp(thisRigid.position, targetPos, MoveSmoothFactor * Time.deltaTime));
        lastHealthSyncTime += Time.deltaTime;

        if (lastHealthSyncTime >= healthSyncInterval && MultiplayerController.Instance.IsHost)
        {
            lastHealthSyncTime = 0;
            // Health is sent halved in the second byte and divided by 512 in the fourth. For
            // example, 300 health sends 150 and 0.
            MultiplayerController.Instance.SendMessage(new byte[] { (byte)MultiplayerController.Messages.HealthSync, (byte)((int)(currentHealth / 2) % 256), 0, (byte)(currentHealth / 512) }, false);
            Debug.Log("op health sync: " + (byte)currentHealth);
        }
    }

    public void MessageReceived(byte[] message)
    {
        lastMessageReceiveTime = 0;
        switch ((MultiplayerController.Messages)message[0])
        {
            case MultiplayerController.Messages.None:
                break;
            case MultiplayerController.Messages.PlayerMove:
                // The height byte is scaled onto 0..20 world units: 255 gives 20 and 128 about
                // 10.04. The drone's x position stays unchanged.
                byte yPosByte = message[1];
                float yPos = ((yPosByte * 20) / 255f);
                targetPos = new Vector2(thisRigid.position.x, yPos);
                break;
            case MultiplayerController.Messages.PlayerShot:
                CurrentWeapon.Shot(thisTransform, new Vector2(1, -1), -1, true);
                // After firing, a weapon whose ShotCount is at or below zero is replaced by the
                // initial weapon.
                if (CurrentWeapon.ShotCount <= 0)
                {
                    AddWeapon(InitialWeaponPrefab);
                }
                break;
            case MultiplayerController.Messages.InGamePowerupSpawn:
                // Byte 1 is the powerup id and byte 2 its height, which is scaled the same way as
                // in the move message.
                byte yPosInByte = message[2];
                float yPosIn = ((yPosInByte * 20) / 255f);
                SpawnPowerup(message[1], yPosIn);
                break;
            case MultiplayerController.Messages.PowerupConsume:
                gameManager.powerupManager.ConsumePowerup(message[1], this);
                break;
            case MultiplayerController.Messages.SwitchToInitialWeapon:
                AddWeapon(InitialWeaponPrefab);
                break;
            default:
                break;
        }
    }

    public void RecievedShot(Shot shot)
    {
        AddDamage(shot.Damage);
    }

    private void RefreshHealthbar(bool decreasingHealth)
    {
        // When health drops, the bar animation plays and the fill update is delayed half a second
        // through Invoke. Invoke looks the method up by name, so the string must match
        // RefreshHealthbarPos.
        if (decreasingHealth)
        {
            healthBarAnimator.enabled = true;
            healthBarAnimator.Play("HealthbarAnim");
            Invoke("RefreshHealthbarPos", .5f);
        }
        else
        {
            RefreshHealthbarPos();
        }
        // The critical effect is created only once and parented so it follows the drone. It is
        // removed as soon as health rises above the threshold.
        if (currentHealth <= criticalDamageHealth)
        {
            if (criticalDamageEffect == null)
            {
                criticalDamageEffect = Instantiate(CriticalDamageEffectPrefab, thisTransform.position, CriticalDamageEffectPrefab.transform.rotation);
                criticalDamageEffect.parent = thisTransform;
            }
        }
        else
        {
            if (criticalDamageEffect != null)
            {
                Destroy(criticalDamageEffect.gameObject);
                criticalDamageEffect = null;
            }
        }
    }

    private void RefreshHealthbarPos()
    {
        imageRemainingHealth.fillAmount = currentHealth / MaxHealth;
    }

    /// <summary>
    /// Damage is ignored until MakeReady. Health at or below zero reports the death to GameManager.
    /// </summary>
    public void AddDamage(float damage)
    {
        if (!canPlay)
        {
            return;
        }
        currentHealth -= damage;
        RefreshHealthbar(true);

        if (currentHealth <= 0)
        {
            gameManager.OpponentDead(false);
        }
    }

    private void SetMaxHealth(float newValue)
    {
        MaxHealth = newValue;
        currentHealth = MaxHealth;
    }

    public void SetPropsByArmory(byte strength)
    {
        // Maximum health is strength times the armory factor, clamped to 100..1000, so strength 0
        // still gives 100. Current health is refilled to the new maximum.
        SetMaxHealth(Mathf.Clamp(strength * DroneArmoryInfo.STRENGTHFACTOR, 100, 1000));

        Debug.Log("Op max health: " + MaxHealth);
        Debug.Log("Op cur health: " + currentHealth);
    }

    /// <summary>
    /// Leaves the drone idle until MakeReady. The non-animated refresh fills the bar at once and,
    /// when MaxHealth is above 40, removes any critical effect.
    /// </summary>
    public void Reset()
    {
        canPlay = false;
        freezed = false;
        currentHealth = MaxHealth;
        RefreshHealthbar(false);
    }

    public void MakeReady()
    {
        canPlay = true;
    }

    public void ColorThis(Color color)
    {
        // Only a child named Shell is tinted; without one, the call does nothing.
        Transform shell = transform.FindChild("Shell");
        if (shell != null)
        {
            shell.GetComponent<SpriteRenderer>().color = color;
        }
    }


    private void SpawnPowerup(byte powerupId, float yPosition)
    {
        gameManager.powerupManager.SpawnPowerupAtPos(powerupId, yPosition);
    }

    public void AddShield(float value)
    {
        // Local scale is set again after parenting, because assigning a parent keeps the world
        // scale and therefore changes localScale. The shield value is truncated to an int.
        Shield s = Instantiate(ShieldPrefab, ShieldPosition.position, Quaternion.identity);
        s.transform.localScale = ShieldPosition.localScale;
        s.transform.parent = thisTransform;
        s.ParentTransform = thisTransform;
        s.transform.localScale = ShieldPosition.localScale;
        s.ShieldValue = (int)value;
    }

    public void AddShotReflector(int maxDamage, ShotReflector shotReflectorPrefab)
    {
        // The reflector sits 0.1 units left of the shield position and follows the drone as its
        // child.
        Vector2 reflectorPos = new Vector2(ShieldPosition.position.x - .1f, ShieldPosition.position.y);
        ShotReflector s = Instantiate(shotReflectorPrefab, reflectorPos, Quaternion.identity);
        s.MaxDamageValue = maxDamage;
        s.transform.localScale = ShieldPosition.localScale;
        s.transform.parent = thisTransform;
        s.ParentTransform = thisTransform;
    }

    public void AddHealth(float value)
    {
        // Health is clamped to 0..MaxHealth; for example, 80 of 100 plus 50 gives 100.
        currentHealth = Mathf.Clamp(currentHealth + value, 0, MaxHealth);
        RefreshHealthbar(false);
    }

    /// <summary>
    /// Replaces the current weapon with a new instance placed at the WeaponPositions entry whose
    /// WeaponName matches. Such an entry must exist, or placing the weapon throws. The weapon is
    /// parented to this drone and reports destroyed shots to ShotDestroyed.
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
        CurrentWeapon.ParentDrone = this;
        CurrentWeapon.OnShotDestroyed = ShotDestroyed;
        return CurrentWeapon;

    }

    public void SwitchToMultipleShotMode(int shotCountAtOnce, int shotCountMax)
    {
        CurrentWeapon.SwitchToMultipleShotMode(shotCountAtOnce, shotCountMax);
    }

    /// <summary>
    /// Stops movement and Update for the given seconds. The rigidbody sleeps, the spawned effect
    /// destroys itself after the same delay, and UnFreeze runs by name through Invoke.
    /// </summary>
    public void ShockWaved(int howmanySeconds, Transform shockwaveEffect)
    {
        Freeze();
        var sw = Instantiate(shockwaveEffect, thisRigid.position, shockwaveEffect.rotation);
        var delayedDestroyer = sw.gameObject.AddComponent<SelfDestroy>();
        delayedDestroyer.Delay = howmanySeconds;
        Invoke("UnFreeze", howmanySeconds);
    }

    private void Freeze()
    {
        freezed = true;
        thisRigid.Sleep();
    }

    private void UnFreeze()
    {
        freezed = false;
        thisRigid.WakeUp();
    }

    public void FlipFlop(int activeTime)
    {

    }

    public Transform GetTransform
    {
        get
        {
            return thisTransform;
        }
    }

    public string OpponentName
    {
        get
        {
            return MultiplayerController.Instance.OpponentName;
        }
    }

    /// <summary>
    /// An equal value is ignored, and the bar animates only when the new value is lower.
    /// </summary>
    public void SetHealth(float value)
    {
        if (currentHealth == value)
        {
            return;
        }
        bool decreasing = currentHealth > value;
        currentHealth = value;
        RefreshHealthbar(decreasing);
    }

    /// <summary>
    /// A shot that ends with a false result resets the opponent combo count, if a combo manager
    /// exists.
    /// </summary>
    private void ShotDestroyed(bool result)
    {
        if (!result && comboManager != null)
        {
            comboManager.ResetOpponentComboCount();
        }
    }

    public void SwitchToInitialWeapon()
    {
        AddWeapon(InitialWeaponPrefab);
    }
}
