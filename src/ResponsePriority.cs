/// <summary>
/// Nine priority levels, numbered from zero for the first priority.
/// </summary>
public enum ResponsePriority
{
    Priority1st = 0,
    Priority2nd = 1,
    Priority3rd = 2,
    Priority4th = 3,
    Priority5th = 4,
    Priority6th = 5,
    Priority7th = 6,
    Priority8th = 7,
    Priority9th = 8
}
