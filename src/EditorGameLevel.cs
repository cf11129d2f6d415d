/*
 * One row of the level editor list: it holds an XMLEditorGameLevel in exportableData, keeps it in
 * step with the row's toggles and input fields, and shows whether a puzzle is assigned (green) or
 * not (red). Init loads saved values into both the widgets and exportableData, and the change
 * handlers then write each edit straight back. SetPuzzle swaps the puzzle ids. Insert, add, watch
 * and delete actions go through Handler, which owns the container whose sibling order is the level
 * order.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Object = System.Object;
using UnityEngine.UI;

public class EditorGameLevel : MonoBehaviour
{
    public LevelEditorManager Handler;

    public Toggle RotateToggle;
    public Toggle FlipToggle;
    public InputField GemField;
    public InputField MaxTimeField;
    public InputField Stage2Field;
    public InputField Stage3Field;
    public Image Background;

    public Text Index;
    public Text PuzzleID;

    /// <summary>
    /// Set by Init, so that Awake returns early and keeps the values Init copied instead of
    /// resetting them to defaults.
    /// </summary>
    bool init = false;

    /// <summary>
    /// Each row has its own instance, and LevelEditorManager.SaveConfigToFile collects these
    /// objects in row order and serializes them.
    /// </summary>
    public EditorGameLevel.XMLEditorGameLevel exportableData = new EditorGameLevel.XMLEditorGameLevel();

    // Use this for initialization
    void Awake()
    {
        if(init)
            return;

        // Defaults for a row with no data: flags from the toggles, every number 0, and -1 for both
        // puzzle ids, which marks the row as having no puzzle and explains the red background.
        exportableData.CanRotate = RotateToggle.isOn;

        exportableData.CanFlip = FlipToggle.isOn;

        exportableData.GemRewarded = 0;

        exportableData.MaxCompletionTime = 0;

        exportableData.Stage2TimeThreshold = 0;

        exportableData.Stage3TimeThreshold = 0;

        exportableData.GameCardId = -1;

        exportableData.GameCardSolutionId = -1;

        Background.color = Color.red;
    }

    public void Init(EditorGameLevel.XMLEditorGameLevel data, LevelEditorManager handler)
    {

        init = true;

        RotateToggle.isOn = data.CanRotate;
        FlipToggle.isOn = data.CanFlip;
        GemField.text = data.GemRewarded.ToString();
        MaxTimeField.text = data.MaxCompletionTime.ToString();
        Stage2Field.text = data.Stage2TimeThreshold.ToString();
        Stage3Field.text = data.Stage3TimeThreshold.ToString();

        Handler = handler;

        // Fields are copied one by one, so this row's data stays a separate object from data; a
        // row inserted from another row can be edited without changing the original.
        exportableData.CanRotate = data.CanRotate;

        exportableData.CanFlip = data.CanFlip;

        exportableData.GemRewarded = data.GemRewarded;

        exportableData.MaxCompletionTime = data.MaxCompletionTime;

        exportableData.Stage2TimeThreshold = data.Stage2TimeThreshold;

        exportableData.Stage3TimeThreshold = data.Stage3TimeThreshold;

        exportableData.GameCardId = data.GameCardId;

        exportableData.GameCardSolutionId = data.GameCardSolutionId;

        // The label shows the tile count and the position in the editor's card lists, for example
        // "T: 4 - C: 3" for the fourth entry of the 4-tile list. A pair not found there leaves the
        // text unchanged.
        PuzzleListEditor.EditorPuzzleData edData = PuzzleListEditor.GetEditorInfo(data.GameCardId, data.GameCardSolutionId);
        if (edData != null)
        {
            PuzzleID.text = string.Format("T: {0} - C: {1}", edData.TCount, edData.cardIndex);
        }

        if (exportableData.GameCardId < 0)
        {
            Background.color = Color.red;
        }
        else
        {
            Background.color = Color.green;
        }

        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // The level number is the zero-based sibling index, so it must be refreshed after rows are
        // inserted or removed; LevelEditorManager.UpdateVisualList does this for every row.
        Index.text = string.Format("lvl: {0}", transform.GetSiblingIndex());
    }

    public void OnRotateChanged(bool value)
    {
        exportableData.CanRotate = value;
    }

    public void OnFlipChanged(bool value)
    {
        exportableData.CanFlip = value;
    }

    public void OnGemRewardedChanged(String value)
    {
        // An empty field keeps the previous value, and text that is not a whole number makes
        // Convert.ToInt32 throw, which also leaves it unchanged. The three time handlers below
        // follow the same rule.
        if(String.IsNullOrEmpty(value))
        {
            return;
        }

        exportableData.GemRewarded = Convert.ToInt32(value);
    }

    public void OnMaxCompletionChanged(String value)
    {
        if (String.IsNullOrEmpty(value))
        {
            return;
        }

        exportableData.MaxCompletionTime = Convert.ToInt32(value);
    }

    public void OnStage2TimeChanged(String value)
    {
        if (String.IsNullOrEmpty(value))
        {
            return;
        }

        exportableData.Stage2TimeThreshold = Convert.ToInt32(value);
    }

    public void OnStage3TimeChanged(String value)
    {
        if (String.IsNullOrEmpty(value))
        {
            return;
        }

        exportableData.Stage3TimeThreshold = Convert.ToInt32(value);
    }

    public bool HasPuzzleData(PuzzleListEditor.PuzzleData pData)
    {
        // Both ids must match, so the same card with another solution index counts as a different
        // puzzle.
        if (pData.GCardId == exportableData.GameCardId && pData.GCardTListId == exportableData.GameCardSolutionId)
        {
            return true;
        }
        return false;
    }

    public void SetPuzzle(PuzzleListEditor.PuzzleData pData)
    {
        // Null clears the assignment: both ids go back to -1 as in Awake, and the row turns red
        // with an empty label.
        if (pData == null)
        {
            exportableData.GameCardId = -1;
            exportableData.GameCardSolutionId = -1;
            Background.color = Color.red;
            PuzzleID.text = string.Empty;
            return;
        }

        exportableData.GameCardId = pData.GCardId;
        exportableData.GameCardSolutionId = pData.GCardTListId;

        if (exportableData.GameCardId < 0)
        {
            Background.color = Color.red;
        }
        else
        {
            Background.color = Color.green;
        }
        
        PuzzleListEditor.EditorPuzzleData edData = PuzzleListEditor.GetEditorInfo(pData.GCardId, pData.GCardTListId);
        if (edData != null)
        {
            PuzzleID.text = string.Format("T: {0} - C: {1}", edData.TCount, edData.cardIndex);
        }
    }

    public void AddCurrentPuzzle()
    {
        Handler.AddCurrentPuzzleToGameLevel(this);
    }

    public void InsertNewPuzzle()
    {
        // The new row lands directly below this one with a copy of its settings, and its copied
        // puzzle is then cleared.
        EditorGameLevel newLvl = Handler.InsertNew(this);
        newLvl.SetPuzzle(null);
    }

    public void Delete()
    {
        // Destroy takes effect only at the end of the frame, so the row is hidden and detached
        // first; otherwise UpdateVisualList would still count it and the later rows would keep
        // their old numbers.
        gameObject.SetActive(false);
        transform.SetParent(null);
        Destroy(gameObject);
        Handler.UpdateVisualList();
    }

    public void WatchPuzzle()
    {
        if (exportableData.GameCardId < 0)
        {
            PuzzleListEditor.ShowMessage("This level does not have a puzzle!");
            return;
        }
        Handler.WatchGameLevel(this);
    }

    /// <summary>
    /// The per-level record that XmlSerializer writes to and reads from the levels file, one
    /// element per public field; a GameCardId of -1 means no puzzle.
    /// </summary>
    public class XMLEditorGameLevel
    {
        public bool           CanRotate;
        public bool           CanFlip;
        public Int32          GemRewarded;
        public Int32          MaxCompletionTime;
        public Int32          Stage2TimeThreshold;
        public Int32          Stage3TimeThreshold;
        public Int32          GameCardId;               // this references the index in the collection that was used to store all the cards from the gCards file
        public Int32          GameCardSolutionId;       // this references the index in the GameCards pSolutions collection. 

    }
}
