/*
 * Stores the game-status row to show and otherwise behaves as a plain screen.
 */
using UnityEngine;

public class MultiplayerMatch : IScreen
{
    public MultiplayerGameStatus CurrentMPGameStatus { get; private set; }

    public void SetShowMatchProperties(MultiplayerGameStatus MPGameStatus)
    {
        CurrentMPGameStatus = MPGameStatus;
    }

    public override void Show()
    {
        base.Show();
    }
}
