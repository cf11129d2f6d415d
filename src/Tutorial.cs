/*
 * Shows tutorial chapters one at a time as a screen, starting at the first on Show. It leaves for
 * the main menu after the last chapter or on close.
 */
using UnityEngine;

public class Tutorial : IScreen
{
	public GameObject[] TutorialChapters;
	int currentChapter;

	public void OnNextClick()
	{
		// Next on the last chapter, such as the third of three, goes to the main menu with no
		// button sound.
		if(currentChapter + 1 >= TutorialChapters.Length)
		{
			Game.SetNextScreen(ScreenID.mainmenu);
			return;
		}

		SelectChapter(currentChapter + 1);

		Game.PlaySound (SoundType.button);
	}

	public void OnCloseClick()
	{
		Game.SetNextScreen(ScreenID.mainmenu);
		Game.PlaySound (SoundType.button);
	}

	void SelectChapter(int chapter)
	{
		currentChapter = chapter;

		for (int i = 0; i < TutorialChapters.Length; i++)
		{
			TutorialChapters[i].SetActive(i == chapter);
		}
	}

	void CloseTutorial()
	{
		for (int i = 0; i < TutorialChapters.Length; i++) {
			TutorialChapters[i].SetActive (false);
		}
	}

	public override void Show ()
	{
		currentChapter = 0;
		SelectChapter (currentChapter);
		base.Show ();
	}

	public override void OnFadeOutComplete ()
	{
		base.OnFadeOutComplete ();
		// Chapters are hidden only after the fade out completes, so they stay visible while
		// fading.
		CloseTutorial ();
	}
}
