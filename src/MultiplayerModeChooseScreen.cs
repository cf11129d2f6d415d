/*
 * Multiplayer mode screen: a click sets the match type on the game manager and moves to the game
 * screen, and leaving it clears the multiplayer session and disconnects.
 */
using UnityEngine;
using uniNetwork;

public class MultiplayerModeChooseScreen : IScreen
{
	public MultiplayerGame MpGameManager;

    /// <summary>
    /// true selects a friend match, false a ranked one.
    /// </summary>
    public void OnModeCLick(bool mode)
    {
        if (mode)
        {
            MpGameManager.CurrentMatchType = MatchType.Friend;
        }
        else
        {
            MpGameManager.CurrentMatchType = MatchType.Ranked;
        }

        Game.SetNextScreen(ScreenID.multiplayerGame);

        Game.PlaySound(SoundType.button);

    }
	public override void Return()
	{
		base.Return();

		NetworkTools.Multiplayer = null;
        NetworkTools.Disconnect();
	}
}
