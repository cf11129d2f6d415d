using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static GameScene;

/// <summary>
/// The editor tools' scenes: the card generator, the puzzle list editor and the level editor (the
/// puzzle list editor with the level rows beside it). Their inspector buttons are set with the
/// host's set command; their UI buttons call the methods that the code offers for them.
/// </summary>
public static class ToolScenes
{
	/// <summary>
	/// The tiles that the tools make the cards from.
	/// </summary>
	public static readonly int[] TileIds = { 2, 3, 5, 6, 7, 8 };

	public static void Generator()
	{
		Tile[] all = Tiles.Build();
		CardTreeGenerator generator = new GameObject("CardTreeGenerator").AddComponent<CardTreeGenerator>();
		generator.tiles = new Tile[TileIds.Length];
		for (int i = 0; i < TileIds.Length; i++)
			generator.tiles[i] = all[TileIds[i] - 1];
		// The shipped cards: 3 to 5 tiles within 5 x 5 cells, filling at least 90% of their bounds.
		generator.maxSize = 5;
		generator.maxTile = 5;
		generator.maxSpecialTiles = 2;
		generator.maxEasyTiles = 1;
		generator.MinAreaPercentage = 90;
	}

	public static void PuzzleEditor()
	{
		PuzzleList(UI("Canvas", null).transform);
	}

	public static void LevelEditor()
	{
		Transform canvas = UI("Canvas", null).transform;
		PuzzleListEditor puzzles = PuzzleList(canvas);

		LevelEditorManager levels = UI<LevelEditorManager>("LevelEditor", canvas);
		levels.EditorPuzzleManager = puzzles;
		levels.MyCanvasRect = canvas.GetComponent<RectTransform>();
		levels.MyLevelHolderRect = UI<ScrollRect>("LevelList", levels.transform).GetComponent<RectTransform>();
		levels.LevelContainer = UI("Levels", levels.MyLevelHolderRect).GetComponent<RectTransform>();
		Btn(levels.transform, "Append", null, levels, "OnAppendNew");
		Btn(levels.transform, "LoadLevels", null, levels, "LoadFromConfig");
		Btn(levels.transform, "SaveLevels", null, levels, "SaveConfigToFile");

		// One row per level: the puzzle's mark (red without one, green with), its settings and its
		// buttons.
		GameObject row = UI("Level", null);
		EditorGameLevel level = row.AddComponent<EditorGameLevel>();
		level.Background = UI<Image>("Background", row.transform);
		level.Index = UI<Text>("Index", row.transform);
		level.PuzzleID = UI<Text>("PuzzleID", row.transform);
		level.RotateToggle = UI<Toggle>("Rotate", row.transform);
		Listen(level.RotateToggle.onValueChanged, level, "OnRotateChanged");
		level.FlipToggle = UI<Toggle>("Flip", row.transform);
		Listen(level.FlipToggle.onValueChanged, level, "OnFlipChanged");
		level.GemField = Field(row.transform, "Gems", level, "OnGemRewardedChanged");
		level.MaxTimeField = Field(row.transform, "MaxTime", level, "OnMaxCompletionChanged");
		level.Stage2Field = Field(row.transform, "Stage2", level, "OnStage2TimeChanged");
		level.Stage3Field = Field(row.transform, "Stage3", level, "OnStage3TimeChanged");
		foreach (string method in new string[] { "AddCurrentPuzzle", "InsertNewPuzzle", "Delete", "WatchPuzzle" })
			Btn(row.transform, method, null, level, method);
		EngineHost.MakePrefab(row);
		levels.EGLevelPrefab = row;
	}

	/// <summary>
	/// The puzzle list editor with its texts, buttons, filters and message popup, the card grid that
	/// it shows the puzzles on, and the tiles (still: nothing moves them here).
	/// </summary>
	static PuzzleListEditor PuzzleList(Transform canvas)
	{
		foreach (Tile tile in Tiles.Build())
			tile.GetComponent<TileMover>().enabled = false;

		GameLogic logic = new GameObject("GameLogic").AddComponent<GameLogic>();
		logic.prefabCardGrid = new GameObject("CardGrid").AddComponent<CardGrid>().gameObject;
		logic.prefabCardGrid.GetComponent<CardGrid>().animationTime = 0.3f;
		EngineHost.MakePrefab(logic.prefabCardGrid);
		for (int i = 0; i < logic.cardSquares.Length; i++)
		{
			logic.cardSquares[i] = new GameObject("Square" + i);
			EngineHost.MakePrefab(logic.cardSquares[i]);
		}

		PuzzleListEditor editor = UI<PuzzleListEditor>("PuzzleListEditor", canvas);
		SetField(editor, "LoadCardsOnStart", true);
		editor.currentCardText = UI<Text>("CurrentCard", editor.transform);
		editor.currentCardStatus = UI<Text>("CardStatus", editor.transform);
		editor.currentActiveListCountText = UI<Text>("CardCount", editor.transform);
		// A button per tile count of the shipped cards (a count without cards fails in the code).
		for (int count = 3; count <= 5; count++)
			Btn(editor.transform, "Tiles" + count, null, editor, "ViewTileCountCards", count);
		Btn(editor.transform, "Previous", null, editor, "Previous");
		Btn(editor.transform, "Next", null, editor, "Next");
		// The field's text shows in its Text, which the editor reads.
		InputField number = UI<InputField>("CardNumber", editor.transform);
		editor.InputFieldSelectCardNumber = UI<Text>("Text", number.transform);
		Listen(number.onValueChanged, editor.InputFieldSelectCardNumber, "set_text");
		Listen(number.onValueChanged, editor, "OnInputTextChanged");
		number.onEndEdit.AddListener(delegate { editor.SelectCardNumberFromInputText(); });
		Btn(editor.transform, "Keep", null, editor, "SetExportCurrentViewCard", true);
		Btn(editor.transform, "Ignore", null, editor, "SetExportCurrentViewCard", false);
		Btn(editor.transform, "KeepAll", null, editor, "SetExportCurrentFilteredSelection", true);
		Btn(editor.transform, "IgnoreAll", null, editor, "SetExportCurrentFilteredSelection", false);
		Btn(editor.transform, "SavePuzzles", null, editor, "SaveConfigToFile");

		// The filters: a button per tile (white off, green include, red exclude), the minimum area.
		TileFilterManager tileFilter = UI<TileFilterManager>("TileFilter", canvas);
		tileFilter.tFilters = new TileFilterButton[TileIds.Length];
		for (int i = 0; i < TileIds.Length; i++)
		{
			Button button = Btn(tileFilter.transform, "Tile" + TileIds[i], null, null, null);
			TileFilterButton filter = button.gameObject.AddComponent<TileFilterButton>();
			filter.TileId = TileIds[i];
			filter.bImage = button.gameObject.AddComponent<Image>();
			filter.bText = UI<Text>("Label", button.transform);
			filter.bText.text = "tile " + TileIds[i];
			Listen(button.onClick, filter, "OnClicked");
			tileFilter.tFilters[i] = filter;
		}
		Btn(tileFilter.transform, "ResetFilters", null, tileFilter, "ResetFilters");
		AreaFilter area = UI<AreaFilter>("AreaFilter", canvas);
		area.IsActiveToggle = UI<Toggle>("AreaOn", area.transform);
		area.SolutionCountInputField = UI<InputField>("MinArea", area.transform);
		SolutionFilter solutions = UI<SolutionFilter>("SolutionFilter", canvas);
		solutions.IsActiveToggle = UI<Toggle>("SolutionsOn", solutions.transform);
		solutions.SolutionCountInputField = UI<InputField>("MinSolutions", solutions.transform);
		Btn(canvas, "ApplyFilters", null, editor, "ApplyFiltersToCurrentSelection");

		editor.MessagePopup = UI("MessagePopup", canvas);
		UI<Text>("Message", editor.MessagePopup.transform);
		Btn(editor.MessagePopup.transform, "Close", null, editor.MessagePopup, "SetActive", false);
		editor.MessagePopup.SetActive(false);
		return editor;
	}

	/// <summary>
	/// An input field whose edits reach the method.
	/// </summary>
	static InputField Field(Transform parent, string name, Object target, string method)
	{
		InputField field = UI<InputField>(name, parent);
		Listen(field.onValueChanged, target, method);
		return field;
	}
}
