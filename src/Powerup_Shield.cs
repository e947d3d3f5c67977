/*
 * Adds ShieldStrength to a drone's shield on pickup, after the base handling, or directly when
 * consumed.
 */
using UnityEngine;

public class Powerup_Shield : Powerup
{
    public float ShieldStrength = 80;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        base.DroneGotThisPowerup(drone);

        drone.AddShield(ShieldStrength);
    }

    public override void ConsumeThis(IDrone consumerDrone)
    {
        consumerDrone.AddShield(ShieldStrength);
    }
}
