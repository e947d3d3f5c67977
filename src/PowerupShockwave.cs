/*
 * Shockwave powerup that freezes a drone for FreezeTime seconds and spawns a screen effect 2 units
 * above it. Picking it up hits the current opponent whichever drone collected it, while
 * ConsumeThis hits the player.
 */
using UnityEngine;

public class PowerupShockwave : Powerup
{
    public Transform ShockWaveEffect;
    public Transform ShockWaveScreenEffect;
    public int FreezeTime = 5; // seconds

    public override void DroneGotThisPowerup(IDrone drone)
    {
        // Looks the GameManager up by the object name "GameManagerObj" on every call.
        GameManager gameManagerObj = GameObject.Find("GameManagerObj").GetComponent<GameManager>();

        Transform opponentTransform = (gameManagerObj.opponentManager.CurrentOpponent as IDrone).GetTransform;
        Vector2 point = new Vector2(opponentTransform.position.x, opponentTransform.position.y + 2f);
        // The effect is placed 2 units above the target's position.
        Instantiate(ShockWaveScreenEffect, point, Quaternion.identity);

        (gameManagerObj.opponentManager.CurrentOpponent as IDrone).ShockWaved(FreezeTime, ShockWaveEffect);

        base.DroneGotThisPowerup(drone);
    }

    public override void ConsumeThis(IDrone consumerDrone)
    {
        GameManager gameManagerObj = GameObject.Find("GameManagerObj").GetComponent<GameManager>();

        Transform playerTransform = gameManagerObj.Player.GetTransform;
        Vector2 point = new Vector2(playerTransform.position.x, playerTransform.position.y + 2f);
        Instantiate(ShockWaveScreenEffect, point, Quaternion.identity);

        gameManagerObj.Player.ShockWaved(FreezeTime, ShockWaveEffect);
    }
}
