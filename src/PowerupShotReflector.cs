/*
 * Gives a drone a shot reflector built from ShotReflectorPrefab and limited by MaxDamageValue,
 * either on pickup or when consumed.
 */
using UnityEngine;

public class PowerupShotReflector : Powerup
{
    public ShotReflector ShotReflectorPrefab;
    public int MaxDamageValue = 60;


    public override void DroneGotThisPowerup(IDrone drone)
    {
        drone.AddShotReflector(MaxDamageValue, ShotReflectorPrefab);

        // Base pickup handling runs after the reflector is added.
        base.DroneGotThisPowerup(drone);
    }

    public override void ConsumeThis(IDrone consumerDrone)
    {
        consumerDrone.AddShotReflector(MaxDamageValue, ShotReflectorPrefab);
    }
}
