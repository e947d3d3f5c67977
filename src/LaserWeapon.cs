/*
 * Limits the drone to one live shot at a time, parented to the weapon so it follows it. After
 * ActiveTime seconds a scheduled call makes the parent drone switch back to its initial weapon.
 */
using UnityEngine;

public class LaserWeapon : Weapon
{
    public float ActiveTime = 5f;
    private Shot theShot;

    protected override void Start()
    {
        base.Start();
        Invoke("DestroyThisWeapon", ActiveTime);
    }
    
    public override Shot Shot(Transform shotOrigin, Vector2 shotScaleFactor, float shotVelocityFactor = 1f, bool ignoreShotDelay = false)
    {
        // Unity treats a destroyed shot as equal to null, so a new shot can be made once the
        // previous one is gone.
        if (theShot != null)
        {
            return null;
        }
        theShot = Instantiate(WeaponShot, ShotPosition.position, WeaponShot.transform.rotation);
        theShot.transform.parent = transform;
        return theShot;
    }

    private void DestroyThisWeapon()
    {
        ParentDrone.SwitchToInitialWeapon();
    }
}
