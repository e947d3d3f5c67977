/// <summary>
/// Powerup that turns the drone upside down for ActiveTime seconds.
/// </summary>
public class PowerupFlipFlop : Powerup
{
    public int ActiveTime;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        drone.FlipFlop(ActiveTime);

        base.DroneGotThisPowerup(drone);
    }
}
