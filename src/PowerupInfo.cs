/// <summary>
/// Inspector entry pairing a name, prefab, weighted chance and a bot-only flag.
/// </summary>
[System.Serializable]
public class PowerupInfo
{
    public string Name;
    public Powerup PowerupPrefab;
    public int Chance;
    public bool ForBot;
}
