/*
 * Singleton holding the current match id and its tile data.
 */
using UnityEngine;

public class MatchController : Singleton<MatchController>
{
    public int MatchID;
    public PuzzleListEditor.XMLPuzzleData.XMLTiles[] xmlTiles;
}
