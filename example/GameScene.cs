/*
 * Builds the whole game scene in code, object by object, in the shape the running game expects.
 * Build runs in a fixed order: the tiles, then the camera, the global Game, the canvas and its
 * fixed UI, the managers, and finally every screen. Three static fields (canvas, overlay, screens)
 * are set early in Build, and the helper methods read them afterwards, so none of those helpers
 * can run before Build has assigned them. Buttons and input fields are wired through Listen as
 * persistent listeners on named methods. Fill then uses reflection to create a child object for
 * every UI field a component left unset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The game scene, built as its objects stand in the scene: the "global" object with Game, the
/// camera, the canvas with the constant UI, the message window, the achievement popup, one screen
/// per ScreenID that the code navigates to and the overlay fade, then the game logic, the levels
/// and the tiles. Buttons call the methods that the code offers for them, as persistent listeners.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Parent of every screen, window, popup and touch visual; Build assigns it before any helper
	/// that parents objects to it.
	/// </summary>
	static Transform canvas;
	/// <summary>
	/// Created at the scene root before the first Screen call, because Screen copies it into every
	/// screen; Build moves it under the canvas only as its last step.
	/// </summary>
	static Overlay overlay;
	/// <summary>
	/// The same list object as game.screens, so each Screen call adds straight to the Game's list,
	/// in the order the screens are created.
	/// </summary>
	static List<IScreen> screens;

	public static void Build()
	{
		Tiles.Build();
		// The tiles wake first: the level list below is built from the data as the editor built it,
		// with the tiles awake.
		EngineHost.EndScene();
		// Everything from here on goes into the scene that BeginScene opens, after the tiles' part
		// has been ended.
		EngineHost.BeginScene();

		// The camera looks straight down on the table; the card lies around the origin, the tiles
		// come in above it.
		Camera cam = Camera3D("Main Camera");
		// CamControl receives the camera, its animation and a start target, and all three hang on
		// the same camera object.
		CameraAnimation camAnimation = cam.gameObject.AddComponent<CameraAnimation>();
		CamControl camControl = cam.gameObject.AddComponent<CamControl>();
		camControl.cam = cam;
		camControl.CamAnimation = camAnimation;
		// TableView is a second object with the same pose as the main camera, because Camera3D
		// also gives it a Camera, plus a CameraTarget; the play screens receive it as their
		// camTarget.
		CameraTarget tableView = Camera3D("TableView").gameObject.AddComponent<CameraTarget>();
		camControl.startPosition = tableView;

		GameObject global = new GameObject("global");
		// Gives the global object an audio source; Sounds then fills the Game's AudioClip fields.
		global.AddComponent<AudioSource>();
		Game game = global.AddComponent<Game>();
		Sounds(game);
		// Shares one list between Game and this builder, so every later Screen call registers its
		// screen with the Game.
		screens = game.screens = new List<IScreen>();

		canvas = UI("Canvas", null).transform;
		// Sizes the canvas to the screen's pixel size at the moment Build runs.
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

		GameObject constantUI = UI("ConstantUI", canvas);
		ConstantUIManager constantUIManager = constantUI.AddComponent<ConstantUIManager>();
		// The return button's click calls OnReturnClicked on the manager, and the manager also
		// keeps the button's GameObject.
		constantUIManager.ReturnButton = Btn(constantUI.transform, "ReturnButton", "ConstantUI.Return", constantUIManager, "OnReturnClicked").gameObject;
		game.ConstantUI = constantUI;

		// The fade lies over everything: it joins the canvas last, at the end.
		overlay = UI<Overlay>("Overlay", null);
		// The Image is the surface the fade draws on; the overlay stays at the root until the end
		// of Build.
		overlay.gameObject.AddComponent<Image>();

		AchievementManager achievements = new GameObject("AchievementManager").AddComponent<AchievementManager>();
		// Popup parents the notification to the canvas, so it needs canvas to be set already.
		achievements.AchievementNotificationUI = Popup();
		MessageWindow();
		TouchVisualAnimator touch = UI<TouchVisualAnimator>("TouchVisual", canvas);
		// The TouchMark child is the RectTransform the animator scales; it also receives the
		// camera and the canvas rect, presumably to place the mark.
		touch.ToScale = UI<Image>("TouchMark", touch.transform).GetComponent<RectTransform>();
		touch.mCam = cam;
		touch.canvasRectT = canvas.GetComponent<RectTransform>();

		GameLevels levels = new GameObject("GameLevels").AddComponent<GameLevels>();
		// SetField writes fields by name through reflection: it sets an empty raw-data list and
		// turns CollectPuzzles on.
		SetField(levels, "UnusedPuzzlesRawData", new List<CardDatabase.RawPuzzleData>());
		SetField(levels, "CollectPuzzles", true);
		levels.CompletionAchievement = new CombinedSolvedPuzzlesAchievement();
		// Achievement handlers get index 0 here, 1 for the solo levels and 2 for time attack.
		levels.CompletionAchievement.index = 0;
		levels.CompletionAchievement.completionStages = new List<CombinedSolvedPuzzlesAchievement.CombinedSolvedPuzzlesAchievementStage>();
		// Each threshold becomes one stage with its own loca ids; for example, 10 gives
		// "Achievement.Puzzles10" and "Achievement.Puzzles10Description".
		foreach (int threshold in new int[] { 1, 10, 50 })
		{
			var stage = Achievement(new CombinedSolvedPuzzlesAchievement.CombinedSolvedPuzzlesAchievementStage(), "Puzzles" + threshold);
			stage.threshold = threshold;
			levels.CompletionAchievement.completionStages.Add(stage);
		}

		GameLogic logic = new GameObject("GameLogic").AddComponent<GameLogic>();
		logic.prefabCardGrid = CardGridPrefab("CardGrid").gameObject;
		// GameLogic sets the array's length; this loop only fills each slot with a square prefab.
		for (int i = 0; i < logic.cardSquares.Length; i++)
		{
			logic.cardSquares[i] = new GameObject("Square" + i);
			// Each square's renderer gets local bounds centred on its origin, 1 wide, 0.1 high and
			// 1 deep.
			logic.cardSquares[i].AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(1f, 0.1f, 1f));
			EngineHost.MakePrefab(logic.cardSquares[i]);
		}

		new GameObject("MovementHandler").AddComponent<MovementHandler>();
		new GameObject("ClickRayCast").AddComponent<ClickRayCast>();
		new GameObject("LocaSpriteManager").AddComponent<LocaSpriteManager>();
		Dev dev = new GameObject("Dev").AddComponent<Dev>();
		// The server host comes from the GAME_SERVER_HOST environment variable when it is set,
		// otherwise from the fixed default here.
		dev.GAME_SERVER_HOST = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "http://127.0.0.1:8080";

		// The screens, in the order of Game.screens; all start hidden.
		StartScreen start = Screen<StartScreen>("StartScreen", ScreenID.start, ScreenID.undef, false);
		Label(start.transform, "Title", "StartScreen.Title");
		// The tap calls start.OnClick with the string argument "start".
		Button tap = Btn(start.transform, "TapToStart", "StartScreen.TapToStart", start, "OnClick", "start");
		// The splash picture over the start screen (drawn through OnGUI) fades away on the tap.
		ScreenOverlay splash = start.gameObject.AddComponent<ScreenOverlay>();
		splash.texture = new Texture2D(1, 1);
		splash.color = Color.white;
		splash.fadeTime = 0.5f;
		// This second persistent listener on the same event runs after OnClick, and passes true to
		// FadeOut.
		Listen(tap.onClick, splash, "FadeOut", true);

		MainMenu menu = MainMenu();
		Tutorial();
		Simple<Credits>("Credits", ScreenID.credits, "Credits.Text");
		// The option groups report to the main menu, so MainMenu must be built first.
		OptionGroups(Simple<OptionsMenu>("Options", ScreenID.options, "Options.Text"), menu);
		// FreeGameMenu is a plain IScreen component with only a text and a return to the main
		// menu.
		Simple<IScreen>("FreeGameMenu", ScreenID.FreeGameMenu, "FreeGameMenu.Text");

		AchievementsMenuManager achievementsMenu = Screen<AchievementsMenuManager>("AchievementsMenu", ScreenID.AchievementMenu, ScreenID.mainmenu, true);
		// The menu reads the achievement list from the AchievementManager created earlier.
		achievementsMenu.AchievementMgr = achievements;
		Label(achievementsMenu.transform, "Title", "AchievementsMenu.Title");
		achievementsMenu.AchievementItemContainer = UI("List", achievementsMenu.transform).transform;
		// The list slides in from the left to the middle of the canvas.
		UIMoveTarget slide = achievementsMenu.AchievementItemContainer.gameObject.AddComponent<UIMoveTarget>();
		// Both the target and the holding canvas are the canvas rect, and the list starts one
		// screen width to the left of it.
		slide.HoldingCanvas = slide.Target = canvas.GetComponent<RectTransform>();
		slide.startPosition = new Vector3(-UnityEngine.Screen.width, 0f, 0f);
		slide.AnimationTime = 0.3f;
		GameObject item = UI("AchievementItem", null);
		AchievementItemManager itemManager = item.AddComponent<AchievementItemManager>();
		// Fill skips CompletedMark, which the next line sets to a localised label; without the
		// skip, Fill would make a bare child with that name and the next line would replace it.
		achievementsMenu.AchPrefab = Fill(itemManager, "CompletedMark");
		itemManager.CompletedMark = Label(item.transform, "Completed", "AchievementsMenu.Completed").gameObject;
		// The item becomes a prefab only once its CompletedMark is set, so every copy carries the
		// label.
		EngineHost.MakePrefab(item);

		// Order matters: TimeAttack and LevelList must exist before SoloResult, which takes both,
		// and SoloResult before PlaySolo, which takes the result screen.
		LevelManager levelList = LevelList();
		TimeAttackManager timeAttack = TimeAttack(levels, tableView);
		SoloResultScreenManager result = SoloResult(levelList, timeAttack);
		PlaySolo(levelList, result, tableView);
		Multiplayer(tableView);

		overlay.transform.SetParent(canvas, false);
	}

	#region screens

	static MainMenu MainMenu()
	{
		MainMenu menu = Screen<MainMenu>("MainMenu", ScreenID.mainmenu, ScreenID.undef, false);
		AudioSource music = menu.gameObject.AddComponent<AudioSource>();
		// A looping clip on the menu's own audio source.
		music.clip = new AudioClip("menuMusic");
		music.loop = true;
		Label(menu.transform, "Title", "MainMenu.Title");

		Image logo = UI<Image>("Logo", menu.transform);
		logo.gameObject.AddComponent<LocaSprite>().id = "logo";

		// Each row holds a button name and the argument passed to menu.OnClick; for example,
		// {"Quit", "Quit"} gives a button "Quit" with label "MainMenu.Quit" that calls
		// OnClick("Quit").
		string[,] entries = {
			{ "PlaySolo", "playSolo" }, { "TimeAttack", "timeAttack" }, { "FreeMode", "freeMode" },
			{ "Multiplayer", "Multiplayer" }, { "Achievements", "Achievements" }, { "Tutorial", "tutorial" },
			{ "Options", "options" }, { "Credits", "credits" }, { "Quit", "Quit" } };
		for (int i = 0; i < entries.GetLength(0); i++)
			Pressable(Btn(menu.transform, entries[i, 0], "MainMenu." + entries[i, 0], menu, "OnClick", entries[i, 1]));

		// The toggles report to the menu with the ids "sound" and "sfx".
		menu.MenuMusicToggle = RadioToggle(menu, "MusicToggle", "sound", "MainMenu.MusicOn", "MainMenu.MusicOff");
		menu.SFXToggle = RadioToggle(menu, "SFXToggle", "sfx", "MainMenu.SfxOn", "MainMenu.SfxOff");

		// The store banner: the locale's picture, and the locale's store page on a click.
		Image bannerImage = UI<Image>("StoreBanner", menu.transform);
		UbongoBanner banner = bannerImage.gameObject.AddComponent<UbongoBanner>();
		banner.bannerImage = bannerImage;
		banner.enBannerSprite = Sprite("banner_en");
		banner.deBannerSprite = Sprite("banner_de");
		// The banner gets both locale sprites and an Animator of its own for its wobble.
		banner.wobbleAnimator = bannerImage.gameObject.AddComponent<Animator>();
		Listen(bannerImage.gameObject.AddComponent<Button>().onClick, banner, "OnBannerClicked");
		return menu;
	}

	static RadioToggle RadioToggle(MainMenu menu, string name, string id, string onLocaId, string offLocaId)
	{
		// Null loca id and null target: Btn adds only the Button, with no label and no listener.
		Button button = Pressable(Btn(menu.transform, name, null, null, null));
		RadioToggle toggle = button.gameObject.AddComponent<RadioToggle>();
		toggle.id = id;
		toggle.clickReciever = menu;
		// A label without a loca id, because the toggle itself picks the text from its On and Off
		// loca ids.
		toggle.textField = Label(button.transform, "Label", null);
		toggle.ToggleOnLocaId = onLocaId;
		toggle.ToggleOffLocaId = offLocaId;
		// The click goes to the toggle, and the toggle holds the menu as clickReciever together
		// with its id.
		Listen(button.onClick, toggle, "OnClick");
		return toggle;
	}

	/// <summary>
	/// Music and sound effects as radio groups (off = 0, on = 1) that tell the main menu "sound0",
	/// "sound1", "sfx0" or "sfx1".
	/// </summary>
	static void OptionGroups(OptionsMenu options, MainMenu menu)
	{
		// Each row pairs a group name, used for the object and loca names, with the id that the
		// group reports.
		string[,] groups = { { "Music", "sound" }, { "Sfx", "sfx" } };
		string[] states = { "Off", "On" };
		for (int g = 0; g < 2; g++)
		{
			RadionButtonGroup group = UI<RadionButtonGroup>(groups[g, 0], options.transform);
			group.id = groups[g, 1];
			group.clickReciever = menu;
			for (int i = 0; i < 2; i++)
			{
				// For g = 0 and i = 1, this gives the button "MusicOn" with label
				// "MainMenu.MusicOn"; the null target means Btn adds no listener.
				Button button = Btn(group.transform, groups[g, 0] + states[i], "MainMenu." + groups[g, 0] + states[i], null, null);
				// The group's OnClick receives the clicked button's GameObject as its argument.
				Listen(button.onClick, group, "OnClick", button.gameObject);
				// Every button starts with the unselected sprite; spriteSelected holds the one for
				// the chosen state.
				button.gameObject.AddComponent<Image>().sprite = Sprite("radio_off");
				RadioButton radio = button.gameObject.AddComponent<RadioButton>();
				// The index matches the states array: 0 is Off and 1 is On.
				radio.index = i;
				radio.group = group;
				radio.spriteSelected = Sprite("radio_on");
			}
		}
	}

	static void Tutorial()
	{
		// The tutorial returns to the main menu but has no return button; Close and Next are its
		// own buttons.
		Tutorial tutorial = Screen<Tutorial>("Tutorial", ScreenID.Tutorial, ScreenID.mainmenu, false);
		tutorial.TutorialChapters = new GameObject[3];
		for (int i = 0; i < tutorial.TutorialChapters.Length; i++)
		{
			// The chapters are named Chapter1 to Chapter3, with loca ids "Tutorial.Chapter1" to
			// "Tutorial.Chapter3".
			tutorial.TutorialChapters[i] = UI("Chapter" + (i + 1), tutorial.transform);
			// Each chapter slides in from the right when it shows.
			UIMoveIn slide = tutorial.TutorialChapters[i].AddComponent<UIMoveIn>();
			slide.HoldingCanvas = canvas.GetComponent<RectTransform>();
			slide.Side = RectTransform.Edge.Right;
			slide.AnimationTime = 0.3f;
			Label(tutorial.TutorialChapters[i].transform, "Text", "Tutorial.Chapter" + (i + 1));
		}
		Btn(tutorial.transform, "Next", "Tutorial.Next", tutorial, "OnNextClick");
		Btn(tutorial.transform, "Close", "Tutorial.Close", tutorial, "OnCloseClick");
	}

	static T Simple<T>(string name, ScreenID id, string textLocaId) where T : IScreen
	{
		// Simple screens always return to the main menu and show a return button.
		T screen = Screen<T>(name, id, ScreenID.mainmenu, true);
		Label(screen.transform, "Text", textLocaId);
		return screen;
	}

	/// <summary>
	/// The solo level list, with its buttons built from the level data (PData with GCARDS) by
	/// LevelManager's own editor step, as the scene holds them; each button loads its level.
	/// </summary>
	static LevelManager LevelList()
	{
		LevelManager levelList = Screen<LevelManager>("SoloLevels", ScreenID.SoloGameLevels, ScreenID.mainmenu, true);
		Label(levelList.transform, "Title", "SoloLevels.Title");
		levelList.MainCanvas = canvas.GetComponent<RectTransform>();
		levelList.LevelListScrollRect = UI<ScrollRect>("LevelList", levelList.transform);
		levelList.LevelListContainer = UI<LevelVerticalLayout>("Content", levelList.LevelListScrollRect.transform).GetComponent<RectTransform>();
		// Three gem sprites and three colours, which line up by index.
		levelList.gemSprites = new Sprite[] { Sprite("gem_red"), Sprite("gem_blue"), Sprite("gem_green") };
		levelList.colors = new Color[] { Color.red, new Color(0.2f, 0.4f, 1f, 1f), Color.green };
		levelList.disabledGem = Sprite("gem_disabled");

		// Parent null: the button template stays outside the canvas and becomes a prefab.
		GameObject prefab = UI("LevelButton", null);
		prefab.AddComponent<Image>();
		prefab.AddComponent<Button>();
		prefab.AddComponent<PulseButtonAnimation>();
		// Rows 60 high: the twelve levels fit the screen until the list scrolls (UIVisible hides rows out of view).
		prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 60f);
		UIVisible visible = prefab.AddComponent<UIVisible>();
		visible.canvasRect = canvas.GetComponent<RectTransform>();
		visible.panel = levelList.LevelListContainer;
		// The GameLevelButton keeps its number text, gem, three stars and lock as children of the
		// template.
		GameLevelButton levelButton = prefab.AddComponent<GameLevelButton>();
		levelButton.LevelNumberText = UI<Text>("Number", prefab.transform);
		levelButton.GemImage = UI<Image>("Gem", prefab.transform);
		levelButton.Stars = new Image[] { UI<Image>("Star1", prefab.transform), UI<Image>("Star2", prefab.transform), UI<Image>("Star3", prefab.transform) };
		levelButton.LockObject = UI<Image>("Lock", prefab.transform).gameObject;
		// The template becomes a prefab only after all its children exist, so every copy has them.
		EngineHost.MakePrefab(prefab);
		levelList.PrefabGameLevelButton = levelButton;

		SinglePlayerLevelCompletion handler = new SinglePlayerLevelCompletion();
		// Index 1 of the achievement handlers; its all-levels, perfect and per-stage achievements
		// follow.
		handler.index = 1;
		handler.LManager = levelList;
		handler.AllLevelsCompleteAchievement = Achievement(new SinglePlayerLevelCompletion.TotalLevelCompletion(), "AllLevels");
		handler.AllLevelsPerfectCompleteAchievement = Achievement(new SinglePlayerLevelCompletion.TotalPerfectStageLevelCompletion(), "AllLevelsPerfect");
		handler.AllStageLevelsCompleteAchievement = new List<SinglePlayerLevelCompletion.TotalStageLevelCompletion>();
		// Three stage achievements, "Achievement.Stage1" to "Achievement.Stage3".
		for (int stage = 0; stage < 3; stage++)
		{
			handler.AllStageLevelsCompleteAchievement.Add(Achievement(new SinglePlayerLevelCompletion.TotalStageLevelCompletion(), "Stage" + (stage + 1)));
		}
		levelList.SinglePlayerAchievements = handler;

		// The buttons must exist before the loop below, because the loop only sees the children
		// already in the container.
		levelList.BuildSoloPlayPuzzleList();
		foreach (Transform child in levelList.LevelListContainer)
			Listen(child.GetComponent<Button>().onClick, levelList, "LoadPuzzle", child.GetComponent<GameLevelButton>());
		ListVisibilityManager visibility = levelList.LevelListScrollRect.gameObject.AddComponent<ListVisibilityManager>();
		visibility.canvasRect = visible.canvasRect;
		visibility.scrollPanel = levelList.LevelListContainer;
		// The true argument also collects UIVisible components on inactive children.
		SetField(visibility, "childList", levelList.LevelListContainer.GetComponentsInChildren<UIVisible>(true));
		return levelList;
	}

	static void PlaySolo(LevelManager levelList, SoloResultScreenManager result, CameraTarget tableView)
	{
		// Playing a solo level returns to the level list.
		PlaySoloLevelManager play = Screen<PlaySoloLevelManager>("PlaySolo", ScreenID.PlaySoloLevel, ScreenID.SoloGameLevels, true);
		Play(play, tableView);
		play.SoloPlayLevelManager = levelList;
		play.ResultScreenManager = result;
		play.LevelTextId = "Level ";
		// A hidden countdown object with a Number text.
		play.LevelStartDelayTimer = Countdown(play.transform);
		play.Timer = UI("Timer", play.transform);
		play.TimerText = UI<Text>("TimerText", play.Timer.transform);
		play.CurrentAchievementStatusImages = new Image[] { UI<Image>("Gem1", play.transform), UI<Image>("Gem2", play.transform), UI<Image>("Gem3", play.transform) };
		// Fill runs last, so the fields set above are not null and are left alone.
		Fill(play);
	}

	static SoloResultScreenManager SoloResult(LevelManager levelList, TimeAttackManager timeAttack)
	{
		// Both the won and the lost panel live under this one screen, which returns to the level
		// list.
		SoloResultScreenManager result = Screen<SoloResultScreenManager>("SoloResult", ScreenID.SoloResultScreen, ScreenID.SoloGameLevels, true);
		result.SoloPlayLevelManager = levelList;
		result.TimePlayManager = timeAttack;

		result.WinGameScreen = UI("Won", result.transform);
		Label(result.WinGameScreen.transform, "Title", "SoloResult.Won");
		result.WinScreenLevelInfo = UI<Text>("LevelInfo", result.WinGameScreen.transform);
		// The time text also gets a TimeTextAnimator that runs for 1 second.
		result.WinScreenCompletionTimeText = UI<Text>("Time", result.WinGameScreen.transform).gameObject.AddComponent<TimeTextAnimator>();
		result.WinScreenCompletionTimeText.AnimationTime = 1f;
		result.WinScreenGems = new GemResultAnimator[3];
		for (int i = 0; i < 3; i++)
			result.WinScreenGems[i] = UI<Image>("Gem" + (i + 1), result.WinGameScreen.transform).gameObject.AddComponent<GemResultAnimator>();
		result.WinParticles = UI("WinParticles", result.WinGameScreen.transform);
		Btn(result.WinGameScreen.transform, "Next", "SoloResult.Next", result, "OnNextClicked");
		Btn(result.WinGameScreen.transform, "Retry", "SoloResult.Retry", result, "OnRetryClicked");
		Btn(result.WinGameScreen.transform, "Levels", "SoloResult.Levels", result, "OnReturnClicked");

		// The lost panel offers only Retry and Levels, with no Next.
		result.LostGameScreen = UI("Lost", result.transform);
		Label(result.LostGameScreen.transform, "Title", "SoloResult.Lost");
		result.LostScreenLevelInfo = UI<Text>("LevelInfo", result.LostGameScreen.transform);
		Btn(result.LostGameScreen.transform, "Retry", "SoloResult.Retry", result, "OnRetryClicked");
		Btn(result.LostGameScreen.transform, "Levels", "SoloResult.Levels", result, "OnReturnClicked");
		// Fill comes after all the assignments, so it only fills what is still null.
		return Fill(result);
	}

	static TimeAttackManager TimeAttack(GameLevels levels, CameraTarget tableView)
	{
		// Time attack returns to the main menu and uses its own card grid prefab.
		TimeAttackManager timeAttack = Screen<TimeAttackManager>("TimeAttack", ScreenID.TimeAttackGame, ScreenID.mainmenu, true);
		Play(timeAttack, tableView);
		timeAttack.overrideCardGridPrefab = CardGridPrefab("TimeAttackCardGrid");
		timeAttack.LevelContainer = levels;
		timeAttack.GameTime = 60f;
		// One limit and one bonus per puzzle size that the kept puzzles hold (3 to 5 tiles).
		timeAttack.LevelLimits = new List<int> { 0, 5, 10 };
		timeAttack.BonusSeconds = new List<int> { 5, 10, 15 };
		timeAttack.StartSolveCount = 3;
		timeAttack.PerfectionPointMultiplier = 2;
		timeAttack.LevelCompletionPoints = 1;
		timeAttack.LevelCompletionPointScale = 0.5f;
		timeAttack.LevelStartDelayTimer = Countdown(timeAttack.transform);

		timeAttack.PlayUI = UI("PlayUI", timeAttack.transform);
		Transform playUI = timeAttack.PlayUI.transform;
		Label(playUI, "TimeLabel", "TimeAttack.Time");
		timeAttack.RemainingTimeText = ScoreText(playUI, "RemainingTime");
		Label(playUI, "ScoreLabel", "TimeAttack.Score");
		timeAttack.CurrentScoreText = ScoreText(playUI, "Score");
		Label(playUI, "HighScoreLabel", "TimeAttack.HighScore");
		timeAttack.HighScoreText = ScoreText(playUI, "HighScore");
		timeAttack.CompletionMessageText = UI<Text>("CompletionMessage", playUI);
		timeAttack.PerfectCompletionMessageText = Label(playUI, "PerfectMessage", "TimeAttack.Perfect");
		timeAttack.BonusTimeText = UI<Text>("BonusTime", playUI);
		// The three messages start hidden.
		timeAttack.CompletionMessageText.gameObject.SetActive(false);
		timeAttack.PerfectCompletionMessageText.gameObject.SetActive(false);
		timeAttack.BonusTimeText.gameObject.SetActive(false);

		timeAttack.ResultPage = UI("ResultPage", timeAttack.transform);
		Transform resultPage = timeAttack.ResultPage.transform;
		Label(resultPage, "Title", "TimeAttack.TimeUp");
		Label(resultPage, "ScoreLabel", "TimeAttack.Score");
		timeAttack.HighScoreResultText = UI<Text>("Score", resultPage);
		Label(resultPage, "PuzzlesLabel", "TimeAttack.Puzzles");
		timeAttack.LevelResultText = UI<Text>("Puzzles", resultPage);
		// PlayAgain calls StartGame directly.
		Btn(resultPage, "PlayAgain", "TimeAttack.PlayAgain", timeAttack, "StartGame");
		timeAttack.ResultPage.SetActive(false);

		TimeAttackManager.TimeAttackAchievementHandler handler = new TimeAttackManager.TimeAttackAchievementHandler();
		// Index 2 of the achievement handlers; each threshold gets loca ids such as
		// "Achievement.Points20" or "Achievement.TimeAttackPuzzles5".
		handler.index = 2;
		handler.PointsAchieved = new List<TimeAttackManager.TimeAttackAchievementHandler.PointsReachedAchievement>();
		foreach (int points in new int[] { 20, 100 })
		{
			var a = Achievement(new TimeAttackManager.TimeAttackAchievementHandler.PointsReachedAchievement(), "Points" + points);
			a.PointsReachedThreshold = points;
			handler.PointsAchieved.Add(a);
		}
		handler.StreaksAchieved = new List<TimeAttackManager.TimeAttackAchievementHandler.PerfectStreakAchievement>();
		var streak = Achievement(new TimeAttackManager.TimeAttackAchievementHandler.PerfectStreakAchievement(), "Streak3");
		streak.StreakThreshold = 3;
		handler.StreaksAchieved.Add(streak);
		handler.PuzzlesAchieved = new List<TimeAttackManager.TimeAttackAchievementHandler.PuzzlesCompleteAchievement>();
		foreach (int count in new int[] { 5, 15 })
		{
			var a = Achievement(new TimeAttackManager.TimeAttackAchievementHandler.PuzzlesCompleteAchievement(), "TimeAttackPuzzles" + count);
			a.CompletedThreshold = count;
			handler.PuzzlesAchieved.Add(a);
		}
		timeAttack.TimeAttackAchievements = handler;
		return Fill(timeAttack);
	}

	static Text ScoreText(Transform parent, string name)
	{
		Text text = UI<Text>(name, parent);
		SimpleButtonAnimation animation = text.gameObject.AddComponent<SimpleButtonAnimation>();
		// A scale animation from 1 to 1.2 over 0.15 seconds, set to reverse at its end and not to
		// start when the object is enabled.
		animation.AnimationType = SimpleButtonAnimation.BAnimationType.Scale;
		animation.StartPosition = Vector3.one;
		animation.EndPosition = new Vector3(1.2f, 1.2f, 1.2f);
		animation.AnimationTime = 0.15f;
		animation.ReverseOnEnd = true;
		animation.AnimateOnEnable = false;
		return text;
	}

	/// <summary>
	/// The multiplayer screens; the network issues drive them.
	/// </summary>
	static void Multiplayer(CameraTarget tableView)
	{
		MultiplayerMenu login = Screen<MultiplayerMenu>("MultiplayerMenu", ScreenID.multiplayer, ScreenID.mainmenu, true);
		login.FieldPanel = UI("FieldPanel", login.transform).GetComponent<RectTransform>();
		// The user name must be 3 to 16 characters long, and its pattern allows only lowercase
		// letters, digits and underscores; the key must be 0 to 32 characters long, with an empty
		// pattern.
		login.fields = new MultiplayerMenu.Field[] {
			InputRow(login.FieldPanel, "UserName", login, "OnUsernameFieldChange", 3, 16, "^[a-z0-9_]+$"),
			InputRow(login.FieldPanel, "Key", login, "OnKeyFieldChange", 0, 32, "") };
		login.ProfileImageMgr = ProfileImages(login.FieldPanel);
		// The create button has no loca label; CreateAccountText, the label with no loca id,
		// carries its text.
		login.CreateAccountButton = Btn(login.transform, "CreateAccount", null, login, "CallGameJoin");
		login.CreateAccountText = Label(login.CreateAccountButton.transform, "Label", null);
		login.btnNextLogin = Btn(login.transform, "NextLogin", "MultiplayerMenu.NextLogin", login, "SendForm").gameObject;
		Btn(login.transform, "Recover", "MultiplayerMenu.Recover", login, "SwitchToAccountRecover");
		login.NetMsgCreateNameTaken = "MultiplayerMenu.CreateNameTaken";
		login.NetMsgLoginWrongCredentials = "MultiplayerMenu.LoginWrongCredentials";
		login.NetMsgLoginFailed = "MultiplayerMenu.LoginFailed";
		login.ValidCheckSprite = Sprite("valid");
		login.InvalidCheckSprite = Sprite("invalid");
		Fill(login);

		// The game list is created before the mode screen because the mode screen needs it; the
		// game list returns to the mode choice.
		MultiplayerGame games = Screen<MultiplayerGame>("MultiplayerGame", ScreenID.multiplayerGame, ScreenID.multiplayerChooseMode, true);
		MultiplayerModeChooseScreen mode = Screen<MultiplayerModeChooseScreen>("MultiplayerMode", ScreenID.multiplayerChooseMode, ScreenID.mainmenu, true);
		mode.MpGameManager = games;
		Label(mode.transform, "Title", "MultiplayerMode.Title");
		// OnModeCLick receives true for friends and false for ranked.
		Btn(mode.transform, "Friends", "MultiplayerMode.Friends", mode, "OnModeCLick", true);
		Btn(mode.transform, "Ranked", "MultiplayerMode.Ranked", mode, "OnModeCLick", false);

		MultiplayerHighScoreMenu ladder = Screen<MultiplayerHighScoreMenu>("MultiplayerLadder", ScreenID.multiplayerLadder, ScreenID.multiplayerGame, true);
		// RankListUpdate receives true for up and false for down.
		ladder.UpButton = Btn(ladder.transform, "Up", "MultiplayerLadder.Up", ladder, "RankListUpdate", true);
		ladder.DownButton = Btn(ladder.transform, "Down", "MultiplayerLadder.Down", ladder, "RankListUpdate", false);
		GameObject rankItem = UI("RankItem", null);
		// The rank item is filled before MakePrefab, so every copy carries the filled children.
		Fill(rankItem.AddComponent<RankItem>());
		EngineHost.MakePrefab(rankItem);
		ladder.prefabMultiplayerRankItem = rankItem;
		Fill(ladder);

		// The play screen is created before the match screen, which keeps a reference to it.
		MultiplayerPlayMatch playMatch = Screen<MultiplayerPlayMatch>("MultiplayerPlay", ScreenID.multiplayerPlay, ScreenID.multiplayerGame, true);
		Play(playMatch, tableView);
		Fill(playMatch);

		MultiplayerMatchManager match = Screen<MultiplayerMatchManager>("MultiplayerMatch", ScreenID.multiplayerMatch, ScreenID.multiplayerGame, true);
		match.PlayMatchScreen = playMatch;
		// The play button passes 0 to OnMatchSelected.
		match.PlayButton = Btn(match.transform, "Play", "MultiplayerMatch.Play", match, "OnMatchSelected", 0);
		match.MatchInfos = new MatchManager[5];
		for (int i = 0; i < match.MatchInfos.Length; i++)
		{
			// Five rounds, each with a status gem that scales from 1 to 1.4 over 0.3 seconds up
			// and 0.3 seconds down, with one spin.
			MatchManager round = match.MatchInfos[i] = UI<MatchManager>("Round" + (i + 1), match.transform);
			round.PlayerStatusGem = UI<Image>("PlayerStatusGem", round.transform);
			MpGemAnimation gem = round.PlayerStatusGem.gameObject.AddComponent<MpGemAnimation>();
			gem.startScale = 1f;
			gem.endScale = 1.4f;
			gem.AnimationUpTime = gem.AnimationDownTime = 0.3f;
			gem.GemAnimationSpins = 1;
			round.PlayerNotification = UI<PulseButtonAnimation>("PlayerNotification", round.transform);
			round.OpponentNotification = UI<PulseButtonAnimation>("OpponentNotification", round.transform);
			Fill(round);
		}

		games.MatchHandler = match;
		games.HighScoreHandler = ladder;
		games.gamesScrollRect = UI<ScrollRect>("Games", games.transform);
		games.GameUI = games.gamesScrollRect.transform;
		games.rankedGamesParent = UI("RankedGames", games.GameUI).GetComponent<RectTransform>();
		games.friendGamesParent = UI("FriendGames", games.GameUI).GetComponent<RectTransform>();
		games.FriendListUI = UI("FriendList", games.transform).transform;
		games.friendListParent = UI("Friends", games.FriendListUI).GetComponent<RectTransform>();
		Btn(games.FriendListUI, "AddFriend", "MultiplayerGame.AddFriend", games, "AddFriendPopup");
		// One button object is stored in two fields.
		games.buttonNewGame = games.NewDuelButton = Btn(games.transform, "NewGame", "MultiplayerGame.NewGame", games, "StartNewGame");
		games.buttonHighScoreList = Btn(games.transform, "HighScore", "MultiplayerGame.HighScore", games, "HighScoreScreen");
		games.FriendListButton = Btn(games.transform, "FriendListButton", "MultiplayerGame.Friends", games, "OpenFriendList");
		games.FriendListButton.gameObject.AddComponent<PulseButtonAnimation>();
		Btn(games.transform, "Refresh", "MultiplayerGame.Refresh", games, "RefreshGameList");
		games.Points = new List<GameObject> { UI<Image>("Point1", games.transform).gameObject, UI<Image>("Point2", games.transform).gameObject, UI<Image>("Point3", games.transform).gameObject };
		// The three points start hidden.
		foreach (GameObject point in games.Points)
			point.SetActive(false);
		games.prefabGameStatus = GameStatusPrefab();
		games.prefabFriend = FriendPrefab();
		games.CreateGameFailedAlreadyPresent = "MultiplayerGame.CreateGameFailedAlreadyPresent";
		games.DelMatchConfirmationMsg = "MultiplayerGame.DelMatchConfirmation";
		Fill(games);

		MultiplayerDifficultyChooseScreen difficulty = Screen<MultiplayerDifficultyChooseScreen>("MultiplayerDifficulty", ScreenID.multiplayerDifficulty, ScreenID.multiplayerGame, true);
		difficulty.MpGameManager = games;
		// OnModeCLick receives the level as an int, from 1 to 3.
		for (int level = 1; level <= 3; level++)
			Btn(difficulty.transform, "Level" + level, "MultiplayerDifficulty.Level" + level, difficulty, "OnModeCLick", level);
		Btn(difficulty.transform, "Ranks", "MultiplayerDifficulty.Ranks", difficulty, "GoRank");
		Fill(difficulty);

		// The key screen returns nowhere and has no return button, so OnDoneClicked is its only
		// way out.
		MultiplayerAccountKey key = Screen<MultiplayerAccountKey>("MultiplayerAccountKey", ScreenID.multiplayerAccountKey, ScreenID.undef, false);
		Label(key.transform, "Title", "MultiplayerAccountKey.Title");
		Btn(key.transform, "Done", "MultiplayerAccountKey.Done", key, "OnDoneClicked");
		Fill(key);

		// Account recovery returns to the multiplayer login screen.
		MultiplayerAccountRecovery recovery = Screen<MultiplayerAccountRecovery>("MultiplayerAccountRecovery", ScreenID.multiplayerAccountRecovery, ScreenID.multiplayer, true);
		Label(recovery.transform, "Title", "MultiplayerAccountRecovery.Title");
		recovery.KeyInputField = UI<InputField>("KeyInput", recovery.transform);
		Listen(recovery.KeyInputField.onValueChanged, recovery, "OnKeyFieldChanged");
		recovery.RecoverButton = Btn(recovery.transform, "Recover", "MultiplayerAccountRecovery.Recover", recovery, "OnRecoverClicked");

		MultiplayerFirstStart firstStart = Screen<MultiplayerFirstStart>("MultiplayerFirstStart", ScreenID.multiplayerFirstStart, ScreenID.undef, false);
		Label(firstStart.transform, "Text", "MultiplayerFirstStart.Text");
		Btn(firstStart.transform, "Continue", "MultiplayerFirstStart.Continue", firstStart, "OnContinuePressed");
	}

	static MultiplayerMenu.Field InputRow(RectTransform parent, string name, MultiplayerMenu menu, string onChange, int minLength, int maxLength, string regEx)
	{
		MultiplayerMenu.Field field = new MultiplayerMenu.Field();
		// The panel holds a label, an input, a validity image and a default label, with loca ids
		// such as "MultiplayerMenu.UserName" and "MultiplayerMenu.UserNameDefault".
		field.panel = UI(name, parent).GetComponent<RectTransform>();
		Label(field.panel, "Label", "MultiplayerMenu." + name);
		GameObject input = UI("Text", field.panel);
		field.inputText = input.AddComponent<Text>();
		// The Text and the InputField share one object; every change to the value calls the named
		// method on the menu.
		Listen(input.AddComponent<InputField>().onValueChanged, menu, onChange);
		UI<Image>("Validity", field.panel);
		Label(field.panel, "Default", "MultiplayerMenu." + name + "Default");
		field.minLength = minLength;
		field.maxLength = maxLength;
		field.regEx = regEx;
		return field;
	}

	static ProfileImageSelector ProfileImages(Transform parent)
	{
		ProfileImageSelector selector = UI<ProfileImageSelector>("ProfileImage", parent);
		// Four profile sprites; the arrows call OnNavArrorClicked with false for previous and true
		// for next.
		selector.ProfileSprites = new Sprite[] { Sprite("profile0"), Sprite("profile1"), Sprite("profile2"), Sprite("profile3") };
		selector.ProfileImage = UI<Image>("Image", selector.transform);
		Btn(selector.transform, "Previous", "ProfileImage.Previous", selector, "OnNavArrorClicked", false);
		Btn(selector.transform, "Next", "ProfileImage.Next", selector, "OnNavArrorClicked", true);
		return selector;
	}

	static MultiplayerGameStatus GameStatusPrefab()
	{
		GameObject row = UI("GameStatus", null);
		row.AddComponent<Image>();
		row.AddComponent<LayoutElement>();
		MultiplayerGameStatus status = row.AddComponent<MultiplayerGameStatus>();
		// Clicking anywhere on the row calls DoMatchReward on its status component.
		Listen(row.AddComponent<Button>().onClick, status, "DoMatchReward");
		status.PulseAnimator = row.AddComponent<PulseButtonAnimation>();
		status.ImageMgr = ProfileImages(row.transform);
		status.IconBackground = UI<Image>("IconBackground", row.transform).gameObject;
		status.LevelIndicator = new List<GameObject> { UI<Image>("Level1", row.transform).gameObject, UI<Image>("Level2", row.transform).gameObject, UI<Image>("Level3", row.transform).gameObject };
		// Five round-state images, Round1 to Round5.
		status.RoundsStates = new Image[5];
		for (int i = 0; i < status.RoundsStates.Length; i++)
			status.RoundsStates[i] = UI<Image>("Round" + (i + 1), row.transform);
		status.WinSprite = Sprite("win");
		status.LostSprite = Sprite("lost");
		status.DrawSprite = Sprite("draw");
		status.UnplayedSprite = Sprite("unplayed");
		status.WaitForOpponent = "MultiplayerGameStatus.WaitForOpponent";
		status.MatchLostResultIcon = UI<Image>("MatchLostResultIcon", row.transform).gameObject;
		// The opponent's part, hidden while the row waits for one.
		status.OpponentInfo = UI<Image>("OpponentInfo", row.transform).gameObject;
		status.OpponentIcon = UI<Image>("OpponentIcon", status.OpponentInfo.transform);
		status.OpponentNameText = UI<Text>("OpponentNameText", status.OpponentInfo.transform);
		status.OpponentTimeText = UI<Text>("OpponentTimeText", status.OpponentInfo.transform);
		// ListParent is skipped, so Fill leaves it unset instead of creating a child for it.
		Fill(status, "ListParent");
		EngineHost.MakePrefab(row);
		return status;
	}

	static MultiplayerFriend FriendPrefab()
	{
		GameObject row = UI("Friend", null);
		// The friend row has accept, duel and remove buttons, plus a waiting text with a loca id.
		MultiplayerFriend friend = row.AddComponent<MultiplayerFriend>();
		friend.ProfileImageMgr = ProfileImages(row.transform);
		friend.AcceptFriendShipButton = Btn(row.transform, "Accept", "MultiplayerFriend.Accept", friend, "OnAcceptFriendShip");
		friend.DuelFriendButton = Btn(row.transform, "Duel", "MultiplayerFriend.Duel", friend, "OnDuelFriend");
		Btn(row.transform, "Remove", "MultiplayerFriend.Remove", friend, "OnRemoveFriend");
		friend.WaitingForAcceptText = Label(row.transform, "WaitingForAcceptText", "MultiplayerFriend.Waiting");
		Fill(friend);
		EngineHost.MakePrefab(row);
		return friend;
	}

	#endregion

	#region scene parts

	static Camera Camera3D(string name)
	{
		GameObject go = new GameObject(name);
		// At (0, 20, 4) with a 90-degree turn about x, the camera looks straight down; screen up
		// points along +z.
		go.transform.position = new Vector3(0f, 20f, 4f);
		go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		// An orthographic size of 7 shows 14 units of the table from top to bottom, centred on x 0
		// and z 4.
		cam.orthographicSize = 7f;
		return cam;
	}

	/// <summary>
	/// The play screens show the table through the camera target and zoom in on show.
	/// </summary>
	static void Play(IScreen screen, CameraTarget tableView)
	{
		// Every play screen shares the one TableView target.
		screen.camTarget = tableView;
		screen.ZoomInOnShow = true;
	}

	static GameObject Countdown(Transform parent)
	{
		GameObject countdown = UI("Countdown", parent);
		UI<Text>("Number", countdown.transform);
		// Hidden until a screen turns it on.
		countdown.SetActive(false);
		return countdown;
	}

	static CardGrid CardGridPrefab(string name)
	{
		CardGrid grid = new GameObject(name).AddComponent<CardGrid>();
		// The grid's animation time and maximum delay are both 0.3 seconds.
		grid.animationTime = 0.3f;
		grid.maxDelay = 0.3f;
		EngineHost.MakePrefab(grid.gameObject);
		return grid;
	}

	static void Sounds(Game game)
	{
		// GetFields returns the public fields; each field of type AudioClip gets a clip named
		// after the field.
		foreach (FieldInfo field in typeof(Game).GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
				field.SetValue(game, new AudioClip(field.Name));
		}
		// The arrays are set separately, because their type is AudioClip[], which the check above
		// does not match.
		game.lvlsSwipeSounds = new AudioClip[] { new AudioClip("lvlsSwipe") };
		game.lvlStartSounds = new AudioClip[] { new AudioClip("lvlStart") };
	}

	static PopupAnimation Popup()
	{
		PopupAnimation popup = UI<PopupAnimation>("AchievementPopup", canvas);
		popup.HiddenPosition = new Vector3(0f, 400f, 0f);
		popup.VisiblePosition = new Vector3(0f, 250f, 0f);
		// The popup starts at its hidden position, 150 units above the visible one.
		popup.GetComponent<RectTransform>().anchoredPosition = popup.HiddenPosition;
		Label(popup.transform, "Text", "AchievementPopup.Text");
		return popup;
	}

	/// <summary>
	/// Each button of the window closes it, then tells the handler.
	/// </summary>
	static void MessageWindow()
	{
		GameObject window = UI("MessageWindow", canvas);
		MessageWindowHandler handler = window.AddComponent<MessageWindowHandler>();
		handler.HeaderText = UI<Text>("Header", window.transform);
		handler.MessageText = UI<Text>("Message", window.transform);
		handler.MessageInput = UI<InputField>("Input", window.transform);
		handler.MessageInputPlaceholder = UI<Text>("Placeholder", handler.MessageInput.transform);
		// The out arguments write each button's label straight into the handler's text fields;
		// Single and Yes both call OnOkClicked.
		handler.SingleButton = WindowButton(handler, "SingleButton", "OnOkClicked", out handler.SingleButtonText);
		handler.YesButton = WindowButton(handler, "YesButton", "OnOkClicked", out handler.YesButtonText);
		handler.NoButton = WindowButton(handler, "NoButton", "OnCancelClicked", out handler.NoButtonText);
		Fill(handler);
	}

	static GameObject WindowButton(MessageWindowHandler handler, string name, string method, out Text label)
	{
		// Btn adds SetActive(false) on the window first, and Listen adds the handler method after
		// it, so the window is already inactive when the handler runs.
		Button button = Btn(handler.transform, name, null, handler.gameObject, "SetActive", false);
		Listen(button.onClick, handler, method);
		label = Label(button.transform, "Label", null);
		return button.gameObject;
	}

	static T Achievement<T>(T achievement, string name) where T : AchievementManager.Achievement
	{
		// For example, the name "Streak3" gives "Achievement.Streak3" and
		// "Achievement.Streak3Description".
		achievement.TitleLocaId = "Achievement." + name;
		achievement.DescriptionLocaId = "Achievement." + name + "Description";
		return achievement;
	}

	static Sprite Sprite(string name)
	{
		Sprite sprite = new Sprite();
		// The name is all the sprite carries.
		sprite.name = name;
		return sprite;
	}

	#endregion

	#region building blocks

	/// <summary>
	/// A screen object under the canvas, hidden, with the overlay fade; it is added to Game.screens.
	/// </summary>
	public static T Screen<T>(string name, ScreenID id, ScreenID returnId, bool hasReturnButton) where T : IScreen
	{
		// The screen object is deactivated before the component is added, so the engine calls its
		// Awake and OnEnable only when the screen is shown, after id, ReturnId and overlay are
		// set.
		GameObject go = UI(name, canvas);
		go.SetActive(false);
		T screen = go.AddComponent<T>();
		screen.id = id;
		screen.ReturnId = returnId;
		screen.HasReturnButton = hasReturnButton;
		screen.overlay = overlay;
		// Adds the screen to Game's list, which is the same list as the static screens field.
		screens.Add(screen);
		return screen;
	}

	/// <summary>
	/// A UI object (with a RectTransform) under parent.
	/// </summary>
	public static GameObject UI(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		// A null parent leaves the object at the root, as the prefab templates need; false keeps
		// its local position.
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T UI<T>(string name, Transform parent) where T : Component
	{
		return UI(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A text; with a loca id, LocaText fills it.
	/// </summary>
	public static Text Label(Transform parent, string name, string locaId)
	{
		Text text = UI<Text>(name, parent);
		// Without a loca id, the code that owns the text has to fill it.
		if (locaId != null)
			text.gameObject.AddComponent<LocaText>().id = locaId;
		return text;
	}

	/// <summary>
	/// A button with an optional label and an optional listener (method with an optional argument).
	/// </summary>
	public static Button Btn(Transform parent, string name, string locaId, Object target, string method, object argument = null)
	{
		Button button = UI<Button>(name, parent);
		// A null loca id means no label child; a null target means no listener.
		if (locaId != null)
			Label(button.transform, "Label", locaId);
		if (target != null)
			Listen(button.onClick, target, method, argument);
		return button;
	}

	/// <summary>
	/// A button that shrinks while it is pressed.
	/// </summary>
	static Button Pressable(Button button)
	{
		// sNormal is scale 1 and sPressed is scale 0.9.
		ScaleButtonAnimation scale = button.gameObject.AddComponent<ScaleButtonAnimation>();
		scale.sNormal = Vector3.one;
		scale.sPressed = new Vector3(0.9f, 0.9f, 0.9f);
		return button;
	}

	public static void Listen(UnityEventBase unityEvent, Object target, string method, object argument = null)
	{
		// Only a null argument selects the overload without an argument, so false and 0 are boxed
		// and still passed on: Btn(..., "OnModeCLick", false) calls OnModeCLick(false).
		if (argument == null)
			unityEvent.AddPersistentListener(target, method);
		else
			unityEvent.AddPersistentListener(target, method, argument);
	}

	/// <summary>
	/// The scene's values for the UI fields that a component left unset: a child object named after
	/// the field (Text, Image, Button, InputField, Toggle, ScrollRect, PulseButtonAnimation,
	/// ProfileImageSelector, GameObject, RectTransform, Transform), and the loca id "Class.Field" for
	/// each *LocaId string.
	/// </summary>
	public static T Fill<T>(T component, params string[] skip) where T : Component
	{
		// Components of these types are added to a new child named after the field.
		Type[] uiTypes = { typeof(Text), typeof(Image), typeof(Button), typeof(InputField), typeof(Toggle), typeof(ScrollRect), typeof(PulseButtonAnimation) };
		// The fields come from EngineHost.SerializedFields, not from GetFields.
		foreach (FieldInfo field in EngineHost.SerializedFields(component.GetType()))
		{
			// The engine's own base classes keep their defaults.
			if (field.DeclaringType.Assembly == typeof(Object).Assembly || Array.IndexOf(skip, field.Name) >= 0 || field.GetValue(component) != null)
				continue;
			Type type = field.FieldType;
			if (type == typeof(string) && field.Name.EndsWith("LocaId"))
				field.SetValue(component, component.GetType().Name + "." + field.Name.Substring(0, field.Name.Length - 6));
			else if (type == typeof(GameObject))
				field.SetValue(component, UI(field.Name, component.transform));
			else if (type == typeof(RectTransform) || type == typeof(Transform))
				field.SetValue(component, UI(field.Name, component.transform).transform);
			else if (type == typeof(ProfileImageSelector))
				field.SetValue(component, ProfileImages(component.transform));
			else if (Array.IndexOf(uiTypes, type) >= 0)
				field.SetValue(component, UI(field.Name, component.transform).AddComponent(type));
		}
		return component;
	}

	public static void SetField(object target, string name, object value)
	{
		// Looks up the field by name on the runtime type through Host.FindField, then writes it by
		// reflection.
		Host.FindField(target.GetType(), name).SetValue(target, value);
	}

	#endregion
}
