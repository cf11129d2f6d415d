using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen that owns the level buttons under LevelListContainer; a button's sibling index is treated
/// as its Id and its position in the unlock order.
/// </summary>
public class LevelManager : IScreen {
	
	//----------------------------------------
	// Fields
	//----------------------------------------

	public GameLevelButton PrefabGameLevelButton;		// The button(-prefab)  that will be instantiated for level-selection
	public RectTransform MainCanvas;					// The main canvas transform for scrolling etc.
	
	public SinglePlayerLevelCompletion SinglePlayerAchievements;
	public ScrollRect LevelListScrollRect;				// The scroll rect component for scrolling
	public RectTransform LevelListContainer;			// The list container (content of scroll rect)
	
	public Sprite[] gemSprites;							// The gem-colors for level buttons
	public Color[] colors;								// The colors for stars
	public Sprite disabledGem;							// The disabled level button
	
	public GameLevelButton CurrentActivePuzzleButton {get; private set;}	// The current level button that was clicked
	
	public bool DebugUnlockAll;							// Debug Variable that unlocks all levels right from the start
	public bool BuildPuzzleList;
	//----------------------------------------
	// Variables
	//----------------------------------------

	private bool isInit;								// Flag that marks the level list as initalized
	
	private int lastActivated;
	private float CanvasHeight;
							// The current height of the canvas (right now uses overlay canvas scaled with screen-height)
	private float anchorOffset;
	
	//----------------------------------------
	// Methods
	//----------------------------------------

	//on awake -> init the puzzle list
	public override void OnAwake () {
		
		// In build mode the buttons are created later by OnShow, so there is nothing to read yet.
		if (BuildPuzzleList) {
			return;
		}
		
		if (!isInit) {
			// The starting anchored Y is captured once, before any scrolling, because
			// CenterButtonList subtracts it from the scrollable height.
			anchorOffset = LevelListContainer.anchoredPosition.y;
			
			InitSoloPlayPuzzleList();
			isInit = true;
		}
	}
	

	//on level-manager show -> center the button list
	void OnShow() {
		
		// In build mode the buttons are built on the first show only.
		if (BuildPuzzleList) {
			if (!isInit)
				BuildSoloPlayPuzzleList();
			isInit = true;
			return;
		}
		CanvasHeight = MainCanvas.rect.height;
		// Centers on the level after the last unlocked one; CenterButtonList clamps it, so a value
		// past the end lands on the last button.
		CenterButtonList(lastActivated+1);
		
	}
	
	
	//Get the number of completed levels in the target stage
	public int GetNumberOfLevelsCompleted (int stage) {
		
		int nComplete = 0;
		// Every child must carry a GameLevelButton with a PuzzleRef, or GetComponent returns null
		// and this throws.
		foreach (Transform child in LevelListContainer) {
			
			GameLevelButton GLC = child.GetComponent<GameLevelButton>();
			
			if (stage == GLC.PuzzleRef.GemRewardType) {
				// A cStage above zero counts as completed.
				if (GLC.cStage > 0) {
					nComplete++;
				}
			}
			
		}
		
		return nComplete;
		
	}
	
	//Get the number of completed levels with perfect scores in the target stage
	public int GetNumberOfPerfectLevels (int stage) {
		
		int nComplete = 0;
		foreach (Transform child in LevelListContainer) {
			
			GameLevelButton GLC = child.GetComponent<GameLevelButton>();
			
			if (stage == GLC.PuzzleRef.GemRewardType) {
					// Only a cStage of 3 counts as perfect.
					if (GLC.cStage == 3) {
					nComplete++;
				}
			}
			
		}
		
		return nComplete;
		
	}
	
	//Get the number of levels in the target stage
	public int GetRangeOfLevelStage (int stage) {
		
		int nLevels = 0;
		foreach (Transform child in LevelListContainer) {
			
			GameLevelButton GLC = child.GetComponent<GameLevelButton>();
			
			if (stage == GLC.PuzzleRef.GemRewardType) {
				nLevels++;
			}
			
		}
		
		return nLevels;
	}
	
	
	//on show -> stop scrolling and center the list
	public override void Show() {
		base.Show();
		// Clearing the velocity first keeps leftover inertia from moving the list after it is
		// centered.
		LevelListScrollRect.velocity = Vector2.zero;
		OnShow();
	}
	
	public GameLevelButton GetNextPuzzleButton(GameLevelButton GlveleButton) {
		// This assumes Id equals the sibling index; the last button has no next one and gives
		// null.
		if (GlveleButton != null && GlveleButton.Id != LevelListContainer.transform.childCount-1 ) {
			return LevelListContainer.transform.GetChild(GlveleButton.Id + 1).GetComponent<GameLevelButton>();
		} else {
			return null;
		}
	}
	
	
	//on list moved -> play sound
	public void OnListMoved() {
		// Stopping first keeps repeated swipes from stacking the same sound.
		Game.StopSounds();
		Game.PlaySound(SoundType.lvlSelectionSwipe);
	}
	
	
	
	//----------------------------------------
	// Get Levellist from GameState for Single Play
	//----------------------------------------
	
	
	//GetCompleteList from GameState -> Iterate through all level buttons and set activation states -> just jump
	//into each button and pull fresh data from GameState
	void InitSoloPlayPuzzleList() {

		// Entry i holds the score of level i, so Count is the number of levels finished in order.
		List<int> ScorePuzzles = GameState.SinglePlayerCompletePuzzles;
		
		for (int i = 0; i < LevelListContainer.transform.childCount; i++) {
			
			Transform child = LevelListContainer.transform.GetChild(i);
			GameLevelButton GLC = child.GetComponent<GameLevelButton>();
			
			// Every button is reset to locked first so no state from an earlier pass remains.
			GLC.UpdateInfo(0, false);
			
			if (DebugUnlockAll) {
				GLC.UpdateInfo(0, true);
			} else if (i == ScorePuzzles.Count) {
				
				GLC.UpdateInfo(0, true);
				GLC.Pulse(true);
				
			} else if (i > ScorePuzzles.Count) {
				
				GLC.UpdateInfo(0, false);
				
			} else {
				
				// Levels before Count are finished and show their stored score.
				GLC.UpdateInfo(ScorePuzzles[i], true);
				
			} 
		}
		
		// Example: with 4 finished levels, index 4 is the one unlocked and OnShow centers on index
		// 5.
		lastActivated = ScorePuzzles.Count;
		
	}
	
	
	public void BuildSoloPlayPuzzleList() {
		
		List<CardDatabase.TileList> tileLists = CardDatabase.LoadRawData(Application.dataPath + "/GCARDS");
		
		
		List<SoloPlayPuzzle> SoloPuzzles = LevelEditorManager.LoadSinglePlayerLevelsFromFile(Application.dataPath + "/PData",tileLists);

		for (int i = 0; i < SoloPuzzles.Count; i++) {
			SoloPlayPuzzle PuzzleRef = SoloPuzzles[i];
			
			// The button name and the Id passed to Init both use i, so Id stays equal to the
			// sibling index.
			GameObject NewPuzzleButton = GameObject.Instantiate(PrefabGameLevelButton.gameObject);
			NewPuzzleButton.name = string.Format("Button Level: {0}",i);
			NewPuzzleButton.transform.SetParent(LevelListContainer.transform,false);
			GameLevelButton GLC = NewPuzzleButton.GetComponent<GameLevelButton>();
			
			// GemRewardType indexes gemSprites and colors, so both arrays need an entry for every
			// stage used.
			GLC.Init(PuzzleRef,gemSprites[PuzzleRef.GemRewardType],colors[PuzzleRef.GemRewardType], i, 0, true);
			
		}
		
		Destroy(PrefabGameLevelButton);
		
	}
	
	//----------------------------------------
	// Select and place levels
	//----------------------------------------
	
	//enable next level button -> find next in hierarchy and enable it
	public void EnableNextPuzzle () {
		
		// Pulse is called before the null check, so CurrentActivePuzzleButton has to be set by
		// LoadPuzzle first.
		CurrentActivePuzzleButton.Pulse(false);

		CurrentActivePuzzleButton = GetNextPuzzleButton(CurrentActivePuzzleButton);
		
		
		if (CurrentActivePuzzleButton == null) 
			return;
		
		// Moving on to a level that is already unlocked leaves lastActivated and the pulse
		// unchanged.
		if (!CurrentActivePuzzleButton.isUnlocked) {
			lastActivated = CurrentActivePuzzleButton.Id;
			CurrentActivePuzzleButton.isUnlocked = true;
			CurrentActivePuzzleButton.Pulse(true);
		}
		
	}
	
	
	//Load Puzzle -> Load the puzzle, reset it, and go for it 
	public void LoadPuzzle (GameLevelButton caller) {
		
		// A click on a locked level does nothing.
		if (!caller.isUnlocked) {
			return;
		}

		CurrentActivePuzzleButton = caller;
		// The puzzle is reset before the play screen is requested, so the level always starts
		// fresh.
		CurrentActivePuzzleButton.PuzzleRef.ResetPuzzle();
		
		Game.SetNextScreen(ScreenID.PlaySoloLevel);
		
		
		
	}
	
	//return
	public override void Return() {
		StopAllCoroutines();
		
		CurrentActivePuzzleButton = null;
		base.Return();
	}
	
	
	
	//----------------------------------------
	// UI jiggle
	//----------------------------------------
	
	//center the puzzle-list by setting the normalized scroll-position.
	private void CenterButtonList (int childPos) {
		
		// Keeps the index within 0..childCount-1.
		childPos = Mathf.Clamp(childPos ,0 ,LevelListContainer.transform.childCount-1);

		RectTransform Button = LevelListContainer.transform.GetChild(childPos).GetComponent<RectTransform>();
		
		float ListHeight = LevelListContainer.GetComponent<RectTransform>().rect.height;
		
		
		
		// lPos is the button's depth as a share of the scrollable height, which is the list height
		// minus the visible canvas height and the starting offset.
		float lPos = (-Button.localPosition.y) / (ListHeight - CanvasHeight - anchorOffset );
		
		
		// verticalNormalizedPosition counts 1 as the top, so the share is inverted, then shifted
		// by half a screen and one button height to bring the button toward the middle, and
		// clamped to 0..1.
		LevelListScrollRect.verticalNormalizedPosition = Mathf.Clamp( 1f - lPos - ((lPos)/CanvasHeight) + (CanvasHeight / ListHeight)/2f + (Button.rect.height / ListHeight)  ,0f,1f );
	
	}

	
	public override void OnClick(string _id) {

		Game.PlaySound(SoundType.button);
	}
	
	//----------------------------------------
	
	
}
