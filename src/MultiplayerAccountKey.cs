/*
 * Screen showing the player's network user key each time it opens; Done moves on to the
 * multiplayer first-start screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerAccountKey : IScreen {
    public InputField Key;
    public Text Message;

    public override void Show()
    {
        base.Show();
        
        Key.text = uniNetwork.NetworkTools.GetUserKey();
    }

    public void OnDoneClicked()
    {
        Game.SetNextScreen(ScreenID.multiplayerFirstStart);
    }
}
