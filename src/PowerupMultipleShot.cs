/// <summary>
/// Switches the drone's weapon to multi-shot mode when collected, and in ConsumeThis without
/// sending the consume message.
/// </summary>
public class PowerupMultipleShot : Powerup
{
    public int ShotCountAtOnce;
    public int ShotCountMax;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        drone.SwitchToMultipleShotMode(ShotCountAtOnce, ShotCountMax);

        base.DroneGotThisPowerup(drone);
    }

    public override void ConsumeThis(IDrone consumerDrone)
    {
        consumerDrone.SwitchToMultipleShotMode(ShotCountAtOnce, ShotCountMax);
    }
}
