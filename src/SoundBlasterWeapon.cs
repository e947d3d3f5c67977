/*
 * Fires a burst of multipleShotCountAtOnce shots from one point. Each shot waits a little longer
 * before moving, so they leave one after another. A whole burst uses one ShotCount, and the delay
 * between bursts still applies.
 */
using UnityEngine;

public class SoundBlasterWeapon : Weapon
{
    public float DelayBetweenShots;

    private Transform shotOrigin;

    public override Shot Shot(Transform shotOrigin, Vector2 shotScaleFactor, float shotVelocityFactor = 1,
        bool ignoreShotDelay = false)
    {
        if (ShotCount <= 0)
        {
            return null;
        }

        // ignoreShotDelay lets the caller fire even when ShotDelay has not passed.
        if (ignoreShotDelay || (timeElapsedSinceLastShot >= ShotDelay))
        {
            this.shotOrigin = shotOrigin;
            Shot theShot = null;

            for (int i = 0; i < multipleShotCountAtOnce; i++)
            {
                Shot s = Instantiate(WeaponShot, new Vector2(ShotPosition.position.x, ShotPosition.position.y), WeaponShot.transform.rotation);
                s.ShotOrigin = shotOrigin;
                s.ParentWeapon = this;
                Transform t = s.transform;
                t.localScale = new Vector2(t.localScale.x * shotScaleFactor.x, t.localScale.y * shotScaleFactor.y);
                s.Velocity *= shotVelocityFactor;
                // With DelayBetweenShots 0.2 and three shots, the shots wait 0, 0.2 and 0.4
                // seconds.
                s.WaitBeforeMoving(DelayBetweenShots*i);
                theShot = s;
            }

            timeElapsedSinceLastShot = 0f;
            ShotCount--;
            // Returns the last shot of the burst. If multipleShotCountAtOnce is zero, it returns
            // null, yet ammo and the timer are still used.
            return theShot;
        }
        return null;
    }
}
