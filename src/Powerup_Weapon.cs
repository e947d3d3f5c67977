using UnityEngine;

public class Powerup_Weapon : Powerup
{
    public Weapon WeaponPrefab;
    public int ShotCount = 3;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        base.DroneGotThisPowerup(drone);

        Weapon weaponInstance = drone.AddWeapon(WeaponPrefab);
        weaponInstance.ShotCount = ShotCount; // it ***must be overriden, because of some problem with prefab
    }

    public override void ConsumeThis(IDrone consumerDrone)
    {
        Weapon weaponInstance = consumerDrone.AddWeapon(WeaponPrefab);
        weaponInstance.ShotCount = ShotCount; // it ***must be overriden, because of some problem with prefab
    }
}
