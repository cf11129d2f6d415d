/*
 * Drives the game through a test host with text commands (click, wait, drag, screen) and checks
 * the printed screen text and saved state. Solver reads the live tile models and turns and flips
 * each tile beside the card until its covered cells match the goal layout. It then drags the tile
 * so that its lowest corner lands on the goal position. The time attack tests run it on the puzzle
 * read from the manager's private field and check the countdown, scoring, bonus seconds, growing
 * puzzle sizes and achievement thresholds. The last tests check locale-dependent texts and sprites
 * and the message window's callbacks.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Solves the puzzle on the table as a user would: each tile is turned (tap) and flipped (hold)
/// beside the card until its cells match its solution tile, then dragged onto its place.
/// </summary>
public static class Solver
{
    /// <summary>
    /// Goal and player tile are paired by index, so both arrays must list the tiles in the same
    /// order. With perfect false, only the first tile gets extra drags on the card. Every other
    /// tile gets at most one drag beside the table and one onto its place, plus the taps and hold
    /// that turn it.
    /// </summary>
    public static void Solve(Host host, Puzzle puzzle, bool perfect = true)
    {
        // The user waits until the tiles have come in.
        while (!puzzle.HasFinishedSpawn)
            host.Execute("wait 0.1");
        for (int i = 0; i < puzzle.OriginalSolutionTiles.Length; i++)
        {
            CardTile goal = puzzle.OriginalSolutionTiles[i];
            CardTile tile = puzzle.CurrentPlayerSolution[i];
            // Turned beside the table, where it cannot touch the card.
            if (!SameShape(tile, goal))
                MoveTo(host, puzzle, tile, -8, 0);
            // Four taps bring the tile back to its starting turn, so the hold on the fifth step
            // flips it and the three taps after it try the flipped turns. The loop stops as soon
            // as the shape matches and gives up silently after eight steps. Free is worked out
            // again on each step because turning moves the cells.
            for (int turns = 0; turns < 8 && !SameShape(tile, goal); turns++)
                host.Execute((turns == 4 ? "hold " : "tap ") + At(Free(puzzle, tile)) + (turns == 4 ? " 0.6" : ""));
            // Moving a tile that lies on the card again counts as moves of its own: the solve is
            // no longer perfect.
            for (int detour = perfect || i > 0 ? 0 : 2; detour > 0; detour--)
                MoveTo(host, puzzle, tile, goal.xPos, goal.yPos - detour % 2);
            // In the imperfect case the detour loop above runs with detour 2 (y = goal.yPos, since
            // 2 % 2 = 0) and then detour 1 (y = goal.yPos - 1). The first tile is laid on its
            // place, pulled one row down and brought back here.
            MoveTo(host, puzzle, tile, goal.xPos, goal.yPos);
        }
    }

    /// <summary>
    /// Drags from a free cell of the tile by the offset that brings the tile's lowest x and y to
    /// (x, y). Example: cells with minimum (3, 1), free cell (4, 1) and target (0, 0) give a drag
    /// from (4, 1) to (1, 0). Both ends are card cells, and At turns them back into table
    /// positions.
    /// </summary>
    static void MoveTo(Host host, Puzzle puzzle, CardTile tile, int x, int y)
    {
        (int x, int y) min = Min(Cells(tile)), from = Free(puzzle, tile);
        host.Execute("drag " + At(from) + " " + At((from.x + x - min.x, from.y + y - min.y)));
    }

    // A cell of the tile that no other tile covers, where the user can take hold of it.
    static (int x, int y) Free(Puzzle puzzle, CardTile tile)
    {
        // RemoveAll gets the Contains of each other tile's list, so that tile's cells are computed
        // only once. If other tiles cover every cell, the list ends empty and cells[0] throws
        // ArgumentOutOfRangeException.
        List<(int x, int y)> cells = Cells(tile);
        foreach (CardTile other in puzzle.CurrentPlayerSolution)
            if (other != tile)
                cells.RemoveAll(Cells(other).Contains);
        return cells[0];
    }

    // The cells that the tile shows, against its solution's, both moved to the origin.
    static bool SameShape(CardTile tile, CardTile goal)
    {
        // Only the tile's cells are shifted so their lowest x and y become 0; the goal's layout
        // points are used as stored. Each goal point must remove one shown cell and none may be
        // left, so the two sets must be equal. Tile cells that round to the same spot count once
        // in the HashSet.
        List<(int x, int y)> cells = Cells(tile);
        (int x, int y) min = Min(cells);
        HashSet<(int, int)> shown = new HashSet<(int, int)>();
        foreach (var cell in cells)
            shown.Add((cell.x - min.x, cell.y - min.y));
        foreach (Pixel p in goal.currentLayout.points)
            if (!shown.Remove((p.x, p.y)))
                return false;
        return shown.Count == 0;
    }

    /// <summary>
    /// The smallest x and the smallest y are taken separately, so the result is a corner of the
    /// bounding box and need not be a cell of the tile. An empty list throws at cells[0].
    /// </summary>
    static (int x, int y) Min(List<(int x, int y)> cells)
    {
        (int x, int y) min = cells[0];
        foreach (var cell in cells)
            min = (System.Math.Min(min.x, cell.x), System.Math.Min(min.y, cell.y));
        return min;
    }

    // The card cells that the tile's model covers on the table.
    static List<(int x, int y)> Cells(CardTile tile)
    {
        List<(int x, int y)> cells = new List<(int x, int y)>();
        // The cell positions are local to the TileMover's model, so TransformPoint applies that
        // model's current rotation, scale and position.
        Transform model = tile.TileRef.GetComponent<TileMover>().TileModel;
        foreach (Vector3 local in Tiles.ModelCells(tile.TileRef))
        {
            Vector3 world = model.TransformPoint(local);
            // The table lies in the x-z plane, so world z becomes the card row. Adding cardOffset
            // and rounding (midpoint to even, the Math.Round default) turns table positions into
            // integer card cells.
            cells.Add(((int)System.Math.Round(world.x + GameLogic.cardOffset.x), (int)System.Math.Round(world.z + GameLogic.cardOffset.y)));
        }
        return cells;
    }

    static string At((int x, int y) cell)
    {
        // Undoes the offset added in Cells. The invariant culture keeps the command text the same
        // whatever the current culture, so a decimal point is always printed as '.'.
        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", cell.x - GameLogic.cardOffset.x, cell.y - GameLogic.cardOffset.y);
    }
}

public class TimeAttackTests
{
    /// <summary>
    /// Taps past the start screen and closes what appears after it, which leaves the host in the
    /// main menu.
    /// </summary>
    static Host InMainMenu()
    {
        Host host = TestGame.NewHost();
        TestGame.Run(host, "click TapToStart", "wait 1", "click Close", "wait 1");
        return host;
    }

    static Puzzle Current()
    {
        // Reads the private currentPuzzle field of the single TimeAttackManager by reflection, so
        // each call returns the puzzle shown at that moment; after a solve the next call gets the
        // new puzzle.
        return (Puzzle)Host.FindField(typeof(TimeAttackManager), "currentPuzzle").GetValue(Object.FindObjectOfType<TimeAttackManager>());
    }

    // Starts time attack and waits out the countdown.
    static Host InTimeAttack()
    {
        Host host = InMainMenu();
        // Four seconds cover the countdown, which the first test shows as 3 after one second and
        // as the 60-second clock after four.
        TestGame.Run(host, "click TimeAttack", "wait 4");
        return host;
    }

    [Fact]
    public void TimeAttackScoresASolveAndShowsTheResultWhenTimeRunsOut()
    {
        Host host = InMainMenu();
        Assert.Contains("Number: \"3\"", TestGame.Run(host, "click TimeAttack", "wait 1", "screen"));
        string screen = TestGame.Run(host, "wait 3", "screen");
        Assert.Contains("RemainingTime: \"60\"", screen);
        Assert.Contains("table:", screen);

        // One perfect solve of three tiles scores (1 + 1 / 2) × 2 = 2 and adds (3 − 2) × 5 = 5
        // seconds.
        Solver.Solve(host, Current());
        screen = host.Execute("screen");
        Assert.Contains("Puzzle 1 solved!", screen);
        Assert.Contains("Perfect!", screen);
        Assert.Contains("+5 s", screen);
        Assert.Contains("\n  Score: \"2\"", screen);
        // The high score is already stored right after the solve, before the round ends.
        Assert.Equal(2, GameState.TimeAttackHighScore);

        // Seventy seconds outlast the 60 + 5 seconds that were left.
        screen = TestGame.Run(host, "wait 70", "screen");
        Assert.Contains("Time is up!", screen);
        Assert.Contains("Score: \"2\"", screen);
        Assert.Contains("Puzzles: \"1\"", screen);
        // Play again restarts the countdown with the score back at 0, while the high score of 2
        // stays.
        screen = TestGame.Run(host, "click PlayAgain", "wait 0.5", "screen");
        Assert.Contains("Number: \"3\"", screen);
        Assert.Contains("\n  Score: \"0\"\n  HighScoreLabel: \"High score\"\n  HighScore: \"2\"", screen);
        Assert.Contains("screen: mainmenu", TestGame.Run(host, "key Escape", "wait 1", "screen"));
    }

    [Fact]
    public void ANewAchievementShowsThePopupPlaysItsSoundIsSavedAndListed()
    {
        Host host = InTimeAttack();
        Solver.Solve(host, Current());
        // The popup is checked 0.6 seconds after the solve, and the sound must have played exactly
        // once for the one new achievement.
        Assert.Contains("popup:\n  Text: \"Achievement unlocked!\"", TestGame.Run(host, "wait 0.6", "screen"));
        Assert.Single(Sounds().FindAll(c => c.name == "AchievementSound"));
        Assert.True(GameState.GetAchievement("TotalSolvedPuzzle1"));

        string list = TestGame.Run(host, "key Escape", "wait 1", "click Achievements", "wait 1", "screen");
        // The achievements screen lists 13 items, and the count and score achievements show
        // progress from the single solve and its 2 points.
        Assert.Equal(13, ((AchievementsMenuManager)Game.actScreen).AchievementItemContainer.childCount);
        Assert.Contains("Title: \"First puzzle\"\n  Description: \"Solve a puzzle.\"\n  Progress: \"1 / 1\"\n  Completed: \"completed\"", list);
        Assert.Contains("Title: \"10 puzzles\"\n  Description: \"Solve 10 puzzles.\"\n  Progress: \"1 / 10\"\n  Title:", list);
        Assert.Contains("Title: \"20 points\"\n  Description: \"Score 20 points in time attack.\"\n  Progress: \"2 / 20\"\n  Title:", list);
    }

    [Fact]
    public void SolvesScoreByCountAndPerfectionAddBonusSecondsAndGrowThePuzzles()
    {
        Host host = InTimeAttack();
        int score = 0;
        // Twelve solves in a row, all perfect except the second.
        for (int n = 1; n <= 12; n++)
        {
            // Puzzles take 3 tiles up to 5 solved, 4 up to 10, then 5 (LevelLimits 0, 5, 10).
            int tiles = n <= 6 ? 3 : n <= 11 ? 4 : 5;
            Assert.Equal(tiles, Current().OriginalSolutionTiles.Length);
            bool perfect = n != 2;
            Solver.Solve(host, Current(), perfect);
            // Integer division: n = 3 perfect gives (3 + 1) × 2 = 8, and n = 2 imperfect gives (2
            // + 1) × 1 = 3. The running totals are 2, 5, 13, 25, 39, 57, 77, 101…, so 20 points
            // are passed at n = 4 and 100 at n = 8.
            score += (n + n / 2) * (perfect ? 2 : 1);
            string screen = host.Execute("screen");
            Assert.Contains("\n  Score: \"" + score + "\"", screen);
            // Bonus seconds are 5, 10 and 15 for puzzles of 3, 4 and 5 tiles.
            Assert.Contains("+" + (tiles - 2) * 5 + " s", screen);
            Assert.Equal(perfect, screen.Contains("Perfect!"));
            // The time is read right after the solve and again after 1.6 seconds. The rise must
            // equal the bonus, or be one less when a second ticks away in between.
            int before = Remaining(screen), after = Remaining(host.Execute("wait 1.6") + host.Execute("screen"));
            Assert.InRange(after - before, (tiles - 2) * 5 - 1, (tiles - 2) * 5);
            // The streak of three perfect solves starts again after the second solve.
            Assert.Equal(n >= 5, GameState.GetAchievement("TA_PerfectCompletionStreak3"));
            Assert.Equal(score >= 20, GameState.GetAchievement("TA_PointStageComplete20"));
            Assert.Equal(n >= 5, GameState.GetAchievement("TA_MaxPuzzleCompletion5"));
        }
        // The high score equals the running total of all twelve solves.
        Assert.Equal(score, GameState.TimeAttackHighScore);
        Assert.True(GameState.GetAchievement("TA_PointStageComplete100"));
        Assert.False(GameState.GetAchievement("TA_MaxPuzzleCompletion15"));
    }

    static int Remaining(string screen)
    {
        // 16 is the length of the label text up to and including the opening quote; the value runs
        // up to the next quote.
        int start = screen.IndexOf("RemainingTime: \"") + 16;
        return int.Parse(screen.Substring(start, screen.IndexOf('"', start) - start));
    }

    static List<AudioClip> Sounds()
    {
        // Lists the clips played on the AudioSource of the object named global; the tests filter
        // it by clip name.
        return GameObject.Find("global").GetComponent<AudioSource>().playedClips;
    }

    [Fact]
    public void SolvedCountsLevelsStagesAndPerfectLevelsCompleteAtTheirThresholds()
    {
        Host host = TestGame.NewHost();
        GameLevels levels = Object.FindObjectOfType<GameLevels>();
        LevelManager levelList = (LevelManager)Game.instance.screens.Find(screen => screen is LevelManager);
        SinglePlayerLevelCompletion solo = levelList.SinglePlayerAchievements;
        List<GameLevelButton> buttons = new List<GameLevelButton>();
        // The buttons are used directly instead of clicked and hold the twelve levels in list
        // order.
        foreach (Transform child in levelList.LevelListContainer)
            buttons.Add(child.GetComponent<GameLevelButton>());

        // Stage 1 of the solved-count achievement completes at 10: a count of 9 leaves it open,
        // and 10 completes it and saves TotalSolvedPuzzle10.
        var tenPuzzles = levels.CompletionAchievement.completionStages[1];
        tenPuzzles.TryCompletion(9);
        Assert.False(tenPuzzles.Completed);
        tenPuzzles.TryCompletion(10);
        Assert.True(GameState.GetAchievement("TotalSolvedPuzzle10"));

        // The last level of the red stage completes that stage only; the last level completes
        // the last stage and all levels; all levels perfect needs three stars on every level.
        solo.OnPuzzleCompleted(buttons[3], buttons[4]);
        // Completing level 3 with level 4 as the next one marks only the first of the three stage
        // achievements.
        Assert.Equal(new bool[] { true, false, false }, solo.AllStageLevelsCompleteAchievement.ConvertAll(a => a.Completed).ToArray());
        Assert.False(solo.AllLevelsCompleteAchievement.Completed);
        // Every level except the first gets three stars, and the first gets two, so all levels are
        // complete but not all are perfect.
        buttons.ForEach(b => b.SetCompletionStage(b == buttons[0] ? 2 : 3));
        solo.OnPuzzleCompleted(buttons[11], null);
        Assert.True(solo.AllStageLevelsCompleteAchievement[2].Completed);
        Assert.True(solo.AllLevelsCompleteAchievement.Completed);
        Assert.False(solo.AllLevelsPerfectCompleteAchievement.Completed);
        // With the first level at three stars too, the perfect achievements complete, and the
        // current value counts all 12 levels.
        buttons[0].SetCompletionStage(3);
        solo.OnPuzzleCompleted(buttons[11], null);
        Assert.True(GameState.GetAchievement("SP_LevelsPerfectStageComplete0"));
        Assert.Equal(12, solo.AllLevelsPerfectCompleteAchievement.GetCurrentValue());
        Assert.Equal(5, Sounds().FindAll(c => c.name == "AchievementSound").Count);

        // After a restart the saved completions are known and not announced again.
        host.LoadScene("game");
        levels = Object.FindObjectOfType<GameLevels>();
        // In the reloaded scene stage 1 reads as completed without playing a sound, and stage 0,
        // which was never tried, stays open.
        levels.CompletionAchievement.completionStages[1].TryCompletion(10);
        Assert.True(levels.CompletionAchievement.completionStages[1].Completed);
        Assert.False(levels.CompletionAchievement.completionStages[0].Completed);
        Assert.Empty(Sounds());
    }
}

public class LocaAndMessageTests
{
    [Fact]
    public void TextsSpritesAndTheStoreBannerFollowTheLocale()
    {
        // The UI culture is saved here and set back in finally, so later tests keep their culture
        // even when an assertion fails.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            Host host = null;
            foreach (string locale in new string[] { "en", "de" })
            {
                // The culture is set before each new host is made, so each host starts under that
                // locale.
                CultureInfo.CurrentUICulture = new CultureInfo(locale);
                host = TestGame.NewHost();
                TestGame.Run(host, "click TapToStart", "wait 1", "click Close", "wait 1");
                // German has no text file of its own: its texts fall back to English.
                Assert.Contains("[TimeAttack] \"Time attack\"", host.Execute("screen"));
                // The logo must be the very sprite loaded from the locale's loca_images folder.
                // The banner sprite and the address opened on click also follow the locale.
                Assert.Same(Resources.Load<Sprite>("loca_images/" + locale + "/logo"), GameObject.Find("Logo").GetComponent<Image>().sprite);
                Assert.Equal("banner_" + locale, GameObject.Find("StoreBanner").GetComponent<Image>().sprite.name);
                Assert.Contains(locale == "de" ? "opened URL: https://www.amazon.de/" : "opened URL: https://www.amazon.com/", host.Execute("click StoreBanner"));
            }

            // A sprite that the locale's folder lacks removes its object.
            GameObject missing = GameScene.UI("Missing", GameObject.Find("MainMenu").transform);
            missing.AddComponent<Image>();
            missing.AddComponent<LocaSprite>().id = "missing";
            host.Execute("wait 0.1");
            // After one frame the LocaSprite, whose id has no sprite in the folder, has destroyed
            // its object. Unity's == null is true for a destroyed object even though the C#
            // reference remains.
            Assert.True(missing == null);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void TheMessageWindowShowsMessagesQuestionsAndInputRequestsAndCallsBack()
    {
        Host host = TestGame.NewHost();
        List<bool> answers = new List<bool>();

        // An error shows the Error header and a single OK button with no yes/no pair, and clicking
        // OK closes the window.
        MessageWindowHandler.SetMessage("Oops", MessageWindowHandler.MessageType.Error);
        string screen = host.Execute("screen");
        Assert.Contains("Header: \"Error\"", screen);
        Assert.Contains("Message: \"Oops\"", screen);
        Assert.Contains("[SingleButton] \"OK\"", screen);
        Assert.DoesNotContain("YesButton", screen);
        host.Execute("click SingleButton");
        Assert.DoesNotContain("message window:", host.Execute("screen"));

        // A question reports the answer through the callback, and No passes false.
        MessageWindowHandler.SetMessage("Delete?", MessageWindowHandler.MessageType.Message, MessageWindowHandler.InteractionType.TrueFalseButton, answers.Add);
        screen = host.Execute("screen");
        Assert.Contains("[YesButton] \"OK\"", screen);
        Assert.Contains("[NoButton] \"Cancel\"", screen);
        host.Execute("click NoButton");
        Assert.Equal(new List<bool> { false }, answers);
        Assert.DoesNotContain("message window:", host.Execute("screen"));

        // An input request uses the given placeholder and button labels. Yes passes true and
        // leaves the typed text in LastInputString.
        MessageWindowHandler.SetInputRequest("Friend?", "name", "Add", "Back", answers.Add);
        screen = host.Execute("screen");
        Assert.Contains("Placeholder: \"name\"", screen);
        Assert.Contains("[YesButton] \"Add\"", screen);
        Assert.Contains("[NoButton] \"Back\"", screen);
        TestGame.Run(host, "type Input bob", "click YesButton");
        Assert.Equal(new List<bool> { false, true }, answers);
        Assert.Equal("bob", MessageWindowHandler.LastInputString);
    }
}
