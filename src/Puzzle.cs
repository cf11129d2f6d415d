/*
 * Models one tile puzzle. The solution tiles define a card grid, and a copy of them becomes the
 * player's solution, spawned beside the card with layouts that may be randomly rotated or flipped.
 * ShowPuzzle(true) builds the copy, the grid and the layout, and it must come before any tile
 * change, since OnTilePropertyChanged counts moves and rechecks the whole layout against that
 * grid. A valid layout sets Completed, which records the time since StartLevelTimer, raises the
 * completed-level count, stops movement and raises the static and instance end events. HidePuzzle
 * tears the board down again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using uniNetwork.NetworkPackets.RequestPackets;
using uniNetwork.NetworkPackets;
using uniNetwork;

[Serializable]
public class Puzzle
{

    //BOARD OPTIONS
    public bool TileRandomRotationOnSpawn;
    public bool TileRandomFlipOnSpawn;

    /// <summary>
    /// Set by StartLevelTimer; both CurrentTime and CompletionTime are measured from it.
    /// </summary>
    float startTime;

    public CardTile[] OriginalSolutionTiles;
    public CardTile[] CurrentPlayerSolution;

    /// <summary>
    /// Card shape indexed [x][y], where true cells belong to the card. PlayPuzzle builds it from
    /// the solution tiles.
    /// </summary>
    bool[][] grid;

    bool timerStart = false;

    bool completed = false;


    public delegate void PCompleteDelegate(Puzzle pCompleted);
    public static event PCompleteDelegate OnGeneralPuzzleEnd;
    public event PCompleteDelegate OnEndPuzzle;

    public bool Completed
    {
        get
        {
            return this.completed;
        }

        // Setting true when already true skips the time and the level count, but still stops
        // movement and raises the events again. Setting false only clears the flag.
        private set
        {
            if (value == true)
            {
                if (value != this.completed)
                {
                    this.CompletionTime = Time.realtimeSinceStartup - startTime;
                    this.completed = value;

                    GameState.SetGameLevelsStatus(GameState.GameLevelsCompleted + 1);
                }
                MovementHandler.SetMovement(false);
                TriggerEvents();
            }

            this.completed = value;
        }
    }
    /// <summary>
    /// Reads 0 until StartLevelTimer runs, and after that the seconds since it ran.
    /// </summary>
    public float CurrentTime
    {
        get
        {
            if (timerStart)
                return Time.realtimeSinceStartup - startTime;
            return 0;
        }
    }
    public float CompletionTime { get; private set; }
    public int CurrentMoves { get; private set; }
    /// <summary>
    /// Perfect means completed with as many counted moves as the puzzle has tiles, for example 5
    /// moves for 5 tiles.
    /// </summary>
    public bool PerfectCompletion
    {
        get
        {
            if (!Completed)
            {
                return false;
            }

            if (CurrentMoves == OriginalSolutionTiles.Length)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// False while any solution tile's mover is still playing its spawn animation.
    /// </summary>
    public bool HasFinishedSpawn
    {
        get
        {
            foreach(CardTile ctile in OriginalSolutionTiles)
            {
                TileMover tilem = ctile.TileRef.gameObject.GetComponent<TileMover>();
                if (tilem.AnimatingSpawn)
                {
                    return false;
                }
            }

            return true;
        }

    }

    public bool IsActive { get; protected set; }

    

    public Puzzle(CardDatabase.TileList tList, bool allowRandRot, bool allowRandFlip)
    {
        TileRandomRotationOnSpawn = allowRandRot;
        TileRandomFlipOnSpawn = allowRandFlip;
        OriginalSolutionTiles = tList.tPositions;
    }

    public void DebugSetCompleted()
    {
        Completed = true;
    }

    /// <summary>
    /// The order matters: the player copies must exist before ShowPuzzle reads them, and the grid
    /// must be built before the layout and before any validity check.
    /// </summary>
    void PlayPuzzle(CardGrid overrideCardGrid)
    {
        CopySolutionTiles();

        this.Completed = false;
        CurrentMoves = 0;

        this.grid = CardDatabase.CardDatabaseUtils.GetGrid(this.OriginalSolutionTiles);

        if (overrideCardGrid != null)
        {
            GameLogic.CreatePlayableLayout(this.grid, overrideCardGrid.gameObject);
        }
        else
        {
            GameLogic.CreatePlayableLayout(this.grid);
        }

        MovementHandler.SetMovement(true);
    }

    /// <summary>
    /// Every point of every player tile must lie inside the grid on a card cell, and no two tiles
    /// may overlap; an empty solution passes. Each pair is tested both ways, so n tiles cost
    /// n×(n−1) overlap checks.
    /// </summary>
    protected bool CheckValidity()
    {
        foreach (CardTile gTile in CurrentPlayerSolution)
        {
            int i = 0;
            int x, y;

            while (gTile.GetPoint(i, out x, out y))
            {
                i++;

                // check for overflow
                if (x < 0 || y < 0 || x >= this.grid.Length || y >= this.grid[0].Length)
                {
                    return false;
                }

                if (!grid[x][y])
                {
                    return false;
                }
            }

            foreach (CardTile g2Tile in CurrentPlayerSolution)
            {
                if (g2Tile == gTile)
                    continue;

                if (CardTile.TileToTileOverlap(gTile, g2Tile, false))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Unlike CheckValidity, this skips points that fall off the grid, so a single point on a card
    /// cell is enough to return true.
    /// </summary>
    public bool isTileOnCard(CardTile gTile)
    {
        int i = 0;
        int x, y;

        while (gTile.GetPoint(i, out x, out y))
        {
            i++;

            // check for overflow
            if (x < 0 || y < 0 || x >= this.grid.Length || y >= this.grid[0].Length)
            {
                continue;
            }

            if (this.grid[x][y])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Writes the backing field directly, so no events fire and no time is recorded; the timer
    /// stops as well.
    /// </summary>
    public void ResetPuzzle()
    {
        this.completed = false;
        this.timerStart = false;
    }

    public void HidePuzzle()
    {
        ShowPuzzle(false, null);
    }

    public void ShowPuzzle(CardGrid overrideCardGrid)
    {
        ShowPuzzle(true, overrideCardGrid);
    }

    public void ShowPuzzle()
    {
        ShowPuzzle(true, null);
    }

    public void StartLevelTimer()
    {
        this.startTime = Time.realtimeSinceStartup;
        this.timerStart = true;
    }

    /// <summary>
    /// Ignored unless the puzzle is shown, because hiding clears CurrentPlayerSolution, which
    /// CheckValidity walks.
    /// </summary>
    public void OnTilePropertyChanged( CardTile changedTile, TileMover movementHandler)
    {
		if( ! IsActive )
			return;

        if (isTileOnCard(changedTile) )
        {
            movementHandler.HasBeenPlaced = true;
        }

        // Once a tile has touched the card, every later change to it counts as a move, even one
        // that takes it off the card again.
        if (movementHandler.HasBeenPlaced)
        {
            CurrentMoves++;
        }

        // Runs on every change. Each time the layout is valid, the setter raises the end events
        // again.
        this.Completed = CheckValidity();
    }

    /// <summary>
    /// Showing builds a fresh player solution and layout and spawns the tiles. Hiding hides every
    /// registered tile, drops the player solution and deletes the card.
    /// </summary>
    void ShowPuzzle(bool show, CardGrid overrideCardGrid)
    {
        this.IsActive = show;

        if (show)
        {
            PlayPuzzle(overrideCardGrid);

            // show tiles for selection
            List<CardTile> shufflePuzzleAssamblyTiles = new List<CardTile>();
            for (int i = 0; i < OriginalSolutionTiles.Length; i++)
            {
                CardTile playerTile = CurrentPlayerSolution[i];
                CardTile solutionTile = OriginalSolutionTiles[i];

                // We want to completely randomize the layout
                if (TileRandomRotationOnSpawn)
                {
                    // We want randomize the layout including flipped
                    if (TileRandomFlipOnSpawn)
                    {
                        playerTile.layoutId = UnityEngine.Random.Range(0, solutionTile.TileRef.layouts.Length);
                    }

                    else
                    {
                        // Layouts are read as unflipped in the first half and flipped in the
                        // second. With 8 layouts, a flipped solution tile gets a random id from 4
                        // to 7 and an unflipped one gets 0 to 3, because the integer Random.Range
                        // excludes its maximum.
                        int midTileLayouts = solutionTile.TileRef.layouts.Length / 2;
                        // select a random layout of flipped or non flipped
                        if (solutionTile.currentLayout.flipped)
                        {
                            playerTile.layoutId = midTileLayouts + UnityEngine.Random.Range(0,midTileLayouts);
                        }
                        else
						{
                            playerTile.layoutId = UnityEngine.Random.Range(0, midTileLayouts);
                        }
                    }
                }
                else
                {
                    playerTile.layoutId = solutionTile.layoutId;

                }

                playerTile.TileRef.GetComponent<TileMover>().Init(playerTile, this);
                playerTile.TileRef.gameObject.SetActive(true);
                shufflePuzzleAssamblyTiles.Add(playerTile);
            }

            PlacePuzzleTiles(shufflePuzzleAssamblyTiles);
        }
        else
        {
            foreach (Tile t in Tile.Tiles)
            {
                t.gameObject.GetComponent<TileMover>().Hide();
            }
            CurrentPlayerSolution = null;
            GameLogic.DeleteCurrentCard();
        }
    }

    /// <summary>
    /// Finds an arrangement of the tiles within 8 by 7 cells, then walks it from the deepest node
    /// back through Parent. Each added tile is placed relative to a spawn point beyond the card's
    /// far edge.
    /// </summary>
    void PlacePuzzleTiles(List<CardTile> puzzleTiles)
    {
        CardNode startCard = CardNode.GetBestBoundCard(
                                        8, 7,
                                        puzzleTiles);

        // couldn't place tiles within preferred bounds
        if (startCard == null || startCard.GetDepth() != puzzleTiles.Count)
        {
            Debug.LogError("could not place tiles within specified bounds");
            if (startCard == null) //return fast , if cardnode failed because of false initial values
                return;
        }

        // The x start centres the arrangement along the card's width, truncated toward zero: a
        // card 6 wide with bounds 4 wide gives (int)(3 − 2) = 1, so x = 0.5 − cardOffset.x. z sits
        // half a cell past the card's last row.
        bool[][] savecard = CardDatabase.CardDatabaseUtils.GetGrid(this.OriginalSolutionTiles);

        // calculate initial puzzleTilesSpawnPoint
        Vector3 puzzleTilesSpawnPoint =
            new Vector3(
                -GameLogic.cardOffset.x
                + (int)(savecard.Length / 2.0f - startCard.CardBounds.Size.x / 2.0f) - 0.5f,
            0,
                -GameLogic.cardOffset.y + savecard[0].Length + 0.5f);

        while (startCard != null)
        {
            Tile t = startCard.addedTile.TileRef;
            TileMover mover = t.GetComponent<TileMover>();
            mover.InitPosition(startCard.addedTile, puzzleTilesSpawnPoint);
            mover.Show();
            startCard = startCard.Parent;
        }

        // Move player solution tiles out of screen, so they don't pop up in the scene
        foreach (CardTile cT in puzzleTiles)
        {
            cT.ChangePosition(-20000, -20000);
        }
    }

    /// <summary>
    /// The static event for all puzzles fires before this puzzle's own event.
    /// </summary>
    void TriggerEvents()
    {
        if (OnGeneralPuzzleEnd != null)
            OnGeneralPuzzleEnd(this);

        if (OnEndPuzzle != null)
            OnEndPuzzle(this);

    }

    /// <summary>
    /// The copies keep each tile and layout id but start at 0,0. ShowPuzzle may then replace their
    /// layout ids.
    /// </summary>
    void CopySolutionTiles()
    {
        CurrentPlayerSolution = new CardTile[OriginalSolutionTiles.Length];

        for (int i = 0; i < OriginalSolutionTiles.Length; i++)
        {
            CardTile CurrTile = OriginalSolutionTiles[i];
            CardTile newCardTile = new CardTile(CurrTile.tileId, CurrTile.layoutId, 0, 0);

            CurrentPlayerSolution[i] = newCardTile;
        }
    }

}

/// <summary>
/// A solo puzzle that adds two reward time thresholds, a maximum time and a gem reward type to the
/// base puzzle; this class only stores them.
/// </summary>
[Serializable]
public class SoloPlayPuzzle : Puzzle
{

    public float L1CompletionRewardTime;
    public float L2CompletionRewardTime;
    public float MaxCompletionTime;

    public int GemRewardType;


    public SoloPlayPuzzle(CardDatabase.TileList tList, bool allowRandRot, bool allowRandFlip,
                            float s1Time, float s2Time, float maxTime, int rGemType)
        : base(tList, allowRandRot, allowRandFlip)
    {
        L1CompletionRewardTime = s1Time;
        L2CompletionRewardTime = s2Time;
        MaxCompletionTime = maxTime;
        GemRewardType = rGemType;

    }
}
