/*
 * A click goes to the tutorial on the first start and to the main menu otherwise.
 */
using UnityEngine;

public class StartScreen : IScreen
{

	public override void OnClick (string _id)
	{
		if(GameState.IsFirstStart)
		{
			Game.SetNextScreen(ScreenID.Tutorial);
		}
		else
			Game.SetNextScreen(ScreenID.mainmenu);
	}
}
