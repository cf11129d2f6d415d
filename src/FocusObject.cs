/*
 * Records a game object along with its focus priority and z-index, and ToString joins all three
 * into one debugging line.
 */
using UnityEngine;

internal sealed class FocusObject
{
    public FocusPriority priority;
    public GameObject gameObject;
    public int zIndex;

    public override string ToString()
    {
        return "FocusObject: gameObject=" + gameObject + " priority=" + priority + " zIndex=" + zIndex;
    }
}
