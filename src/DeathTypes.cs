/// <summary>
/// Ways a death can happen, each with a fixed integer value from 0 to 4.
/// </summary>
public enum DeathTypes
{
    Spike = 0,
    Hole = 1,
    Acid = 2,
    Electric = 3,
    Enemy = 4
}
