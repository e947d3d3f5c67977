/*
 * Holds one drone's current and maximum stats. Each setter changes one stat and, when asked,
 * persists it through Armory under the drone name plus the matching suffix, the same keys
 * ReadArmoryFromFile reads back.
 */
using UnityEngine;

public class DroneArmoryInfo
{
    public DroneNames DroneName;
    public int Strength;
    public int Speed;
    public int FireRate;

    public int MaxStrength;
    public int MaxSpeed;
    public int MaxFireRate;

    public static readonly int STRENGTHFACTOR = 70;
    public static readonly float SPEEDFACTOR = 1.7f;
    public static readonly float FIRERATEFACTOR = 1.4f;

    public void SetStrength(int value, bool saveToFile)
    {
        Strength = value;

        if (saveToFile)
        {
            // Enum name plus suffix, for example "PREDATOR_Strength".
            string key = DroneName + Armory.Instance.PREFKEY_STRENGTH;
            // The int overload also stores the hash entry when EncryptPrefs is on.
            Armory.Instance.SaveToFile(key, Strength);
        }
    }

    public void SetSpeed(int value, bool saveToFile)
    {
        Speed = value;

        if (saveToFile)
        {
            string key = DroneName + Armory.Instance.PREFKEY_SPEED;
            Armory.Instance.SaveToFile(key, Speed);
        }
    }

    public void SetFireRate(int value, bool saveToFile)
    {
        FireRate = value;

        if (saveToFile)
        {
            string key = DroneName + Armory.Instance.PREFKEY_FIRERATE;
            Armory.Instance.SaveToFile(key, FireRate);
        }
    }
}
