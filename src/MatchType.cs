/// <summary>
/// Multiplayer match kind, with zero reserved as Invalid.
/// </summary>
public enum MatchType
{
    Invalid = 0,
    Ranked = 1,
    Friend = 2
}
