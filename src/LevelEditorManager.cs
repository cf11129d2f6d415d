/*
 * Loads the level list from the PData file under the data path at Start and builds one
 * EditorGameLevel row per saved level under LevelContainer, in file order. Rows call back here to
 * insert rows, to take the puzzle being viewed in PuzzleListEditor, or to view their own puzzle.
 * SaveConfigToFile writes the rows' exportableData back in sibling order, so reordering children
 * reorders levels. The static loader turns the same file format into SoloPlayPuzzle objects for
 * play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LevelEditorManager : MonoBehaviour
{

    public RectTransform LevelContainer;

    public RectTransform MyCanvasRect;
    public RectTransform MyLevelHolderRect;

    public PuzzleListEditor EditorPuzzleManager;

    public GameObject EGLevelPrefab;

    /// <summary>
    /// Set in Start; LoadFromConfig and SaveConfigToFile both use it, so they must not run before
    /// Start.
    /// </summary>
    private String filePath = "";

    List<EditorGameLevel.XMLEditorGameLevel> eLevels;

    // Use this for initialization
    void Start()
    {
        filePath = Application.dataPath + "/PData";

        LoadFromConfig();
    }


    public static List<SoloPlayPuzzle> LoadSinglePlayerLevelsFromFile(string fPath, IList<CardDatabase.TileList> tileLists)
    {
        // A missing file is logged and gives an empty list, so callers get an empty list rather
        // than null.
        if (!File.Exists(fPath))
        {
            Debug.LogError(string.Format("file \"{0}\" does not exist", fPath));
            return new List<SoloPlayPuzzle>();
        }

        List<SoloPlayPuzzle> lvls = new List<SoloPlayPuzzle>();

        XmlSerializer serializer = new XmlSerializer(typeof (List<EditorGameLevel.XMLEditorGameLevel>));
        FileStream fileStream = new FileStream(fPath, FileMode.Open);
        List<EditorGameLevel.XMLEditorGameLevel> exLevels;
        try
        {
            exLevels = serializer.Deserialize(fileStream) as List<EditorGameLevel.XMLEditorGameLevel>;
        }
        finally
        {
            fileStream.Close();
        }
        SoloPlayPuzzle soloPlayPuz = null;
        foreach (EditorGameLevel.XMLEditorGameLevel gLevel in exLevels)
        {
            // GameCardId is used as a direct index. A level still holding -1, meaning no puzzle,
            // is left out.
            if (gLevel.GameCardId < 0)
                continue;
            // GameCardId must be a valid index into tileLists.
            CardDatabase.TileList tlist = tileLists[gLevel.GameCardId];
            // Stage3 is passed before Stage2, and the gem count is lowered by one: a level saved
            // with GemRewarded 3 passes 2.
            soloPlayPuz = new SoloPlayPuzzle(tlist, gLevel.CanRotate, gLevel.CanFlip, gLevel.Stage3TimeThreshold,
                gLevel.Stage2TimeThreshold, gLevel.MaxCompletionTime, gLevel.GemRewarded-1);
            lvls.Add(soloPlayPuz);
        }

        return lvls;
    }

    /// <summary>
    /// Returns true when either record is null or any of the six settings differs. Puzzle ids are
    /// not compared, so two levels with different puzzles but equal settings give false.
    /// </summary>
    private static bool checkProperties(EditorGameLevel.XMLEditorGameLevel xlevel1, EditorGameLevel.XMLEditorGameLevel xlevel2)
    {

        if (xlevel1 == null || xlevel2 == null)
        {
            return true;
        }

        if (xlevel1.MaxCompletionTime != xlevel2.MaxCompletionTime)
        {
            return true;
        }

        if (xlevel1.GemRewarded != xlevel2.GemRewarded)
        {
            return true;
        }

        if (xlevel1.Stage2TimeThreshold != xlevel2.Stage2TimeThreshold)
        {
            return true;
        }

        if (xlevel1.Stage3TimeThreshold != xlevel2.Stage3TimeThreshold)
        {
            return true;
        }

        if (xlevel1.CanFlip != xlevel2.CanFlip)
        {
            return true;
        }

        if (xlevel1.CanRotate != xlevel2.CanRotate)
        {
            return true;
        }

        return false;
    }

    public void LoadFromConfig()
    {

        // A missing file only shows a message, and the rows already on screen are kept.
        if (!File.Exists(filePath))
        {
            PuzzleListEditor.ShowMessage("Could not open Levels File");
            return;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(List<EditorGameLevel.XMLEditorGameLevel>));
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        try
        {
            eLevels = serializer.Deserialize(fileStream) as List<EditorGameLevel.XMLEditorGameLevel>;
        }
        finally
        {
            fileStream.Close();
        }

        // Old rows are destroyed before the loaded ones are added, so loading replaces the list
        // instead of extending it.
        foreach (RectTransform rectTransform in LevelContainer)
        {
            Object.Destroy(rectTransform.gameObject);
        }

        foreach (EditorGameLevel.XMLEditorGameLevel xmlLevel in eLevels)
        {
            // An index of -1 appends, so the file order becomes the row order.
            InsertNew(xmlLevel, -1);
        }
    }

    public void SaveConfigToFile()
    {
        eLevels = new List<EditorGameLevel.XMLEditorGameLevel>();

        // Sibling order becomes the level order in the saved file, and each row's own
        // exportableData object is stored.
        for (int i = 0; i < LevelContainer.childCount; i++)
        {
            eLevels.Add(LevelContainer.GetChild(i).GetComponent<EditorGameLevel>().exportableData);
        }

        // FileMode.CreateNew throws when the file exists, so the old file is deleted first.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }


        XmlSerializer serializer = new XmlSerializer(typeof(List<EditorGameLevel.XMLEditorGameLevel>));
        FileStream fileStream = new FileStream(filePath, FileMode.CreateNew);
        serializer.Serialize(fileStream, eLevels);
        
        fileStream.Flush();
        fileStream.Close();

        PuzzleListEditor.ShowMessage(string.Format("saved level config: \n{0}",filePath));
    }

    public void UpdateVisualList()
    {

        foreach (RectTransform rectTransform in LevelContainer)
        {
            rectTransform.GetComponent<EditorGameLevel>().UpdateInfo();
        }
    }


    public void OnAppendNew()
    {
        // The new row takes the prefab component's exportableData values, then SetPuzzle(null)
        // sets both ids to -1.
        EditorGameLevel createdEGLevel = InsertNew();
        createdEGLevel.SetPuzzle(null);
    }

    public EditorGameLevel InsertNew()
    {

        return InsertNew(EGLevelPrefab.GetComponent<EditorGameLevel>().exportableData, -1);
    }

    public EditorGameLevel InsertNew(EditorGameLevel Caller)
    {
        // Places the copy right below the caller: a caller at index 2 gives a new row at 3, and
        // the rows after it move down by one.
        return InsertNew(Caller.exportableData, Caller.transform.GetSiblingIndex()+1);
    }

    public EditorGameLevel InsertNew(EditorGameLevel.XMLEditorGameLevel CallerData, int index)
    {

        GameObject createdEGLevelObject = Instantiate(EGLevelPrefab);
        UIVisible uivisible = createdEGLevelObject.GetComponent<UIVisible>();
        if (uivisible != null)
        {
            uivisible.canvasRect = MyCanvasRect;
            uivisible.panel = MyLevelHolderRect;
        }
        // With worldPositionStays false the prefab keeps its local layout values under the
        // container.
        createdEGLevelObject.transform.SetParent(LevelContainer,false);

        if (index >= 0)
        {
            createdEGLevelObject.transform.SetSiblingIndex(index);
        }

        EditorGameLevel createdEGLevel = createdEGLevelObject.GetComponent<EditorGameLevel>();

        // Init copies the values into the row; SetPuzzle then re-applies the same ids to set
        // colour and label, and UpdateVisualList renumbers because the insert shifted the rows
        // after it.
        createdEGLevel.Init(CallerData, this);

        PuzzleListEditor.PuzzleData currPData = new PuzzleListEditor.PuzzleData(CallerData.GameCardId, CallerData.GameCardSolutionId);

        createdEGLevel.SetPuzzle(currPData);
        UpdateVisualList();

        return createdEGLevel;
    }

    public void AddCurrentPuzzleToGameLevel(EditorGameLevel Caller)
    {

        // All rows are checked, the caller included, and the message gives the zero-based position
        // of the row that already has the puzzle. With nothing viewed the result is -1 and
        // SetPuzzle(null) clears the caller's puzzle.
        int existingPosInLvl = HasPuzzleInList(EditorPuzzleManager.currentViewedPuzzle);
        
        if (existingPosInLvl >= 0)
        {
            PuzzleListEditor.ShowMessage("Puzzle already contained in list, position: "+existingPosInLvl);
            return;
        }

        Caller.SetPuzzle(EditorPuzzleManager.currentViewedPuzzle);
    }

    public int HasPuzzleInList(PuzzleListEditor.PuzzleData pData)
    {
        if (pData == null)
        {
            return -1;
        }

        // Returns the first match in sibling order.
        foreach (RectTransform rectTransform in LevelContainer)
        {
            EditorGameLevel gLevel = rectTransform.gameObject.GetComponent<EditorGameLevel>();
            if (gLevel.HasPuzzleData(pData))
            {
                return rectTransform.GetSiblingIndex();
            }
        }

        return -1;

    }

    public void WatchGameLevel(EditorGameLevel eGLevel)
    {
        EditorPuzzleManager.ViewPuzzle(eGLevel.exportableData.GameCardId, eGLevel.exportableData.GameCardSolutionId);
    }
}
