/*
 * Screen whose continue button opens multiplayer mode selection.
 */
using UnityEngine;

public class MultiplayerFirstStart : IScreen {

    public void OnContinuePressed()
    {
        Game.SetNextScreen(ScreenID.multiplayerChooseMode);
    }
}
