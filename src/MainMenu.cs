/*
 * Main menu screen: shows the saved sound settings, fades menu music in and out, and routes button
 * ids to screens or setting changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenu : IScreen {

	public RadioToggle SFXToggle;
	public RadioToggle MenuMusicToggle;

	float musicCounter = 0f;
	bool playMusic = false;

	AudioSource mAudio;

	static Dictionary<string, int> bb;
	// Use this for initialization
	void Awake () {
		mAudio = GetComponent<AudioSource>();
		
		// Toggles start from the saved settings, which default to on when nothing is saved.
		SFXToggle.selected = GameState.SFXEnabled;
		MenuMusicToggle.selected = GameState.MenuMusicEnabled;
	}

	void OnEnable()
	{
		if(GameState.MenuMusicEnabled)
		{
			playMusic = true;
			mAudio.Play();
			// Playback starts silent, and Update raises the volume.
			mAudio.volume = 0f;
			musicCounter = 0f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape))
			Application.Quit();

		if (GameState.MenuMusicEnabled) {
			if (playMusic && musicCounter < 1f) {
				// Fades at 2 per second, so music reaches full volume in half a second and fades
				// out in another half; fading runs only while music is enabled.
				musicCounter = Mathf.Clamp01(musicCounter + 2f*Time.deltaTime);
				mAudio.volume = musicCounter;
			} else if (!playMusic && musicCounter > 0f) {
				musicCounter -= 2f*Time.deltaTime;
				if(musicCounter > 0f) {
					mAudio.volume = musicCounter;
				}else{
					mAudio.Stop();
				}
			}
		}
	}

	public override void OnClick( string _id ) {
		Game.PlaySound(SoundType.button);
		switch (_id) {
		case "sound0":
			GameState.SetMenuMusicStatus (false);
			mAudio.Stop();
			break;
		case "sound1":
			GameState.SetMenuMusicStatus (true);
			mAudio.Play();
			break;
		case "sfx0":
			GameState.SetSFXStatus (false);
			break;
		case "sfx1":
			GameState.SetSFXStatus (true);
			break;
		case "credits":
			Game.SetNextScreen (ScreenID.credits);
			// Clearing playMusic makes Update fade the music out while the next screen opens; the
			// multiplayer, tutorial and options cases leave it playing.
			playMusic = false;
			break;
		case "playSolo":
			Game.SetNextScreen (ScreenID.SoloGameLevels);
			playMusic = false;
			break;
		case "timeAttack":
			Game.SetNextScreen (ScreenID.TimeAttackGame);
			playMusic = false;
			break;
		case "freeMode":
			Game.SetNextScreen (ScreenID.FreeGameMenu);
			playMusic = false;
			break;
		case "Quit":
			Application.Quit();
			break;
		case "Achievements":
			Game.SetNextScreen(ScreenID.AchievementMenu);
			playMusic = false;
			break;
		case "Multiplayer":
			Game.SetNextScreen(ScreenID.multiplayer);
			break;
		case "tutorial":
			Game.SetNextScreen(ScreenID.Tutorial);
			break;
		case "options":
			Game.SetNextScreen(ScreenID.options);
			break;
		}
	}
}
