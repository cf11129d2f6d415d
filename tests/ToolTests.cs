/*
 * Runs the puzzle tool scenes (card generator, puzzle list editor, level editor) on a private copy
 * of the data folder and checks what they show, save and load. It then tests the card rules, the
 * card database, the filters and the file readers directly. NewTool makes the copy and opens a new
 * host on it, and keeps the copy's path in the data field for the tests' own file checks. Dispose
 * clears EngineHost.DataPath so that later tests use the shipped data again. Many checks read
 * static state such as CardDatabase.CardDB and the generator limits, which a tool scene or an
 * earlier call leaves set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The puzzle tools through their scenes, on a copy of the shipped data (the tools write to it),
/// and the rules that they rest on.
/// </summary>
public class ToolTests : IDisposable
{
    /// <summary>
    /// Root of the data copy made by the last NewTool call; it is null until then.
    /// </summary>
    string data;

    // A host on a fresh copy of the shipped data folder.
    Host NewTool(string scene)
    {
        // Clearing DataPath first makes it report the shipped folder again, even after an earlier
        // test pointed it at a copy.
        EngineHost.DataPath = null;
        string shipped = EngineHost.DataPath;
        // A random folder name keeps each test's copy apart from the others.
        data = Path.Combine(Path.GetTempPath(), "game-tools-" + Path.GetRandomFileName());
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            // The relative path keeps the folder layout, and CreateDirectory makes each subfolder
            // before its files are copied.
            string copy = Path.Combine(data, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        EngineHost.LogToConsole = false;
        // The host's preferences are written to a file inside the copy as well.
        Host host = new Host(data, Path.Combine(data, "prefs.txt"));
        host.LoadScene(scene);
        return host;
    }

    // The other tests run on the shipped data.
    public void Dispose()
    {
        EngineHost.DataPath = null;
    }

    static T Find<T>() where T : Component
    {
        return Object.FindObjectOfType<T>();
    }

    // The puzzle list editor's count of the listed puzzles.
    static int Count(string screen)
    {
        // The screen prints a line break as a backslash and n, so the text after the split starts
        // with the count, which runs up to the next quote.
        return int.Parse(screen.Split("Card Count:\\n ")[1].Split('"')[0]);
    }

    /// <summary>
    /// Builds a card with one solution, stored under key 0, from the given tiles; the filter tests
    /// ask about solution 0.
    /// </summary>
    static CardDatabase.GameCard Card(params CardTile[] tiles)
    {
        CardDatabase.GameCard card = new CardDatabase.GameCard();
        card.pSolutions.Add(0, new CardDatabase.TileList(tiles));
        return card;
    }

    [Fact]
    public void TheGeneratorMakesSavesLoadsAndShowsTheCards()
    {
        Host host = NewTool("generator");
        // Generates cards of up to three tiles. The last log line reports the count, and the saved
        // GCARDS file holds as many cards as the database.
        TestGame.Run(host, "set CardTreeGenerator maxTile 3", "set CardTreeGenerator Generate true");
        Assert.Contains("with " + CardDatabase.PuzzleCount + " cards", EngineHost.LogLines[EngineHost.LogLines.Count - 1]);
        Assert.Equal(CardDatabase.CardDB.Count, CardDatabase.LoadCardsMinimal(data + "/GCARDS").Count);

        host.Execute("set CardTreeGenerator Load true");
        Assert.Contains("with " + CardDatabase.CardDB.Count + " cards", EngineHost.LogLines[EngineHost.LogLines.Count - 1]);
        // The first card: tile 2 along the bottom, 5 and 7 above it, each cell covered once.
        string first = TestGame.Run(host, "set CardTreeGenerator ViewCard true", "screen");
        // The legend maps letters to tile ids. Next must show another card, and Previous must
        // bring back exactly the same text.
        Assert.Contains("(B=2 E=5 G=7: letter=tile id)", first);
        Assert.Contains("|BBB|", first);
        Assert.DoesNotContain("+", first);
        string next = TestGame.Run(host, "set CardTreeGenerator Next true", "screen");
        Assert.NotEqual(first, next);
        Assert.Equal(first, TestGame.Run(host, "set CardTreeGenerator Previous true", "screen"));
    }

    [Fact]
    public void ThePuzzleListEditorBrowsesFiltersKeepsSavesAndExports()
    {
        Host host = NewTool("puzzle-editor");
        PuzzleListEditor editor = Find<PuzzleListEditor>();
        // threes is the number of three-tile puzzles, so card numbers run from 0 to threes − 1.
        int threes = editor.Cards[3].Count;
        string screen = TestGame.Run(host, "click Tiles3", "wait 1", "screen");
        Assert.Contains("CardCount: \"Card Count:\\n " + threes + "\"", screen);
        Assert.Contains("CurrentCard: \"Viewing Card Nr:\\n 0\"", screen);
        // The shipped list keeps the first solution of each card.
        Assert.Contains("CardStatus: \"Card status:\\n Keep\"", screen);
        Assert.Contains("  z= -1.5 |... BBB|", screen);

        // Next and the right arrow each step forward one card, and the left arrow and Previous
        // step back. Stepping back before card 0 shows a message, and Close dismisses it.
        Assert.Contains("Nr:\\n 2", TestGame.Run(host, "click Next", "key RightArrow", "screen"));
        Assert.Contains("Nr:\\n 1", TestGame.Run(host, "key LeftArrow", "screen"));
        Assert.Contains("Message: \"start of puzzle list reached!\"", TestGame.Run(host, "click Previous", "click Previous", "screen"));
        Assert.Contains("Nr:\\n 0", TestGame.Run(host, "click Close", "screen"));
        // A non-number, or the number one past the last card, shows a message; a valid number
        // jumps to that card.
        Assert.Contains("Message: \"Invalid supplied number!\"", TestGame.Run(host, "type CardNumber x", "screen"));
        Assert.Contains("Message: \"end of puzzle list reached!\"", TestGame.Run(host, "type CardNumber " + threes, "screen"));
        Assert.Contains("Nr:\\n 5", TestGame.Run(host, "type CardNumber 5", "screen"));
        // Ignore and Delete mark the card as ignored, and S marks it as kept.
        Assert.Contains("Card status:\\n Ignore", TestGame.Run(host, "click Ignore", "screen"));
        Assert.Contains("Card status:\\n Keep", TestGame.Run(host, "key S", "screen"));
        Assert.Contains("Card status:\\n Ignore", TestGame.Run(host, "key Delete", "screen"));

        // Include tile 5, exclude tile 6: the list narrows to those puzzles.
        screen = TestGame.Run(host, "click Tile5", "click Tile6", "click Tile6", "click ApplyFilters", "screen");
        // One click includes a tile (green) and a second click excludes it (red).
        Assert.Contains("[Tile5] green", screen);
        Assert.Contains("[Tile6] red", screen);
        // The filtered count must lie strictly between 0 and threes.
        Assert.InRange(Count(screen), 1, threes - 1);
        // Everything of the filtered list ignored, then the shown one kept; the other kept puzzles stay.
        TestGame.Run(host, "click IgnoreAll", "click Keep", "click SavePuzzles");
        Assert.Contains("Message: \"Saved info in:", host.Execute("screen"));
        // The saved kept list is read back from CData.txt. Of the three-tile puzzles that pass the
        // filters, only the shown one is left.
        List<PuzzleListEditor.PuzzleData> kept = PuzzleListEditor.LoadConfigFromFile(data + "/CData.txt");
        PuzzleListEditor.PuzzleData shown = Assert.Single(kept.FindAll(p => editor.GetPuzzleData(p).tPositions.Length == 3
            && Filter.PuzzleRespectsFilters(editor.GameCards[p.GCardId], p.GCardTListId)));
        Assert.Equal(editor.currentViewedPuzzle.GCardId, shown.GCardId);
        // Five-tile puzzles kept before remain in the saved list.
        Assert.Contains(kept, p => editor.GetPuzzleData(p).tPositions.Length == 5);

        // The area filter: of 4 tiles, the cards that fill their bounds wholly.
        TestGame.Run(host, "click ResetFilters", "click Tiles4", "click AreaOn", "type MinArea 100", "click ApplyFilters");
        // A minimum area of 100 leaves some, but not all, of the four-tile cards.
        Assert.InRange(Count(host.Execute("screen")), 1, editor.Cards[4].Count - 1);

        // E exports the kept puzzles of 4 and 5 tiles.
        File.Delete(data + "/XML_MP_CARDS.txt");
        host.Execute("key E");
        string xml = File.ReadAllText(data + "/XML_MP_CARDS.txt");
        // Counting the opening tags gives the number of exported puzzles, which must match the
        // kept puzzles with four or more tiles.
        int exported = xml.Split("<XMLPuzzleData>").Length - 1;
        Assert.Equal(kept.FindAll(p => editor.GetPuzzleData(p).tPositions.Length >= 4).Count, exported);
        Assert.True(exported > 0);
        // Without a kept list the file stays as it was.
        File.Delete(data + "/CData.txt");
        // With CData.txt gone, E writes nothing and the earlier export stays unchanged.
        host.Execute("key E");
        Assert.Equal(xml, File.ReadAllText(data + "/XML_MP_CARDS.txt"));

        // The export of every puzzle replaces a longer file wholly.
        string all = data + "/all.txt";
        // Exporting over a file that has extra text at its end must leave exactly the first
        // export, so the write replaces the whole file.
        editor.ExportXML(all);
        string first = File.ReadAllText(all);
        File.AppendAllText(all, "<!-- an older, longer file -->");
        editor.ExportXML(all);
        Assert.Equal(first, File.ReadAllText(all));
    }

    [Fact]
    public void TheLevelEditorEditsTheLevelsAndSavesThemForTheGame()
    {
        Host host = NewTool("level-editor");
        LevelEditorManager levels = Find<LevelEditorManager>();
        // The shipped list has 12 rows, and the screen includes lvl: 11, so row labels count from
        // 0. Puzzles are shown as tile count and card id.
        Assert.Equal(12, levels.LevelContainer.childCount);
        string screen = host.Execute("screen");
        Assert.Contains("Index: \"lvl: 11\"", screen);
        Assert.Contains("PuzzleID: \"T: 3 - C: 0\"", screen);

        // A new row after the first: its settings copied, no puzzle yet.
        Assert.Contains("(Background red)", TestGame.Run(host, "click InsertNewPuzzle", "screen"));
        // The inserted row is at index 1. A GameCardId of −1 marks a row with no puzzle, and the
        // 60-second limit is copied from the first row.
        EditorGameLevel row = levels.LevelContainer.GetChild(1).GetComponent<EditorGameLevel>();
        Assert.Equal(-1, row.exportableData.GameCardId);
        Assert.Equal(60, row.exportableData.MaxCompletionTime);
        // The #1 suffix targets the controls of row 1.
        TestGame.Run(host, "click Flip#1", "type Gems#1 3", "type MaxTime#1 45", "type Stage2#1 20", "type Stage3#1 10");
        Assert.True(row.exportableData.CanFlip);
        Assert.Equal(3, row.exportableData.GemRewarded);

        // A puzzle already in the list is refused; a new one is taken.
        TestGame.Run(host, "click Tiles3", "click AddCurrentPuzzle#1");
        // The three-tile card 0 is already used by the row at position 0, so the new row keeps −1.
        Assert.Contains("Message: \"Puzzle already contained in list, position: 0\"", host.Execute("screen"));
        Assert.Equal(-1, row.exportableData.GameCardId);
        // After the message is closed, the first five-tile card is accepted.
        screen = TestGame.Run(host, "click Close", "click Tiles5", "click AddCurrentPuzzle#1", "screen");
        Assert.Contains("PuzzleID: \"T: 5 - C: 0\"", screen);
        Assert.Equal(levels.EditorPuzzleManager.currentViewedPuzzle.GCardId, row.exportableData.GameCardId);
        // Watching the row shows its card (5 cells wide) with its tiles beside it.
        Assert.Contains("|..... ", TestGame.Run(host, "click Tiles3", "click WatchPuzzle#1", "wait 1", "screen"));

        // A row appended at the end, saved (the game leaves out a level with no puzzle), then it and
        // the last level deleted.
        Assert.EndsWith("(Background red)", TestGame.Run(host, "click Append", "screen").Split("Index: \"lvl: 13\"")[0].TrimEnd());
        // With 14 rows, one of them without a puzzle, the saved file holds 13 levels.
        host.Execute("click SaveLevels");
        Assert.Equal(13, LevelEditorManager.LoadSinglePlayerLevelsFromFile(data + "/PData", CardDatabase.LoadRawData(data + "/GCARDS")).Count);
        // Deleting row 13 (the appended one) and row 12 (the former last level) leaves 12 rows.
        TestGame.Run(host, "click Delete#13", "click Delete#12");
        Assert.Equal(12, levels.LevelContainer.childCount);
        host.Execute("click SaveLevels");
        Assert.Contains("saved level config", host.Execute("screen"));

        // The game's level list reads the saved levels.
        host.LoadScene("game");
        LevelManager list = null;
        // Keeps the first LevelManager found among the loaded scene's objects.
        foreach (GameObject go in EngineHost.AllGameObjects)
            list = list ?? go.GetComponent<LevelManager>();
        Assert.Equal(12, list.LevelListContainer.childCount);
        // The second level is the inserted row: the five-tile puzzle, 45 seconds, and the 3 gems
        // that were typed, which the game reads as reward type 2.
        SoloPlayPuzzle second = list.LevelListContainer.GetChild(1).GetComponent<GameLevelButton>().PuzzleRef;
        Assert.Equal(5, second.OriginalSolutionTiles.Length);
        Assert.Equal(45f, second.MaxCompletionTime);
        Assert.Equal(2, second.GemRewardType);
    }

    static EditorGameLevel Row(LevelEditorManager levels, int index)
    {
        return levels.LevelContainer.GetChild(index).GetComponent<EditorGameLevel>();
    }

    [Fact]
    public void ACardTakesEachTileOnceAndAtMostTheEasyAndSpecialTilesAllowed()
    {
        // Tile.Tiles index k holds tile id k + 1, as the two-tile generator test shows by getting
        // ids 2 and 5 from indices 1 and 4. The card here holds tiles 5 and 2.
        NewTool("generator");
        CardTreeGenerator.MaxSpecialTiles = 0;
        CardTreeGenerator.MaxEasyTiles = 1;
        CardNode card = new CardNode(new CardTile(5, 0, 0, 1), new CardNode(new CardTile(2, 0, 0, 0), null));
        // Tile 5 is already on the card, so it is refused.
        Assert.False(CardNode.respectsRules(card, Tile.Tiles[4]));
        // Tile 3 would exceed the limit of one easy tile, and it is accepted below once the limit
        // is 2.
        Assert.False(CardNode.respectsRules(card, Tile.Tiles[2]));
        Assert.True(CardNode.respectsRules(card, Tile.Tiles[6]));
        // Tile 10 is refused while no special tiles are allowed and accepted once one is.
        Assert.False(CardNode.respectsRules(card, Tile.Tiles[9]));
        CardTreeGenerator.MaxSpecialTiles = 1;
        Assert.True(CardNode.respectsRules(card, Tile.Tiles[9]));
        CardTreeGenerator.MaxEasyTiles = 2;
        Assert.True(CardNode.respectsRules(card, Tile.Tiles[2]));
    }

    [Fact]
    public void TheDatabaseRefusesAKnownCardAndGivesItsGrid()
    {
        NewTool("generator");
        // ClearDB empties the static database that the generator scene may have filled.
        CardDatabase.ClearDB();
        CardNode root = new CardNode(new CardTile(2, 0, 0, 0), null);
        // Each CardNode links the new tile to its parent chain. The first add succeeds, and the
        // identical one is refused.
        Assert.True(CardDatabase.TryAddNode(new CardNode(new CardTile(5, 0, 0, 1), root)));
        Assert.False(CardDatabase.TryAddNode(new CardNode(new CardTile(5, 0, 0, 1), root)));
        // The same tiles elsewhere on the table are the same card.
        Assert.False(CardDatabase.TryAddNode(new CardNode(new CardTile(5, 0, 2, 3), new CardNode(new CardTile(2, 0, 2, 2), null))));
        // Tile 5 one column further over makes a different shape, so it is a new card.
        Assert.True(CardDatabase.TryAddNode(new CardNode(new CardTile(5, 0, 1, 1), root)));
        Assert.Equal(2, CardDatabase.CardDB.Count);
        Assert.Equal(2, CardDatabase.PuzzleCount);

        // Tile 2 upright (layout 1) at x 0, the square beside it one row up: [x][y].
        bool[][] grid = CardDatabase.CardDatabaseUtils.GetGrid(new CardTile[] { new CardTile(2, 1, 0, 0), new CardTile(5, 0, 1, 1) });
        // The grid is indexed [x][y]. Column 0 is the upright tile 2 over rows 0 to 2, and columns
        // 1 and 2 hold the square in rows 1 and 2.
        Assert.Equal(3, grid.Length);
        Assert.Equal(new bool[] { true, true, true }, grid[0]);
        Assert.Equal(new bool[] { false, true, true }, grid[1]);
        Assert.Equal(new bool[] { false, true, true }, grid[2]);
    }

    [Fact]
    public void TheGeneratorOnTwoTilesThenShrinkSaveAndLoad()
    {
        Host host = NewTool("generator");
        // Limits the generator to tiles 2 and 5, and a MinAreaPercentage of −1 keeps every card
        // for the count.
        Find<CardTreeGenerator>().tiles = new Tile[] { Tile.Tiles[1], Tile.Tiles[4] };
        TestGame.Run(host, "set CardTreeGenerator maxTile 2", "set CardTreeGenerator MinAreaPercentage -1", "set CardTreeGenerator Generate true");
        // Tile 2 beside or above the square in each of its two layouts: sixteen cards of 7 cells.
        Assert.Equal(16, CardDatabase.CardDB.Count);
        Assert.Equal(16, CardDatabase.PuzzleCount);
        foreach (KeyValuePair<string, CardDatabase.GameCard> card in CardDatabase.CardDB)
        {
            // Card keys hold a size, a colon and the cell flags; removing the zeros leaves seven
            // set cells. Each card's first solution lists tile 2, then tile 5.
            Assert.Equal(7, card.Key.Split(':')[1].Replace("0", "").Length);
            Assert.Equal(new int[] { 2, 5 }, Array.ConvertAll(card.Value.GetSolutionByIndex(0).tPositions, t => t.tileId));
        }

        // 7 cells fill 77% of a 3 x 3 card, less of the longer ones.
        CardDatabase.ShrinkDB(77);
        // 7 of 9 cells is about 77.8%, which is at least 77, so only the six 3 x 3 cards remain.
        Assert.Equal(6, CardDatabase.CardDB.Count);
        Assert.All(CardDatabase.CardDB.Keys, id => Assert.StartsWith("3x3:", id));

        string path = data + "/small";
        // The card set is saved with overwrite on. The minimal and raw loaders both return the
        // cards in the dictionary's order, with matching tile ids and values.
        CardDatabase.SaveDataBase(CardDatabase.CardDB, true, path);
        List<CardDatabase.GameCard> loaded = CardDatabase.LoadCardsMinimal(path);
        List<CardDatabase.TileList> raw = CardDatabase.LoadRawData(path);
        Assert.Equal(6, loaded.Count);
        Assert.Equal(6, raw.Count);
        int i = 0;
        foreach (CardDatabase.GameCard card in CardDatabase.CardDB.Values)
        {
            CardTile[] saved = card.GetSolutionByIndex(0).tPositions, back = loaded[i].GetSolutionByIndex(0).tPositions;
            for (int k = 0; k < saved.Length; k++)
            {
                Assert.Equal(saved[k].tileId, back[k].tileId);
                Assert.True(saved[k].ValueCompare(back[k]) && saved[k].ValueCompare(raw[i].tPositions[k]));
            }
            i++;
        }
        // Without overwrite an existing file stays.
        CardDatabase.SaveDataBase(new Dictionary<string, CardDatabase.GameCard>(), false, path);
        // Saving an empty dictionary without overwrite leaves the six cards in the file.
        Assert.Equal(6, CardDatabase.LoadCardsMinimal(path).Count);
        // 77.8% is below 78, so the database is emptied.
        CardDatabase.ShrinkDB(78);
        Assert.Empty(CardDatabase.CardDB);
    }

    [Fact]
    public void TheTileAndAreaFilters()
    {
        Host host = NewTool("puzzle-editor");
        TileFilterManager tiles = Find<TileFilterManager>();
        AreaFilter area = Find<AreaFilter>();
        // Tiles 2 and 5: 7 cells in a 3 x 3 box, 77%.
        CardDatabase.GameCard card = Card(new CardTile(2, 0, 0, 0), new CardTile(5, 0, 0, 1));
        // With no tile filter the card passes, and including tile 5, which it has, keeps it
        // passing.
        Assert.True(tiles.PuzzleRespectsFilter(card, 0));
        host.Execute("click Tile5");
        Assert.True(tiles.PuzzleRespectsFilter(card, 0));
        host.Execute("click Tile3");
        // Including tile 3, which the card lacks, rejects it. The second click switches tile 3 to
        // excluded, which the card also lacks, so it passes.
        Assert.False(tiles.PuzzleRespectsFilter(card, 0));
        host.Execute("click Tile3");
        Assert.True(tiles.PuzzleRespectsFilter(card, 0));
        TestGame.Run(host, "click Tile2", "click Tile2");
        // Excluding tile 2, which the card holds, rejects it, and Reset clears all tile states.
        Assert.False(tiles.PuzzleRespectsFilter(card, 0));
        host.Execute("click ResetFilters");
        Assert.True(tiles.PuzzleRespectsFilter(card, 0));

        host.Execute("type MinArea 78");
        // The minimum area only counts once the area filter is switched on: 78 rejects the 77.8%
        // card, and 77 lets it pass.
        Assert.True(area.PuzzleRespectsFilter(card, 0));
        host.Execute("click AreaOn");
        Assert.False(area.PuzzleRespectsFilter(card, 0));
        Assert.False(Filter.PuzzleRespectsFilters(card, 0));
        host.Execute("type MinArea 77");
        Assert.True(area.PuzzleRespectsFilter(card, 0));
        host.Execute("type MinArea x");
        // After a non-numeric minimum is typed, the combined filters pass the card again.
        Assert.True(Filter.PuzzleRespectsFilters(card, 0));
    }

    [Fact]
    public void TheKeptListFileAndTheMultiplayerRule()
    {
        Host host = NewTool("puzzle-editor");
        string path = data + "/kept.txt";
        // Each line holds a card id and a solution index in brackets.
        File.WriteAllText(path, "[3,1]\n[5,0]\n");
        List<PuzzleListEditor.PuzzleData> kept = PuzzleListEditor.LoadConfigFromFile(path);
        Assert.Equal(2, kept.Count);
        Assert.Equal(3, kept[0].GCardId);
        Assert.Equal(1, kept[0].GCardTListId);
        Assert.Equal(5, kept[1].GCardId);
        foreach (string bad in new string[] { "[3,1]\n[x,0]\n", "[3,1,2]" })
        {
            File.WriteAllText(path, bad);
            Assert.Null(PuzzleListEditor.LoadConfigFromFile(path));
        }
        Assert.Contains("Message: \"Something horribly wrong", host.Execute("screen"));
        // A missing kept-list file gives null, and a missing level file gives an empty list and
        // logs that it does not exist.
        Assert.Null(PuzzleListEditor.LoadConfigFromFile(data + "/none.txt"));
        Assert.Empty(LevelEditorManager.LoadSinglePlayerLevelsFromFile(data + "/none", new List<CardDatabase.TileList>()));
        Assert.Contains("does not exist", EngineHost.LogLines[EngineHost.LogLines.Count - 1]);

        // Only the puzzles of 4 and 5 tiles are for the multiplayer game.
        PuzzleListEditor editor = Find<PuzzleListEditor>();
        List<PuzzleListEditor.PuzzleData> puzzles = new List<PuzzleListEditor.PuzzleData> {
            editor.Cards[3][0], editor.Cards[3][1], editor.Cards[4][0], editor.Cards[5][0], editor.Cards[3][2] };
        // FilterPuzzles removes the three-tile puzzles from the list in place and keeps the others
        // in their order.
        editor.FilterPuzzles(puzzles);
        Assert.Equal(new PuzzleListEditor.PuzzleData[] { editor.Cards[4][0], editor.Cards[5][0] }, puzzles);
    }

    [Fact]
    public void TheLevelEditorCopiesOnInsertAndFindsAPuzzleOnce()
    {
        NewTool("level-editor");
        LevelEditorManager levels = Find<LevelEditorManager>();
        // InsertNew places the copy right after the given row and renumbers the rows below it.
        EditorGameLevel first = Row(levels, 0), copy = levels.InsertNew(first);
        Assert.Same(copy, Row(levels, 1));
        Assert.Equal("lvl: 2", Row(levels, 2).Index.text);
        // The copy has its own data object with the same values, so changing its gems leaves the
        // first row at 1.
        Assert.NotSame(first.exportableData, copy.exportableData);
        Assert.Equal(first.exportableData.MaxCompletionTime, copy.exportableData.MaxCompletionTime);
        Assert.Equal(first.exportableData.GameCardId, copy.exportableData.GameCardId);
        copy.OnGemRewardedChanged("3");
        Assert.Equal(1, first.exportableData.GemRewarded);

        // The copy holds the same puzzle: the list finds the first row with it.
        PuzzleListEditor.PuzzleData puzzle = new PuzzleListEditor.PuzzleData(Row(levels, 5).exportableData.GameCardId, 0);
        Assert.Equal(5, levels.HasPuzzleInList(puzzle));
        Assert.Equal(-1, levels.HasPuzzleInList(null));
        // After it is cleared, the copy still cannot take row 5's card, which another row holds;
        // card 1, which no row holds, is accepted.
        copy.SetPuzzle(null);
        levels.EditorPuzzleManager.ViewPuzzle(puzzle.GCardId, 0);
        levels.AddCurrentPuzzleToGameLevel(copy);
        Assert.Equal(-1, copy.exportableData.GameCardId);
        levels.EditorPuzzleManager.ViewPuzzle(1, 0);
        levels.AddCurrentPuzzleToGameLevel(copy);
        Assert.Equal(1, copy.exportableData.GameCardId);

        // A mark on the viewed puzzle is saved.
        Assert.Contains(PuzzleListEditor.LoadConfigFromFile(), p => p.GCardId == 1 && p.GCardTListId == 0);
        // Called without an argument, LoadConfigFromFile reads the default kept list, which holds
        // card 1, solution 0, until the viewed card is unmarked and the list is saved.
        levels.EditorPuzzleManager.SetExportCurrentViewCard(false);
        levels.EditorPuzzleManager.SaveConfigToFile();
        Assert.DoesNotContain(PuzzleListEditor.LoadConfigFromFile(), p => p.GCardId == 1 && p.GCardTListId == 0);
    }
}
