/*
 * Keeps the player's owned drones and their stat levels for the session as a lazily created
 * singleton backed by PlayerPrefs. Defaults holds each drone's starting and maximum stats, and
 * Drones holds what the player owns, read when Instance is first used. Owned names are stored as
 * one ';'-joined string under "Drones", and each stat is stored as an int under the drone name
 * plus a suffix such as "_Speed". With EncryptPrefs on, writes also store an MD5 hex of the value
 * plus PSKEY under the key plus "_SC", and reads fall back to defaults when that hash doesn't
 * match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public class Armory
{
    private static Armory _Instance = null;

    /// <summary>
    /// PlayerPrefs key and key suffixes; a stat key is the drone name followed by one suffix, so
    /// GX512 speed lives under "GX512_Speed".
    /// </summary>
    public readonly string PREFKEY_DRONENAMES = "Drones";
    public readonly string PREFKEY_SPEED = "_Speed";
    public readonly string PREFKEY_FIRERATE = "_FireRate";
    public readonly string PREFKEY_STRENGTH = "_Strength";

    public static Armory Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new Armory();
                // Defaults must be filled before reading, since ReadArmoryFromFile takes each
                // drone's fallback values and maximums from it.
                _Instance.GetDefaults();
                // EncryptPrefs still holds its initial false on this new object, so this first
                // read takes stored values without comparing hashes.
                _Instance.ReadArmoryFromFile();
            }

            return Armory._Instance;
        }
    }

    /// <summary>
    /// Fills the Defaults list with the initial and max settings of each drone.
    /// </summary>
    private void GetDefaults()
    {
        // Each entry pairs a start value with its cap; SIMPLEDRONE starts at speed 2 of 4, fire
        // rate 1 of 3 and strength 1 of 3.
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.SIMPLEDRONE, FireRate = 1, MaxFireRate = 3, MaxSpeed = 4, Speed = 2, MaxStrength = 3, Strength = 1 });
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.GX512, FireRate = 2, MaxFireRate = 4, MaxSpeed = 4, Speed = 1, MaxStrength = 3, Strength = 1 });
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.TWOBITS, FireRate = 1, MaxFireRate = 4, MaxSpeed = 4, Speed = 2, MaxStrength = 4, Strength = 2 });
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.MONSTERDRONE, FireRate = 2, MaxFireRate = 5, MaxSpeed = 4, Speed = 2, MaxStrength = 5, Strength = 2 });
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.ALIENDRONE, FireRate = 1, MaxFireRate = 5, MaxSpeed = 4, Speed = 2, MaxStrength = 5, Strength = 3 });
        Defaults.Add(new DroneArmoryInfo { DroneName = DroneNames.PREDATOR, FireRate = 2, MaxFireRate = 5, MaxSpeed = 4, Speed = 2, MaxStrength = 6, Strength = 3 });
    }

    /// <summary>
    /// Reads the Drones data from PlayerPrefs
    /// </summary>
    public void ReadArmoryFromFile()
    {
        // Clearing first makes a repeated read replace the list instead of appending to it.
        Drones.Clear();

        using (MD5 mdHash = MD5.Create())
        {
            // With nothing saved, the list is just SIMPLEDRONE, so a fresh install owns that one
            // drone.
            string dNames = PlayerPrefs.GetString(PREFKEY_DRONENAMES, DroneNames.SIMPLEDRONE.ToString());
            // The fallback hash is computed from the same default name, so on a fresh install the
            // check below matches.
            string securityHash = PlayerPrefs.GetString(PREFKEY_DRONENAMES + "_SC", GetMd5Hash(mdHash, DroneNames.SIMPLEDRONE.ToString() + PSKEY).ToString());

            // Skips the check when EncryptPrefs is off and otherwise requires the stored hash to
            // match; on a mismatch Drones stays empty.
            if (!EncryptPrefs || (EncryptPrefs && securityHash == GetMd5Hash(mdHash, dNames + PSKEY)))
            {
                string[] drones = dNames.Split(';');

                foreach (string dn in drones)
                {
                    // Saved strings end with ';', so "SIMPLEDRONE;GX512;" splits into three pieces
                    // and the trailing empty one is skipped.
                    if (string.IsNullOrEmpty(dn)) continue;

                    DroneArmoryInfo df =
                        Defaults.Where(info => info.DroneName.ToString() == dn).FirstOrDefault();

                    DroneArmoryInfo d = new DroneArmoryInfo();
                    // A piece that isn't a DroneNames member makes Enum.Parse throw.
                    d.DroneName = (DroneNames)System.Enum.Parse(typeof(DroneNames), dn);
                    // Stats go through the hash check; a missing or rejected value becomes this
                    // drone's default.
                    d.Speed = GetEncryptedInt(mdHash, dn + PREFKEY_SPEED, df.Speed);
                    d.FireRate = GetEncryptedInt(mdHash, dn + PREFKEY_FIRERATE, df.FireRate);
                    d.Strength = GetEncryptedInt(mdHash, dn + PREFKEY_STRENGTH, df.Strength);

                    // Maximums are not stored; they come from Defaults.
                    d.MaxSpeed = df.MaxSpeed;
                    d.MaxFireRate = df.MaxFireRate;
                    d.MaxStrength = df.MaxStrength;

                    Drones.Add(d);
                }
            }


        }
    }

    /// <summary>
    /// Saves the data to PlayerPref
    /// </summary>
    public void SaveToFile(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the data to PlayerPref
    /// </summary>
    public void SaveToFile(string key, int value)
    {
        using (MD5 mdHash = MD5.Create())
        {
            // Routes through SaveEncryptedInt so the hash entry is written with the value; the
            // string and bool overloads write no hash.
            SaveEncryptedInt(mdHash, key, value);
        }

        // PlayerPrefs.Save writes pending changes to disk right away instead of waiting for the
        // application to quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the data to PlayerPref
    /// </summary>
    public void SaveToFile(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the drone-names (which are in Armory) to PlayerPrefs
    /// </summary>
    public void SaveDronesToFile()
    {
        StringBuilder sb = new StringBuilder();

        using (MD5 mdHash = MD5.Create())
        {
            foreach (DroneArmoryInfo d in Drones)
            {
                sb.Append(d.DroneName);
                sb.Append(";");
            }

            string value = sb.ToString();

            if (EncryptPrefs)
            {
                // The hash covers the whole joined string including the trailing ';', which is the
                // same string ReadArmoryFromFile rehashes.
                PlayerPrefs.SetString(PREFKEY_DRONENAMES + "_SC", GetMd5Hash(mdHash, value + PSKEY));
            }

            PlayerPrefs.SetString(PREFKEY_DRONENAMES, value);

        }

        PlayerPrefs.Save();
    }

    public bool HasThisDrone(DroneNames droneName)
    {
        // True when any owned entry has this name.
        return (Drones.Where(d => d.DroneName == droneName).FirstOrDefault() != null);
    }


    int GetEncryptedInt(MD5 mdHash, string key, int defaultValue)
    {
        if (!EncryptPrefs)
            return PlayerPrefs.GetInt(key, defaultValue);

        // Rehashes whatever int is stored (or the default when none is) and compares it with the
        // hash saved beside it; a stored 3 must match the MD5 of "3" followed by PSKEY.
        string hash = GetMd5Hash(mdHash, PlayerPrefs.GetInt(key, defaultValue) + PSKEY);
        string securityHash = PlayerPrefs.GetString(key + "_SC");

        if (hash == securityHash)  // value not edited
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        // Reached when the value differs from what its saved hash was made from, or that hash is
        // missing.
        return defaultValue;
    }

    void SaveEncryptedInt(MD5 mdHash, string key, int value)
    {
        if (EncryptPrefs)
        {
            // value + PSKEY turns the int into decimal text first, the same form GetEncryptedInt
            // hashes.
            string hashValue = GetMd5Hash(mdHash, value + PSKEY);
            PlayerPrefs.SetString(key + "_SC", hashValue);
        }

        PlayerPrefs.SetInt(key, value);
    }

    #region Pravate Methods


    private string GetMd5Hash(MD5 md5Hash, string input)
    {
        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes a
            // 32-character string.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }
    #endregion


    /// <summary>
    /// Grants a drone at its default stats, persists the name list and charges the price; the
    /// caller checks affordability, and no check is made for an existing entry.
    /// </summary>
    public void AddDroneToArmory(DroneNames droneName, int price)
    {
        DroneArmoryInfo d = new DroneArmoryInfo();
        d.DroneName = droneName;

        DroneArmoryInfo df = Defaults.Where(c => c.DroneName == droneName).FirstOrDefault();
        d.Speed = df.Speed;
        d.FireRate = df.FireRate;
        d.Strength = df.Strength;
        d.MaxSpeed = df.MaxSpeed;
        d.MaxFireRate = df.MaxFireRate;
        d.MaxStrength = df.MaxStrength;

        Drones.Add(d);

        // Only the names are saved; stats aren't written here, and on the next read they fall back
        // to the same defaults.
        SaveDronesToFile();

        // A negative amount deducts the price.
        VirtualCurrencyManager.Instance.AddVirtualCurrency(-price, true);
    }

    public bool EncryptPrefs = false;
    private readonly string PSKEY = "PSKEY_PLACEHOLDER"; // password for the security key generation

    /// <summary>
    /// Capacity 1 is only an initial size; both lists grow as entries are added.
    /// </summary>
    public List<DroneArmoryInfo> Drones = new List<DroneArmoryInfo>(1);
    public List<DroneArmoryInfo> Defaults = new List<DroneArmoryInfo>(1);
}
