/// <summary>
/// Names the six drone kinds; ArmoryCustomizePanel matches armory entries by these values.
/// </summary>
public enum DroneNames
{
    SIMPLEDRONE,
    GX512,
    TWOBITS,
    MONSTERDRONE,
    ALIENDRONE,
    PREDATOR
}
