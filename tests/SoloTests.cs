/*
 * Drives the whole game through a test host with text commands (click, key, wait, tap, hold, drag,
 * screen) and checks the returned screen text, the values GameState saves, and objects reached
 * through Game.instance. Helpers start a host on the main menu with saved stars, find the solo
 * level list and its buttons, and play a level through its countdown. The helpers Cells,
 * ShowsRecord and Free map a tile's model cells to table x and z. The tests can then compare what
 * is drawn with the tile's recorded place and layout. Levels and Button read the scene the host
 * last loaded, so the level list must be open (click PlaySolo) before a button is looked up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The single-player jobs through the game scene and the host's commands (start and tutorial, main
/// menu and settings, the solo level list, playing a solo level), then the rules they rest on.
/// </summary>
public class SoloTests
{
    // A new install whose first start is behind it, started with the given stars saved for the
    // first levels, on the main menu.
    static Host Menu(params int[] stars)
    {
        // The host comes first so the stars below are written into this new install before any
        // scene reads them.
        Host host = TestGame.NewHost();
        // Star count i goes to level i: Menu(2, 3) saves two stars for level 0 and three for level
        // 1, which the level list test reads back as buttons with two and three stars.
        for (int i = 0; i < stars.Length; i++)
            GameState.SetSinglePlayerStatus(i, stars[i]);
        // On a first start TapToStart opens the tutorial (see the tutorial test), so the scene is
        // loaded again once the first start is past. That way TapToStart reaches the main menu,
        // and the new scene also reads the stars just saved.
        if (GameState.IsFirstStart) // reading it marks the first start as past
            host.LoadScene("game");
        // The one-second wait lets the screen change run out before the caller acts.
        TestGame.Run(host, "click TapToStart", "wait 1");
        return host;
    }

    static LevelManager Levels()
    {
        // If no screen has this id, Find gives null and the cast keeps it, so the first member
        // access by a caller throws.
        return (LevelManager)Game.instance.screens.Find(s => s.id == ScreenID.SoloGameLevels);
    }

    static GameLevelButton Button(int level)
    {
        // Children of the list container are in level order, so the child index is the zero-based
        // level that the labels "Button Level: n" show.
        return Levels().LevelListContainer.GetChild(level).GetComponent<GameLevelButton>();
    }

    // Clicks (a level on the list, or Next or Retry) and waits out the countdown.
    static SoloPlayPuzzle Play(Host host, string click)
    {
        // Four seconds covers the countdown: the solving test sees "3" one second in and the level
        // text 3.5 seconds later. The button made active by the click, Next or Retry then holds
        // the puzzle being played.
        TestGame.Run(host, click, "wait 4");
        return Levels().CurrentActivePuzzleButton.PuzzleRef;
    }

    static string Loca(string id)
    {
        // Texts are compared through LocaManager so the assertions hold in whatever language it
        // serves.
        return LocaManager.GetString(id);
    }

    static int Count(string text, string part)
    {
        // Splitting yields one part more than there are matches: "(Gem) (Gem) (Gem)" split on
        // "(Gem" gives four parts, so three. Any text that starts with the part counts, not only
        // whole markers.
        return text.Split(part).Length - 1;
    }

    // The table cells (world x, z) that the tile's model shows.
    static List<Vector3> Cells(CardTile tile)
    {
        List<Vector3> cells = new List<Vector3>();
        foreach (Vector3 local in Tiles.ModelCells(tile.TileRef))
            cells.Add(tile.TileRef.GetComponent<TileMover>().TileModel.TransformPoint(local));
        return cells;
    }

    // True when the tile shows the cells of its recorded layout at its recorded place.
    static bool ShowsRecord(CardTile tile)
    {
        // A layout pixel p of a tile at xPos, yPos is expected at world x = xPos + p.x -
        // cardOffset.x and z = yPos + p.y - cardOffset.y. For example, a tile at 2,3 with pixel
        // 1,0 and a zero offset gives x 3, z 3. The y of the shown cell is reused so only x and z
        // are compared, within 0.01.
        List<Vector3> cells = Cells(tile);
        foreach (Pixel p in tile.currentLayout.pixel)
            if (!cells.Exists(c => (c - new Vector3(tile.xPos + p.x - GameLogic.cardOffset.x, c.y, tile.yPos + p.y - GameLogic.cardOffset.y)).magnitude < 0.01f))
                return false;
        // Each recorded pixel was found, and equal counts then rule out cells the model shows
        // beyond the layout.
        return cells.Count == tile.currentLayout.pixel.Length;
    }

    static string At(Vector3 world)
    {
        // The invariant culture writes a dot as decimal mark whatever the machine's locale, so the
        // host reads "x z" the same way everywhere.
        return world.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + world.z.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void TheTutorialStepsThroughItsChaptersAndCloseLeavesAtOnce()
    {
        // Without Menu the host is on its first start, so TapToStart leads into the tutorial.
        Host host = TestGame.NewHost();
        string screen = TestGame.Run(host, "click TapToStart", "wait 1", "screen");
        for (int chapter = 1; chapter <= 3; chapter++)
        {
            Assert.Contains("screen: Tutorial", screen);
            Assert.Contains(Loca("Tutorial.Chapter" + chapter), screen);
            // chapter % 3 + 1 is the next chapter in turn (1 to 2, 2 to 3, 3 to 1), so only the
            // current chapter's text may show.
            Assert.DoesNotContain(Loca("Tutorial.Chapter" + (chapter % 3 + 1)), screen);
            // Next after chapter 3 leaves the tutorial for the main menu, which the check after
            // the loop expects.
            screen = TestGame.Run(host, "click Next", "wait 1", "screen");
        }
        Assert.Contains("screen: mainmenu", screen);

        screen = TestGame.Run(host, "click Tutorial", "wait 1", "screen");
        Assert.Contains(Loca("Tutorial.Chapter1"), screen);
        // Close is clicked on chapter 2, so it must reach the menu without the remaining chapter.
        Assert.Contains("screen: mainmenu", TestGame.Run(host, "click Next", "click Close", "wait 1", "screen"));
    }

    [Fact]
    public void TheMenuSavesItsTogglesAndOpensEachScreen()
    {
        Host host = Menu();
        string screen = TestGame.Run(host, "click MusicToggle", "click SFXToggle", "screen");
        Assert.Contains("[MusicToggle] \"" + Loca("MainMenu.MusicOff") + "\"", screen);
        Assert.Contains("[SFXToggle] \"" + Loca("MainMenu.SfxOff") + "\"", screen);
        // Both switches are saved as off, not only drawn as off.
        Assert.False(GameState.MenuMusicEnabled || GameState.SFXEnabled);
        // The list is the same object throughout; with sound effects off, opening and leaving
        // Credits must add no clip to it.
        List<AudioClip> played = Game.GetAudio().playedClips;
        int count = played.Count;
        TestGame.Run(host, "click Credits", "wait 1", "key Escape", "wait 1");
        Assert.Equal(count, played.Count);

        // After a restart the toggles and the music start from the saved values.
        host.LoadScene("game");
        screen = TestGame.Run(host, "click TapToStart", "wait 1", "screen");
        Assert.Contains("[MusicToggle] \"" + Loca("MainMenu.MusicOff") + "\"", screen);
        Assert.Contains("[SFXToggle] \"" + Loca("MainMenu.SfxOff") + "\"", screen);
        Assert.False(Game.instance.screens.Find(s => s.id == ScreenID.mainmenu).GetComponent<AudioSource>().isPlaying);
        // Sound effects are turned back on because each menu entry below expects the button sound
        // as the last played clip.
        Assert.Contains("[SFXToggle] \"" + Loca("MainMenu.SfxOn") + "\"", TestGame.Run(host, "click SFXToggle", "screen"));

        // Pairs of button name and the screen id it opens, walked two at a time.
        string[] entries = { "Credits", "credits", "Options", "options", "Achievements", "AchievementMenu",
            "PlaySolo", "SoloGameLevels", "TimeAttack", "TimeAttackGame", "FreeMode", "FreeGameMenu",
            "Multiplayer", "multiplayer", "Tutorial", "Tutorial" };
        for (int i = 0; i < entries.Length; i += 2)
        {
            // The screens change through the overlay's fade.
            Assert.Contains("screen: mainmenu -> " + entries[i + 1] + " (fading)", TestGame.Run(host, "click " + entries[i], "wait 0.3", "screen"));
            Assert.Equal(Game.instance.sndButton, Game.GetAudio().playedClips[Game.GetAudio().playedClips.Count - 1]);
            screen = TestGame.Run(host, "wait 1", "screen");
            Assert.Contains("screen: " + entries[i + 1] + "\n", screen);
            // The return button shows exactly when the screen says it has one.
            Assert.Equal(Game.actScreen.HasReturnButton, screen.Contains("[ReturnButton]"));
            string back = Game.actScreen.ReturnId.ToString();
            // For even i, i % 4 == 0 picks Credits, Achievements, TimeAttack and Multiplayer to
            // leave by their return button when they have one; the rest leave by Escape, so both
            // ways back are covered.
            string leave = Game.actScreen.HasReturnButton && i % 4 == 0 ? "click ReturnButton" : "key Escape";
            Assert.Contains("screen: " + back + "\n", TestGame.Run(host, leave, "wait 1", "screen"));
        }
        // Execute returns the host's text, which reports that Quit ended the game.
        Assert.Contains("the game quit", host.Execute("click Quit"));
    }

    [Fact]
    public void TheLevelListShowsTheSavedStarsAndLocksTheLaterLevels()
    {
        Host host = Menu(2, 3);
        string screen = TestGame.Run(host, "click PlaySolo", "wait 1", "screen");
        // The level data is loaded from the same files the game reads, so each button must carry
        // the same limits and tile count.
        List<SoloPlayPuzzle> data = LevelEditorManager.LoadSinglePlayerLevelsFromFile(EngineHost.DataPath + "/PData",
            CardDatabase.LoadRawData(EngineHost.DataPath + "/GCARDS"));
        Assert.Equal(data.Count, Levels().LevelListContainer.childCount);
        for (int i = 0; i < data.Count; i++)
        {
            Assert.Equal(data[i].MaxCompletionTime, Button(i).PuzzleRef.MaxCompletionTime);
            Assert.Equal(data[i].OriginalSolutionTiles.Length, Button(i).PuzzleRef.OriginalSolutionTiles.Length);
        }
        // Level 0 has two saved stars, level 1 three, and level 2, the first level not saved, is
        // open with its gem and pulsing; level 3 stays locked.
        Assert.Contains("[Button Level: 0] \"1\" (Gem) (Star1) (Star2)\n", screen);
        Assert.Contains("[Button Level: 1] \"2\" (Gem) (Star1) (Star2) (Star3)\n", screen);
        Assert.Contains("[Button Level: 2] \"3\" (Gem) (pulsing)\n", screen);
        Assert.Contains("[Button Level: 3] \"4\" (Lock)\n", screen);

        // A locked level does nothing: the list stays on screen.
        Assert.Contains("screen: SoloGameLevels\n", TestGame.Run(host, "click Button Level: 3", "wait 1", "screen"));
        // Back on the list after a level, the level to play still pulses.
        screen = TestGame.Run(host, "click Button Level: 2", "wait 1", "key Escape", "wait 1", "screen");
        Assert.Contains("[Button Level: 2] \"3\" (Gem) (pulsing)\n", screen);
    }

    [Fact]
    public void SolvingALevelSavesItsStarsAndRunningOutOfTimeLosesIt()
    {
        Host host = Menu();
        // One second after the click the countdown shows 3 and no table is drawn yet.
        string screen = TestGame.Run(host, "click PlaySolo", "wait 1", "click Button Level: 0", "wait 1", "screen");
        Assert.Contains("Number: \"3\"", screen);
        Assert.DoesNotContain("table:", screen);
        screen = TestGame.Run(host, "wait 3.5", "screen");
        Assert.Contains("LevelText: \"Level 1\"", screen);
        Assert.Contains("letters tiles", screen);

        SoloPlayPuzzle puzzle = Levels().CurrentActivePuzzleButton.PuzzleRef;
        // Once the puzzle is solved, three seconds lead to the result screen.
        Solver.Solve(host, puzzle);
        screen = TestGame.Run(host, "wait 3", "screen");
        Assert.Contains("screen: SoloResultScreen", screen);
        Assert.Contains(Loca("SoloResult.Won"), screen);
        Assert.Contains("LevelInfo: \"" + string.Format(Loca("SoloResultScreenManager.LevelInfo"), 1) + "\"", screen);
        // The result shows the puzzle's completion time with one decimal.
        Assert.Contains("Time: \"" + puzzle.CompletionTime.ToString("0.0") + "\"", screen);
        // A quick solve earns all three gems, saved for level 0, and it unlocks level 1.
        Assert.Equal(3, Count(screen, "(Gem"));
        Assert.Equal(new List<int> { 3 }, GameState.SinglePlayerCompletePuzzles);
        Assert.True(Button(1).isUnlocked);

        // Next plays the next level; the back key leaves it.
        Assert.Contains("LevelText: \"Level 2\"", TestGame.Run(host, "click Next", "wait 1", "screen"));
        Assert.Contains("screen: SoloGameLevels", TestGame.Run(host, "key Escape", "wait 1", "screen"));

        // Out of time: the gems of the play screen go as the limits pass, then the lost screen.
        puzzle = Play(host, "click Button Level: 1");
        // Waiting to the L2 limit leaves one gem.
        screen = TestGame.Run(host, "wait " + puzzle.L2CompletionRewardTime, "screen");
        Assert.Equal(1, Count(screen, "(Gem"));
        // The rest of the wait ends one second past MaxCompletionTime: with L2 at 20 and a maximum
        // of 60 it waits 20, then 41.
        screen = TestGame.Run(host, "wait " + (puzzle.MaxCompletionTime - puzzle.L2CompletionRewardTime + 1), "screen");
        Assert.Contains(Loca("SoloResult.Lost"), screen);
        Assert.Contains("LevelInfo: \"" + string.Format(Loca("SoloResultScreenManager.LevelInfo"), 2) + "\"", screen);
        Assert.Contains("LevelText: \"Level 2\"", TestGame.Run(host, "click Retry", "wait 1", "screen"));
        // Waiting past the maximum plus the countdown lets the retried play run out too before
        // Levels is clicked.
        TestGame.Run(host, "wait " + (puzzle.MaxCompletionTime + 4));
        Assert.Contains("screen: SoloGameLevels", TestGame.Run(host, "click Levels", "wait 1", "screen"));
        // Losing saves nothing; the list still holds only level 0's three stars.
        Assert.Equal(new List<int> { 3 }, GameState.SinglePlayerCompletePuzzles);
    }

    [Fact]
    public void TilesMoveByWholeCellsTurnOnATapFlipOnAHoldAndStayInView()
    {
        Host host = Menu();
        TestGame.Run(host, "click PlaySolo", "wait 1");
        SoloPlayPuzzle puzzle = Play(host, "click Button Level: 0");
        CardTile tile = puzzle.CurrentPlayerSolution[0];
        TileMover mover = tile.TileRef.GetComponent<TileMover>();
        float yaw = mover.transform.eulerAngles.y, facing = mover.FlipTransform.localEulerAngles.z;
        // The tap lands on a cell that no other tile covers so that this tile takes it.
        host.Execute("tap " + At(Free(puzzle, tile)));
        // Adding 360 keeps the difference non-negative before the modulo: a yaw from 270 to 0
        // gives -270 + 360 = 90. Either turn direction is accepted.
        Assert.Contains(Mathf.RoundToInt(mover.transform.eulerAngles.y - yaw + 360f) % 360, new int[] { 90, 270 });
        Assert.True(ShowsRecord(tile));
        host.Execute("hold " + At(Free(puzzle, tile)) + " 0.6");
        // A hold of 0.6 seconds turns the flip transform over by 180 degrees.
        Assert.Equal(180, Mathf.RoundToInt(Mathf.Abs(mover.FlipTransform.localEulerAngles.z - facing)));
        Assert.True(ShowsRecord(tile));

        int x = tile.xPos, y = tile.yPos;
        Vector3 from = Free(puzzle, tile);
        // A drag of 1.4 along x and -0.7 along z ends one cell over on each axis, so x rises by 1
        // and y, which runs along z, drops by 1.
        host.Execute("drag " + At(from) + " " + At(from + new Vector3(1.4f, 0f, -0.7f)));
        Assert.Equal(new int[] { x + 1, y - 1 }, new int[] { tile.xPos, tile.yPos });
        Assert.True(ShowsRecord(tile));

        // Dragging toward 40, 40 goes far off the table; after half a second the tile's box must
        // lie inside the camera bounds on x and z.
        TestGame.Run(host, "drag " + At(Free(puzzle, tile)) + " 40 40", "wait 0.5");
        Bounds view = MovementHandler.CameraBounds, box = mover.TileModel.GetComponent<Renderer>().bounds;
        Assert.True(box.min.x >= view.min.x && box.max.x <= view.max.x && box.min.z >= view.min.z && box.max.z <= view.max.z);
        Assert.True(ShowsRecord(tile));

        // The touched tile draws above the others, each tile two queues above the one below it.
        List<int> queues = new List<int>();
        foreach (Tile t in Tile.Tiles)
            if (t != null)
                queues.Add(t.GetComponentInChildren<Renderer>(true).material.renderQueue);
        queues.Sort();
        Assert.Equal(mover.GetComponentInChildren<Renderer>().material.renderQueue, queues[queues.Count - 1]);
        // Sorted, the lowest queue plus two per further tile must equal the highest, the touched
        // tile's.
        Assert.Equal(queues[0] + 2 * (queues.Count - 1), queues[queues.Count - 1]);
        // Unity render queues end at 5000, so the stacking must stay at or under it.
        Assert.True(queues[queues.Count - 1] <= 5000);
    }

    // A cell of the tile that no other tile covers, where a press takes hold of it.
    static Vector3 Free(Puzzle puzzle, CardTile tile)
    {
        // The tile's cells minus those within 0.1 of any other tile's cell. If every cell is
        // covered the list is empty and indexing it throws.
        List<Vector3> cells = Cells(tile);
        foreach (CardTile other in puzzle.CurrentPlayerSolution)
            if (other != tile)
                foreach (Vector3 cell in Cells(other))
                    cells.RemoveAll(c => (c - cell).magnitude < 0.1f);
        return cells[0];
    }

    [Fact]
    public void APuzzleCompletesWhenItsTilesCoverTheCardExactly()
    {
        // Menu only sets the game up here; its host is not used.
        Menu();
        // A 2 x 2 card of two bars lying flat, tile 1 at 0,0 and tile 22 at 0,1.
        Puzzle puzzle = new Puzzle(new CardDatabase.TileList(new CardTile[] { new CardTile(1, 0, 0, 0), new CardTile(22, 0, 0, 1) }), false, false);
        int ends = 0;
        // Counts the times the puzzle reports its end, which must be once.
        puzzle.OnEndPuzzle += delegate { ends++; };
        puzzle.ShowPuzzle();
        CardTile first = puzzle.CurrentPlayerSolution[0], second = puzzle.CurrentPlayerSolution[1];
        Place(puzzle, first, 0, 0);
        Assert.False(puzzle.Completed);
        // Each wrong place fails: shifted right, shifted left, on top of the first tile, and one
        // row too far.
        foreach (int[] wrong in new int[][] { new int[] { 1, 1 }, new int[] { -1, 1 }, new int[] { 0, 0 }, new int[] { 0, 2 } })
        {
            Place(puzzle, second, wrong[0], wrong[1]);
            Assert.False(puzzle.Completed);
        }
        Place(puzzle, second, 0, 1);
        Assert.True(puzzle.Completed);
        // The second tile moved five times before it fit, so the completion is not perfect.
        Assert.False(puzzle.PerfectCompletion);
        Assert.Equal(1, ends);
        // Each completion adds one to the saved count of completed levels.
        Assert.Equal(1, GameState.GameLevelsCompleted);

        // One move per tile is perfect.
        puzzle.ShowPuzzle();
        Place(puzzle, puzzle.CurrentPlayerSolution[1], 0, 1);
        Place(puzzle, puzzle.CurrentPlayerSolution[0], 0, 0);
        Assert.True(puzzle.PerfectCompletion);
        Assert.Equal(2, GameState.GameLevelsCompleted);
    }

    static void Place(Puzzle puzzle, CardTile tile, int x, int y)
    {
        tile.ChangePosition(x, y);
        // The test does not read Completed from the move alone. The puzzle is told of each move
        // through OnTilePropertyChanged, and each such call counts as one move toward
        // PerfectCompletion.
        puzzle.OnTilePropertyChanged(tile, tile.TileRef.GetComponent<TileMover>());
    }

    [Fact]
    public void GameStateHasItsDefaultsAndKeys()
    {
        TestGame.NewHost();
        Assert.True(GameState.SFXEnabled && GameState.MenuMusicEnabled);
        Assert.Empty(GameState.SinglePlayerCompletePuzzles);
        Assert.Equal(0, GameState.GameLevelsCompleted);
        Assert.True(GameState.IsFirstStart);
        // The first read of IsFirstStart stores the FSK key, so the second read is false.
        Assert.False(GameState.IsFirstStart);
        Assert.True(PlayerPrefs.HasKey("FSK"));

        GameState.SetSFXStatus(false);
        GameState.SetMenuMusicStatus(false);
        Assert.False(GameState.SFXEnabled || GameState.MenuMusicEnabled);
        // GetInt defaults to 1, so a sum of 0 proves that both keys were written as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("SFX", 1) + PlayerPrefs.GetInt("MMK", 1));
        GameState.SetGameLevelsStatus(4);
        Assert.Equal(4, PlayerPrefs.GetInt("GLS"));

        // Level i is saved under SPSi; the list stops at the first level not saved.
        GameState.SetSinglePlayerStatus(0, 2);
        GameState.SetSinglePlayerStatus(2, 3);
        Assert.Equal(new List<int> { 2 }, GameState.SinglePlayerCompletePuzzles);
        GameState.SetSinglePlayerStatus(1, 1);
        // Once level 1 is saved the list runs through level 2, in level order.
        Assert.Equal(new List<int> { 2, 1, 3 }, GameState.SinglePlayerCompletePuzzles);
        Assert.Equal(3, PlayerPrefs.GetInt("SPS2"));
    }

    [Fact]
    public void StarsFollowTheTimeLimitsAndTheBestIsKept()
    {
        Host host = Menu();
        TestGame.Run(host, "click PlaySolo", "wait 1");
        // L1 and L2 limits (seconds) and the stars that a quick solve earns under them.
        float[,] limits = { { 1000f, 1000f }, { 0f, 0f }, { 0f, 1000f } };
        int[] stars = { 3, 1, 2 };
        for (int i = 0; i < stars.Length; i++)
        {
            // The limits are set on the button's puzzle before each play, and Play returns that
            // puzzle.
            Button(0).PuzzleRef.L1CompletionRewardTime = limits[i, 0];
            Button(0).PuzzleRef.L2CompletionRewardTime = limits[i, 1];
            // The first play starts from the list; later ones start from Retry on the result
            // screen.
            Solver.Solve(host, Play(host, i == 0 ? "click Button Level: 0" : "click Retry"));
            string screen = TestGame.Run(host, "wait 3", "screen");
            Assert.Equal(stars[i], Count(screen, "(Gem"));
            Assert.Equal(stars[i], Button(0).LastStage);
            // The first play saved three stars, and the worse plays after it leave them saved.
            Assert.Equal(new List<int> { 3 }, GameState.SinglePlayerCompletePuzzles);
        }
    }

    [Fact]
    public void LevelsUnlockInOrder()
    {
        Host host = Menu();
        string screen = TestGame.Run(host, "click PlaySolo", "wait 1", "screen");
        // With nothing saved, only level 0 is open and it pulses.
        Assert.Contains("[Button Level: 0] \"1\" (Gem) (pulsing)\n", screen);
        Assert.Contains("[Button Level: 1] \"2\" (Lock)\n", screen);
        int count = Levels().LevelListContainer.childCount;

        // Saved progress counts up to the first level not saved.
        GameState.SetSinglePlayerStatus(0, 1);
        GameState.SetSinglePlayerStatus(2, 1);
        host.LoadScene("game");
        TestGame.Run(host, "click TapToStart", "wait 1", "click PlaySolo", "wait 1");
        // Level 1 is the first not saved, so it opens, while level 2 stays locked even though it
        // is saved.
        Assert.True(Button(1).isUnlocked);
        Assert.False(Button(2).isUnlocked);

        // Replaying a finished level moves on to the next one without unlocking another.
        GameState.SetSinglePlayerStatus(1, 1);
        host.LoadScene("game");
        TestGame.Run(host, "click TapToStart", "wait 1", "click PlaySolo", "wait 1");
        Play(host, "click Button Level: 0").DebugSetCompleted();
        // DebugSetCompleted ends the replay of level 0 so that Next leads to level 2.
        screen = TestGame.Run(host, "wait 3", "click Next", "wait 1", "screen");
        Assert.Contains("LevelText: \"Level 2\"", screen);
        screen = TestGame.Run(host, "key Escape", "wait 1", "screen");
        // The replay unlocked nothing new: level 3 still pulses and level 4 is locked.
        Assert.Contains("[Button Level: 3] \"4\" (Gem) (pulsing)\n", screen);
        Assert.False(Button(4).isUnlocked);

        // The last level has no next one: Next goes back to the list.
        for (int i = 0; i < count - 1; i++)
            GameState.SetSinglePlayerStatus(i, 1);
        host.LoadScene("game");
        TestGame.Run(host, "click TapToStart", "wait 1", "click PlaySolo", "wait 1");
        Play(host, "click Button Level: " + (count - 1)).DebugSetCompleted();
        Assert.Contains("screen: SoloGameLevels", TestGame.Run(host, "wait 3", "click Next", "wait 1", "screen"));
        // Finishing the last level saves it too, so every level is on the list.
        Assert.Equal(count, GameState.SinglePlayerCompletePuzzles.Count);
    }

    [Fact]
    public void GetBestBoundCardPlacesTheTilesApartWithinTheBounds()
    {
        TestGame.NewHost();
        foreach (CardDatabase.TileList level in CardDatabase.LoadRawData(EngineHost.DataPath + "/GCARDS"))
        {
            List<CardTile> tiles = new List<CardTile>();
            foreach (CardTile t in level.tPositions)
                tiles.Add(new CardTile(t.tileId, t.layoutId, 0, 0));
            CardNode card = CardNode.GetBestBoundCard(8, 7, tiles);
            // The chain from the returned node through its parents holds one node per tile, within
            // bounds of 8 by 7.
            Assert.Equal(tiles.Count, card.GetDepth());
            Assert.True(card.CardBounds.Size.x <= 8 && card.CardBounds.Size.y <= 7);
            List<int> ids = new List<int>();
            for (CardNode node = card; node != null; node = node.Parent)
            {
                ids.Add(node.addedTile.tileId);
                IntRect bounds = node.addedTile.TileBounds;
                Assert.True(bounds.Min.x >= card.CardBounds.Min.x && bounds.Min.y >= card.CardBounds.Min.y
                    && bounds.Max.x <= card.CardBounds.Max.x && bounds.Max.y <= card.CardBounds.Max.y);
                for (CardNode other = node.Parent; other != null; other = other.Parent)
                    Assert.False(CardTile.TileToTileOverlap(node.addedTile, other.addedTile, false));
            }
            List<int> expected = tiles.ConvertAll(t => t.tileId);
            expected.Sort();
            ids.Sort();
            // Sorted ids must match, so each tile is placed exactly once.
            Assert.Equal(expected, ids);
        }

        // The most compact complete card is kept: tiles 2, 5 and 7 fit bounds of 15 cells (the
        // largest complete card found has 25); tiles that cannot fit give none.
        Assert.Equal(15, CardNode.GetBestBoundCard(8, 7, new List<CardTile> { new CardTile(2, 0, 0, 0), new CardTile(5, 0, 0, 0), new CardTile(7, 1, 0, 0) }).CardBounds.Area);
        // Two tiles cannot fit in one cell, so no card is returned.
        Assert.Null(CardNode.GetBestBoundCard(1, 1, new List<CardTile> { new CardTile(2, 0, 0, 0), new CardTile(5, 0, 0, 0) }));
    }

    [Fact]
    public void IntRectAndIntVector2FollowTheCardRules()
    {
        TestGame.NewHost();
        IntRect rect = new IntRect(0, 0, 3, 2);
        // A rect from 0,0 to 3,2 is 3 by 2, so 6 cells.
        Assert.Equal(6, rect.Area);
        Assert.Equal(new IntVector2(3, 2), rect.Size);
        IntRect touching = new IntRect(3, 0, 5, 2), crossing = new IntRect(2, 1, 4, 3);
        // Rects that only share the edge at x = 3 do not overlap; one reaching to 2,1 does.
        Assert.False(rect.Overlaps(ref touching));
        Assert.True(rect.Overlaps(ref crossing));
        IntVector2 edge = new IntVector2(0, 1), inside = new IntVector2(1, 1);
        // A point on the rect's edge is not inside; 1,1 is.
        Assert.False(rect.IsPointInside(ref edge));
        Assert.True(rect.IsPointInside(ref inside));
        rect.Encapsulate(ref crossing);
        // Taking in the crossing rect grows the maximum to 4,3 and keeps the minimum.
        Assert.Equal(new IntVector2(4, 3), rect.Max);
        Assert.Equal(new IntVector2(0, 0), rect.Min);

        Assert.Equal(new IntVector2[] { IntVector2.Up, IntVector2.Right }, IntVector2.GenDirections);
        Assert.Equal(new IntVector2(1, 2), new IntVector2(3, 3) - new IntVector2(2, 1));
        Assert.Equal(new IntVector2(5, 4), new IntVector2(3, 3) + new IntVector2(2, 1));
        // None is not the default 0,0 vector.
        Assert.False(IntVector2.None.Equals((object)default(IntVector2)));
        // An outline matches itself from whichever corner its points start; another shape does not.
        List<IntVector2> shape = new List<IntVector2> { new IntVector2(0, 0), new IntVector2(2, 0), new IntVector2(2, 1), new IntVector2(1, 1), new IntVector2(1, 3), new IntVector2(0, 3) };
        for (int start = 0; start < shape.Count; start++)
            Assert.True(IntVector2.CompareShapes(shape, shape.GetRange(start, shape.Count - start).Concat(shape.GetRange(0, start)).ToList()));
        // A shape with other side lengths does not match.
        Assert.False(IntVector2.CompareShapes(shape, new List<IntVector2> { new IntVector2(0, 0), new IntVector2(3, 0), new IntVector2(3, 1), new IntVector2(1, 1), new IntVector2(1, 2), new IntVector2(0, 2) }));

        // A tile's bounds run from its place over its layout's size; bounds may meet where cells do not.
        CardTile bar = new CardTile(1, 0, 2, 3);
        // Tile 1 with layout 0 at 2,3 reaches 4,4, so its layout is 2 by 1.
        Assert.Equal(new IntVector2(4, 4), bar.TileBounds.Max);
        // The corner tile (X. over XX) at 0,0 leaves 1,1 free, where the bar starts.
        bar.ChangePosition(1, 1);
        CardTile corner = new CardTile(3, 0, 0, 0);
        Assert.True(CardTile.TileToTileOverlap(bar, corner, true));
        // With true the bounds are compared and they meet; with false the cells are compared, and
        // they do not.
        Assert.False(CardTile.TileToTileOverlap(bar, corner, false));
        bar.ChangePosition(0, 0);
        // At 0,0 the bar covers 0,0, which the corner also covers.
        Assert.True(CardTile.TileToTileOverlap(bar, corner, false));
    }
}
