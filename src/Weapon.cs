/*
 * The base weapon. It counts the time since the last shot and fires a single shot or a vertical
 * spread through Shot. It counts ammo in ShotCount and can use a multiple-shot mode limited by
 * multipleShotMaxCount. For player weapons, a cooldown meter drawn on the "ImageShotCooldown"
 * image can block firing. Each shot reports its result back, and a hit shortens ShotDelay while a
 * miss restores the starting delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Weapon : MonoBehaviour
{
    public string WeaponName;
    public Shot WeaponShot;
    public float ShotDelay;
    private float originalShotDelay;
    /// <summary>
    /// int.MaxValue leaves ammo practically unlimited.
    /// </summary>
    public int ShotCount = int.MaxValue;
    public Transform ShotPosition;
    public CustomEvents.ShotResultDelegate OnShotDestroyed;

    public bool multipleShotModeActive;
    /// <summary>
    /// Counts volleys in multiple-shot mode, not single shots.
    /// </summary>
    public int multipleShotMaxCount = int.MaxValue;
    public int multipleShotCountAtOnce;
    public Vector2 DistanceBetweenShots;

    protected float timeElapsedSinceLastShot;
    /// <summary>
    /// The cooldown meter and its UI work only when this is above zero (see Start).
    /// </summary>
    private readonly float cooldownTotalValue;
    /// <summary>
    /// Taken off the meter for each volley fired.
    /// </summary>
    private readonly float cooldownByShot = 5f;
    /// <summary>
    /// Taken off the meter on every Shot call, including rejected ones.
    /// </summary>
    private float cooldownByHold = 1.4f;
    /// <summary>
    /// Refill rate per second, added in Update.
    /// </summary>
    private readonly float coolupByFrame = 20f;
    private float cooldownCurValue;
    private Image imageCooldown;
    [HideInInspector]
    public bool IsAPlayerWeapon;
    [HideInInspector]
    public IDrone ParentDrone;
    private bool shotCooldownActive;
    
    protected virtual void Start()
    {
        // The timer starts already at ShotDelay, so the first shot can fire at once.
        timeElapsedSinceLastShot = ShotDelay;
        cooldownCurValue = cooldownTotalValue;
        shotCooldownActive = cooldownTotalValue > 0;
        var go = GameObject.Find("ImageShotCooldown");
        if (go != null && IsAPlayerWeapon)
        {
            imageCooldown = go.GetComponent<Image>();
        }

        // Saved so ShotDestroyed can restore the delay after a miss.
        originalShotDelay = ShotDelay;
    }

    void Update()
    {
        timeElapsedSinceLastShot += Time.deltaTime;
        if (shotCooldownActive)
        {
            cooldownCurValue += coolupByFrame * Time.deltaTime;
        }

        RefreshCooldownUI();
    }

    public virtual Shot Shot(Transform shotOrigin, Vector2 shotScaleFactor, float shotVelocityFactor = 1f, bool ignoreShotDelay = false)
    {
        if (ShotCount <= 0)
        {
            return null;
        }

        cooldownCurValue -= cooldownByHold;
        // Player weapons refuse to fire while the meter is below 8.
        if (shotCooldownActive && IsAPlayerWeapon && cooldownCurValue < 8f)
        {
            return null;
        }

        if (ignoreShotDelay || (timeElapsedSinceLastShot >= ShotDelay))
        {
            int shotCount = 1;
            if (multipleShotModeActive)
            {
                shotCount = multipleShotCountAtOnce;
            }
            Shot theShot = null;
            // Centers the spread. Three shots with y spacing 1 start at y - 1 and land at y - 1, y
            // and y + 1. Two shots land at y - 1 and y, because of integer division.
            float posY = shotCount == 1 ? ShotPosition.position.y : ShotPosition.position.y - (shotCount / 2) * DistanceBetweenShots.y;
            for (int i = 0; i < shotCount; i++)
            {
                theShot = Instantiate(WeaponShot, new Vector2(ShotPosition.position.x + DistanceBetweenShots.x * i,
                    posY + DistanceBetweenShots.y * i),
                    WeaponShot.transform.rotation);
                theShot.ShotOrigin = shotOrigin;
                theShot.ParentWeapon = this;
                // The shot reports its result back to ShotDestroyed, which sets the fire rate.
                theShot.OnShotDestroyed = ShotDestroyed;
                Transform t = theShot.transform;
                t.localScale = new Vector2(t.localScale.x * shotScaleFactor.x, t.localScale.y * shotScaleFactor.y);
                theShot.Velocity *= shotVelocityFactor;
                timeElapsedSinceLastShot = 0f;
            }

            // One unit of ammo is used per volley, whatever the number of shots in it.
            ShotCount -= 1;
            cooldownCurValue -= cooldownByShot;
            if (shotCooldownActive)
            {
                RefreshCooldownUI();
            }

            if (multipleShotModeActive)
            {
                multipleShotMaxCount -=1;
            }
            // Also checked outside the mode, and the int.MaxValue default keeps it from
            // triggering.
            if (multipleShotMaxCount <= 0)
            {
                multipleShotModeActive = false;
            }

            // Returns only the last shot of the volley.
            return theShot;
        }
        // The meter is refreshed even when firing is rejected, because the hold cost was already
        // taken.
        RefreshCooldownUI();
        return null;
    }

    public void SetFireRate(float fireRateFactor)
    {
        // A larger fireRateFactor gives a shorter delay, kept between 0.1 and 0.8 seconds.
        ShotDelay = Mathf.Clamp(DroneArmoryInfo.FIRERATEFACTOR / fireRateFactor, 0.1f, 0.8f);
    }

    /// <summary>
    /// Mode stays on until maxShots volleys have been fired.
    /// </summary>
    public void SwitchToMultipleShotMode(int shotCountAtOnce, int maxShots)
    {
        multipleShotModeActive = true;
        multipleShotMaxCount = maxShots;
        multipleShotCountAtOnce = shotCountAtOnce;
    }

    private void RefreshCooldownUI()
    {
        if (imageCooldown == null || !IsAPlayerWeapon || !shotCooldownActive)
        {
            return;
        }

        // Keeps the meter between 0 and cooldownTotalValue before turning it into a fill fraction.
        cooldownCurValue = Mathf.Clamp(cooldownCurValue, 0, cooldownTotalValue);
        imageCooldown.fillAmount = cooldownCurValue/cooldownTotalValue;
    }

    private void ShotDestroyed(bool result)
    {
        if (OnShotDestroyed != null)
        {
            OnShotDestroyed(result);
        }
        if (result)
        {
            // A hit turns a 0.5 delay into about 0.385. Repeated hits keep shortening it down to
            // 0.2.
            ShotDelay = Mathf.Clamp(ShotDelay/1.3f, 0.2f, 0.8f);
        }
        else
        {
            ShotDelay = originalShotDelay;
        }
    }
}

/// <summary>
/// Pairs a weapon name with a placement transform, and is serializable so it can be set in the
/// inspector.
/// </summary>
[Serializable]
public class WeaponPosInfo
{
    public string WeaponName;
    public Transform WeaponPos;
}
