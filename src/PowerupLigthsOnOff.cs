/*
 * Powerup that puts a copy of an Image prefab under the object named "Canvas" whenever any drone
 * collects it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupLigthsOnOff : Powerup
{
    public Image LightsOnOffPrefab;

    public override void DroneGotThisPowerup(IDrone drone)
    {
        GameObject canvas = GameObject.Find("Canvas");

        Image currentLight = Instantiate(LightsOnOffPrefab, LightsOnOffPrefab.transform.position, Quaternion.identity);
        // Passing false keeps the prefab's UI layout values instead of preserving its world
        // position.
        currentLight.transform.SetParent(canvas.transform, false);

        base.DroneGotThisPowerup(drone);
    }
}
