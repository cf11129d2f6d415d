/*
 * Hands out random puzzles from four pools, one for each solution size from 3 to 6 tiles, and
 * swaps the shown puzzle. Each pool has an unused list and a used list, and a drawn puzzle moves
 * from unused to used. An exhausted unused list is swapped with its used list, so puzzles repeat
 * only after the whole pool has been drawn. ShowRandomPuzzle hides the current puzzle, and Update
 * shows the next one once the hiding puzzle reports its spawn finished. Puzzle-end events are
 * forwarded to the total-solved achievement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevels : MonoBehaviour {
    public static GameLevels myRef;
    public Puzzle CurrentPuzzle;

    [SerializeField]
    List<CardDatabase.RawPuzzleData> UnusedPuzzlesRawData;
    List<CardDatabase.RawPuzzleData> UsedPuzzlesRawData;

    [SerializeField]
    bool CollectPuzzles;
    Puzzle nextPuzzle;
    bool spawnNext = false;
	
    //achievement
    public CombinedSolvedPuzzlesAchievement CompletionAchievement;

    void Awake()
    {
        myRef = this;

        //register at update event
        Puzzle.OnGeneralPuzzleEnd += OnPuzzleCompletion;

        //reset position array on tile list
        foreach (var tRawData in UnusedPuzzlesRawData)
        {
            foreach (var tList in tRawData.rawPuzzles)
            {
                foreach (var t in tList.tPositions)
                {
                    //rebuild cache
                    t.Rebuild();
                }
            }
        }
        // One empty used list per pool keeps the used and unused lists index-aligned.
        UsedPuzzlesRawData = new List<CardDatabase.RawPuzzleData>();
        for (int k = 0; k < UnusedPuzzlesRawData.Count; k++)
        {
            UsedPuzzlesRawData.Add(new CardDatabase.RawPuzzleData());
        }
    }

    /// <summary>
    /// The event is static, so the handler must be removed here or it would keep calling this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        //deregister puzzle completion event
        Puzzle.OnGeneralPuzzleEnd -= OnPuzzleCompletion;
    }

    void OnPuzzleCompletion(Puzzle pCompleted)
    {
        CompletionAchievement.OnPuzzleCompletion(pCompleted);
    }

    public Puzzle GetRandomPuzzle(int tSolveCount)
    {
        // Pools are indexed by solve count minus 3, so a count of 5 uses index 2; only counts 3 to
        // 6 map onto the four pools.
        var tPuzzle = UnusedPuzzlesRawData[tSolveCount - 3];
        if (tPuzzle.rawPuzzles.Count == 0)
        {
            //reset unused data
            UnusedPuzzlesRawData[tSolveCount - 3] = UsedPuzzlesRawData[tSolveCount - 3];
            UsedPuzzlesRawData[tSolveCount - 3] = tPuzzle;
            tPuzzle = UnusedPuzzlesRawData[tSolveCount - 3];
        }

        var tRand = Random.Range(0, tPuzzle.rawPuzzles.Count);
        Puzzle nPuzzle = new Puzzle(tPuzzle.rawPuzzles[tRand], true, true); //fixed value       

        //add to used list, remove from unused list
        UsedPuzzlesRawData[tSolveCount - 3].rawPuzzles.Add(tPuzzle.rawPuzzles[tRand]);
        tPuzzle.rawPuzzles.RemoveAt(tRand);

        return nPuzzle;
    }

    public Puzzle ShowRandomPuzzle(int tSolveCount)
    {
        nextPuzzle = GetRandomPuzzle(tSolveCount);

        if (CurrentPuzzle == null)
        {
            CurrentPuzzle = nextPuzzle;
            CurrentPuzzle.ShowPuzzle();
        }
        else
        {
            // The drawn puzzle waits until Update sees the hiding puzzle report HasFinishedSpawn.
            CurrentPuzzle.HidePuzzle();
            spawnNext = true;
        }

        return nextPuzzle;
    }

    void OnDisable()
    {
        // A pending swap is dropped, so after re-enabling, the old puzzle stays current and the
        // drawn one is not shown.
        spawnNext = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Set in the inspector to rebuild the pools once, on the next frame.
        if (CollectPuzzles)
        {
            //clear flag
            CollectPuzzles = false;
            //collect
            BuildPuzzleLists();
        }
        if (spawnNext && CurrentPuzzle.HasFinishedSpawn)
        {
            //reset flag
            spawnNext = false;
            //spawn next
            CurrentPuzzle = nextPuzzle;
            CurrentPuzzle.ShowPuzzle();
        }
    }

    /// <summary>
    /// Keeps only the card ids listed in CData.txt and sorts them into four pools of 3 to 6 tiles.
    /// Both lists are replaced, which resets the history of used puzzles.
    /// </summary>
    void BuildPuzzleLists()
    {
        var tConfig = PuzzleListEditor.LoadConfigFromFile(Application.dataPath + "/CData.txt");
        var tyList = CardDatabase.LoadRawData(Application.dataPath + "/GCARDS");

        var validList = new List<CardDatabase.TileList>();
        foreach (var tData in tConfig)
        {
            // Only the configured card ids are kept, in config order.
            validList.Add(tyList[tData.GCardId]);
        }
        tyList.Clear();

        UnusedPuzzlesRawData = new List<CardDatabase.RawPuzzleData>();
        UsedPuzzlesRawData = new List<CardDatabase.RawPuzzleData>();
        for (int i = 0; i < 4; i++)
        {
            UnusedPuzzlesRawData.Add(GetPuzzles(i + 3, validList));
            UsedPuzzlesRawData.Add(new CardDatabase.RawPuzzleData());
        }
    }

    CardDatabase.RawPuzzleData GetPuzzles(int solveTCount, ICollection<CardDatabase.TileList> puzzlePool, int maxCount = int.MaxValue)
    {
        CardDatabase.RawPuzzleData rList = new CardDatabase.RawPuzzleData();
        foreach (var t in puzzlePool)
        {
            // Keeps only tile lists whose position count equals the requested size; maxCount caps
            // how many are taken.
            if (t.tPositions.Length != solveTCount)
                continue;
            rList.AddPuzzle(t);

            if (rList.rawPuzzles.Count >= maxCount)
                break;
        }

        return rList;
    }
}
