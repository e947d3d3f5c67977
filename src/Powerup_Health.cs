/*
 * On pickup, runs the base handling and then adds HealthValue to the collecting drone.
 */
using UnityEngine;

public class Powerup_Health : Powerup
{
    public float HealthValue;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        base.DroneGotThisPowerup(drone);

        drone.AddHealth(HealthValue);
    }
}
