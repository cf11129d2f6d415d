using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level button of the solo level list: its puzzle, gem, stars (cStage) and lock. The scene
/// wires the button's click to LevelManager.LoadPuzzle with this button.
/// </summary>
public class GameLevelButton : MonoBehaviour
{
	public SoloPlayPuzzle PuzzleRef;
	public int Id;						// The level index, equal to the sibling index in the list
	public int cStage;					// The best result: 0 none, 1..3 stars
	public bool isUnlocked;
	public Sprite lSprite;				// The gem of the level's stage
	public int LastStage { get; private set; }	// The result of the last completion

	public GameObject LockObject;		// Shown while locked
	public Image[] Stars;				// The three stars, coloured by stage
	public Image GemImage;
	public Text LevelNumberText;

	public void Init(SoloPlayPuzzle puzzle, Sprite gem, Color color, int id, int stage, bool unlocked)
	{
		PuzzleRef = puzzle;
		lSprite = gem;
		Id = id;
		foreach (Image star in Stars)
		{
			star.color = color;
		}
		UpdateInfo(stage, unlocked);
	}

	bool pulsing;

	// LevelManager unlocks the next level by setting isUnlocked while the list is hidden; the pulse,
	// which stops while the list is hidden, starts again as it shows.
	void OnEnable()
	{
		UpdateInfo(cStage, isUnlocked);
		if (pulsing)
			Pulse(true);
	}

	public void UpdateInfo(int stage, bool unlocked)
	{
		cStage = stage;
		isUnlocked = unlocked;
		LockObject.SetActive(!unlocked);
		GemImage.sprite = lSprite;
		GemImage.gameObject.SetActive(unlocked);
		LevelNumberText.text = (Id + 1).ToString();
		for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].gameObject.SetActive(unlocked && i < cStage);
		}
	}

	public void SetCompletionStage(int stage)
	{
		LastStage = stage;
		UpdateInfo(Mathf.Max(cStage, stage), isUnlocked);
	}

	public void Pulse(bool val)
	{
		pulsing = val;
		GetComponent<PulseButtonAnimation>().Pulse(val);
	}
}
