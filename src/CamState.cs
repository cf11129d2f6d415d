/// <summary>
/// Camera states; free is the only state, and numStates counts them.
/// </summary>
public enum CamState
{
    free = 0,
    numStates = 1
}
