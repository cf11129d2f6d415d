/*
 * A browser over every solution of every game card, grouped by tile count, for choosing which
 * puzzles to keep. Start loads the cards, files each solution as a PuzzleData of card index and
 * solution position under its tile count in Cards, and marks those listed in the keep file
 * (CData.txt under the data path). The user picks a tile count, may narrow it with the active
 * filters, steps through it with the arrow keys and marks puzzles with S and Delete.
 * SaveConfigToFile writes the marks back; static helpers reach the instance through myRef.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Random = System.Random;


public class PuzzleListEditor : MonoBehaviour
{
   
    /// <summary>
    /// One puzzle: a card index into GameCards, a solution position in that card, and the keep
    /// mark. The same objects are shared by Cards and any filtered list, so a mark set through
    /// either is seen by SaveConfigToFile.
    /// </summary>
    public class PuzzleData
    {
        public Boolean Export = false;

        public PuzzleData(int cId, int cListId)
        {
            GCardId = cId;
            GCardTListId = cListId;
        }

        public Int32 GCardId { get;private set; }
        public Int32 GCardTListId { get; private set; }
    }

    public List<CardDatabase.GameCard> GameCards;

    public Text currentCardText;
    public Text currentCardStatus;
    public Text currentActiveListCountText;
    public Text InputFieldSelectCardNumber;

    public GameObject MessagePopup;


    /// <summary>
    /// The key is the number of tiles in a solution, for example every 4-tile solution is in
    /// Cards[4]; it stays null when loading on start is disabled.
    /// </summary>
    public Dictionary<int, List<PuzzleData>> Cards;
    CardTile[] currentVisualizedTiles;

    /// <summary>
    /// Both stay -1 until a list is browsed and are written to PlayerPrefs on quit.
    /// </summary>
    private int currentViewIndex = -1;
    private int currentViewedTCount = -1;

    /// <summary>
    /// The list being stepped through: either a list stored in Cards or a filtered list built from
    /// one.
    /// </summary>
    List<PuzzleData> currentActiveList;

    public PuzzleData currentViewedPuzzle { get; private set; }

    [SerializeField]
    private bool LoadCardsOnStart = false;

    String filePath = "";

    /// <summary>
    /// Set in Awake. Static methods such as GetEditorInfo, ShowMessage and LoadConfigFromFile go
    /// through it, so they need this Awake to have run, and their data (Cards, filePath) needs
    /// Start.
    /// </summary>
    private static PuzzleListEditor myRef;

    void Awake()
    {
        myRef = this;
    }
	// Use this for initialization
	void Start ()
	{
        filePath = Application.dataPath + "/CData";

	    if (!LoadCardsOnStart)
	    {
            Debug.LogWarning("card database loading is disabled!");
	        return;
	    }

        Cards = new Dictionary<int, List<PuzzleData>>();
	    GameCards = CardDatabase.LoadCardsMinimal(Application.dataPath + "/GCARDS");
        for (int i = 0; i < GameCards.Count; i++)
	    {
	        var gCard = GameCards[i];
	        if (gCard == null)
	        {
                Debug.Log("hello there");
	        }
            // solutionId is the position of the solution in the enumeration of pSolutions, not its
            // dictionary key; later lookups pass it to GetSolutionByIndex.
            int solutionId = 0;
	        foreach (KeyValuePair<int, CardDatabase.TileList> tileList in gCard.pSolutions)
	        {
	            CardDatabase.TileList tlist = tileList.Value;
	            List<PuzzleData> list;
	            PuzzleData pData = new PuzzleData(i, solutionId);
                solutionId++;
                // A list is created on first use of a tile count, so Cards only has keys for
                // counts that occur.
                if (Cards.TryGetValue(tlist.tPositions.Length, out list))
                {
                    list.Add(pData);
                }
                else
                {
                    list = new List<PuzzleData>();
                    list.Add(pData);
                    Cards.Add(tlist.tPositions.Length, list);
                }


            }
	    }


        // Marks are restored after every list is built; a missing or malformed keep file returns
        // null and nothing is marked.
        List<PuzzleData> puzzles = LoadConfigFromFile();
        if (puzzles != null)
            foreach (PuzzleData pData in puzzles)
                SetPuzzleData(pData.GCardId, pData.GCardTListId);
        Tile.DisableTiles();
	}

    // Update is called once per frame
    void Update()
    {


        // Right and left arrows step through the list, S keeps and Delete ignores the viewed
        // puzzle, and E calls ExportXMLNew for XML_MP_CARDS.txt in the data path.
        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            Next();
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            Previous();
        }

        if (Input.GetKeyUp(KeyCode.S))
        {
            SetExportCurrentViewCard(true);
        }

        if (Input.GetKeyUp(KeyCode.Delete))
        {
            SetExportCurrentViewCard(false);
        }


        if (Input.GetKeyUp(KeyCode.E))
        {
            ExportXMLNew(Application.dataPath + "/XML_MP_CARDS.txt");
        }
    }

    public void ViewPuzzle(int gId, int gListId)
    {
        // currentViewIndex and the card labels are left alone, so Next and Previous go on from the
        // last position in the active list.
        HidePreviousSelection();

        // The puzzle's own entry in Cards, so that a mark set on it is saved.
        EditorPuzzleData info = GetEditorInfo(gId, gListId);
        currentViewedPuzzle = info != null ? Cards[info.TCount][info.cardIndex] : new PuzzleData(gId, gListId);
        CardDatabase.GameCard currentCard = GameCards[gId];

        currentVisualizedTiles = currentCard.GetSolutionByIndex(gListId).tPositions;
        bool[][] currentGrid = CardDatabase.CardDatabaseUtils.GetGrid(currentVisualizedTiles);

        GameLogic.CreatePlayableLayout(currentGrid);

        foreach (CardTile cardTile in currentVisualizedTiles)
        {
            cardTile.TileRef.gameObject.SetActive(true);
            // Tiles are offset in x by the grid's outer length plus one: with an outer length of
            // 3, a tile at xPos 0 is placed at 4.
            cardTile.TileRef.UpdateCustomPosition(cardTile.xPos + currentGrid.Length + 1, cardTile.yPos, cardTile.layoutId);
        }
    }

    /// <summary>
    /// Searches only the lists for 2 to 6 tiles and returns the first match as its key and index,
    /// so Cards[TCount][cardIndex] is the entry itself; null when no list has the pair. Needs Cards
    /// to be loaded.
    /// </summary>
    public static EditorPuzzleData GetEditorInfo(int gId, int gListId)
    {
        for (int tCount = 2; tCount <= 6; tCount++)
        {
            if (!myRef.Cards.ContainsKey(tCount))
            {
                continue;
            }
            List<PuzzleData> pDatas = myRef.Cards[tCount];
            for (int i = 0; i < pDatas.Count; i++)
            {
                PuzzleData data = pDatas[i];
                if (data.GCardId == gId && gListId == data.GCardTListId)
                {
                    return new EditorPuzzleData()
                    {
                        cardIndex = i,
                        TCount = tCount
                    };
                }
            }
        }

        return null;
    }

    public void SelectCardFromCurrentActiveList(int cId)
    {
        if (currentActiveList == null)
        {
            ShowMessage("No puzzle List selected!");
            return;
        }

        // Out-of-range ids only show a message and keep the current puzzle and index, so Next at
        // the last puzzle stays there.
        if (cId < 0)
        {
            ShowMessage("start of puzzle list reached!");
            return;
        }

        if (cId >= currentActiveList.Count)
        {
            ShowMessage("end of puzzle list reached!");
            return;
        }


        HidePreviousSelection();
        currentViewIndex = cId;
        currentViewedPuzzle = currentActiveList[cId];
        CardDatabase.GameCard currentCard = GameCards[currentViewedPuzzle.GCardId];
        currentVisualizedTiles = currentCard.GetSolutionByIndex(currentViewedPuzzle.GCardTListId).tPositions;

        bool[][] currentGrid = CardDatabase.CardDatabaseUtils.GetGrid(currentVisualizedTiles);

        GameLogic.CreatePlayableLayout(currentGrid);

        foreach (CardTile cardTile in currentVisualizedTiles)
        {
            cardTile.TileRef.gameObject.SetActive(true);
            cardTile.TileRef.UpdateCustomPosition(cardTile.xPos + currentGrid.Length + 1, cardTile.yPos, cardTile.layoutId);
        }

        currentCardText.text = string.Format("Viewing Card Nr:\n {0}", currentViewIndex.ToString());
        // Called with the puzzle's own mark, so it only refreshes the status label.
        SetExportCurrentViewCard(currentViewedPuzzle.Export);
    }

    public void ViewTileCountCards(int TileCount)
    {
        // A tile count that is not in the database yields null, and the next call reports that no
        // list is selected. The count label is then left as it is.
        currentActiveList = SelectCardList(TileCount);

        SelectCardFromCurrentActiveList(0);
        if (currentActiveList == null)
            return;
        currentActiveListCountText.text = string.Format("Card Count:\n {0}", currentActiveList.Count.ToString());
    }

    public List<PuzzleData> SelectCardList(int TileCompositionCount)
    {
        if (!Cards.ContainsKey(TileCompositionCount))
        {
            Debug.LogError(string.Format("Card database does not contain puzzles with tile solve count: {0}", TileCompositionCount));
            return null;
        }

        // Set only on success, so ApplyFiltersToCurrentSelection works on the last valid tile
        // count. The list returned is the one stored in Cards.
        currentViewedTCount = TileCompositionCount;

        return Cards[TileCompositionCount];
    }


    public CardDatabase.TileList GetPuzzleData(PuzzleData pData)
    {
        return GameCards[pData.GCardId].GetSolutionByIndex(pData.GCardTListId);
    }

    public void ApplyFiltersToCurrentSelection()
    {
        // Starts from the full list each time, so switching a filter off brings its puzzles back.
        // Before any tile count is chosen, currentViewedTCount is -1, SelectCardList logs and
        // returns null, and nothing changes.
        List<PuzzleData> cardList = SelectCardList(currentViewedTCount);

        if (cardList == null)
        {
            return;
        }

        currentActiveList = new List<PuzzleData>();
        for (int i = 0; i < cardList.Count; i++)
        {
            PuzzleData pData = cardList[i];
            if (Filter.PuzzleRespectsFilters(GameCards[pData.GCardId], pData.GCardTListId))
            {
                currentActiveList.Add(pData);
            }
        }

        SelectCardFromCurrentActiveList(0);
        currentActiveListCountText.text = string.Format("Card Count:\n {0}", currentActiveList.Count.ToString());
    }

    public void Next()
    {
        SelectCardFromCurrentActiveList(currentViewIndex + 1);
    }

    public void Previous()
    {
        SelectCardFromCurrentActiveList(currentViewIndex - 1);
    }

    public void SelectCardNumberFromInputText()
    {
        int putCardNumber;
        if (!Int32.TryParse(InputFieldSelectCardNumber.text, out putCardNumber))
        {
            ShowMessage("Invalid supplied number!");
            return;
        }
        SelectCardFromCurrentActiveList(putCardNumber);
    }

    public void OnInputTextChanged(String edited)
    {
        if(InputFieldSelectCardNumber.text.Length == 0)
        {
            // An emptied field gets the hint text back, and parsing it in
            // SelectCardNumberFromInputText then fails with the invalid number message.
            InputFieldSelectCardNumber.text ="card ID";
        }
    }



    public void SetExportCurrentFilteredSelection(bool val)
    {
        if (currentActiveList == null)
        {
            ShowMessage("No puzzle List selected!");
            return;
        }

        // Marks every puzzle in the active list, filtered or not; the status label then shows the
        // viewed puzzle's mark.
        foreach (PuzzleData pData in currentActiveList)
        {
            pData.Export = val;
        }
        string exportVal = cstatusIgnore;
        if (currentViewedPuzzle.Export)
        {
            exportVal = cStatusSaved;
        }

        currentCardStatus.text = string.Format("Card status:\n {0}", exportVal);
    }

    public void SetExportCurrentViewCard(bool val)
    {
        if (currentViewedPuzzle == null)
        {
            ShowMessage("No puzzle selected!");
            return;
        }

        currentViewedPuzzle.Export = val;
        string expVal = cstatusIgnore;

        if (currentViewedPuzzle.Export)
        {
            expVal = cStatusSaved;
        }

        currentCardStatus.text = string.Format("Card status:\n {0}", expVal);
    }

    public void SaveConfigToFile()
    {
        // Without loaded cards there is nothing to save, and the file is left as it is.
        if (Cards == null)
            return;

        // File.CreateText overwrites the keep file. Each kept puzzle becomes a line such as
        // [12,0], card index then solution position, ordered by Cards' keys and list positions.
        StreamWriter writer = File.CreateText(filePath+".txt");

        try
        {
            foreach (int intKey in Cards.Keys)
            {
                foreach (PuzzleData pData in Cards[intKey])
                {
                    if (!pData.Export)
                        continue;
                    writer.WriteLine(string.Format("[{0},{1}]", pData.GCardId, pData.GCardTListId));
                }

            }
        }
        finally
        {
            writer.Close();
        }
        ShowMessage(string.Format("Saved info in:\n{0}",filePath));
    }

    public static List<PuzzleData> LoadConfigFromFile(String fPath)
    {
        if (!File.Exists(fPath))
        {
            return null;
        }

        StreamReader reader = File.OpenText(fPath);

        List<PuzzleData> pData = new List<PuzzleData>();

        string puzzleFileText = reader.ReadToEnd();
        reader.Close();
        // Line breaks are removed and ']' splits entries, so "[12,0]\n[7,2]" gives "[12,0", "[7,2"
        // and an empty last piece; the loop skips the last piece, so text after the final ']' is
        // ignored.
        puzzleFileText = puzzleFileText.Replace("\n", String.Empty);
        puzzleFileText = puzzleFileText.Replace("\r", String.Empty);
        string[] puzzleLines = puzzleFileText.Split(']');
        for (int i = 0; i < puzzleLines.Length-1; i++)
        {
            puzzleLines[i] = puzzleLines[i].Replace("[", String.Empty);
            string[] dataPair = puzzleLines[i].Split(new char[] {','});
            // An entry without exactly one comma, or with a part that is not an integer, rejects
            // the whole file and returns null. Int32.TryParse accepts surrounding spaces, so "[12,
            // 0]" still reads.
            if (dataPair.Length != 2)
            {
                ShowMessage("Something horribly wrong happened with the save file\nplease contact your nearest trusted programmer\nfor assistance");
                return null;
            }

            int cId;
            if (!Int32.TryParse(dataPair[0], out cId))
            {
                ShowMessage("Something horribly wrong happened with the save file\nplease contact your nearest trusted programmer\nfor assistance");
                return null;
            }

            int cListId;
            if (!Int32.TryParse(dataPair[1], out cListId))
            {
                ShowMessage("Something horribly wrong happened with the save file\nplease contact your nearest trusted programmer\nfor assistance");
                return null;
            }
            pData.Add(new PuzzleData(cId,cListId));
        }

        return pData;

    }

    public static List<PuzzleData> LoadConfigFromFile()
    {
        // Uses the instance path that Start sets; before Start it is empty and the path is just
        // ".txt".
        return LoadConfigFromFile(myRef.filePath + ".txt");
    }

    public void FilterPuzzles(List<PuzzleData> mpPuzzles)
    {
        // Removes, in place, puzzles with fewer than 4 or more than 5 tiles. i steps back after
        // RemoveAt because the next item moves into slot i: counts 3, 4, 6 end as just 4.
        for (int i = 0; i < mpPuzzles.Count; i++)
        {
            PuzzleData pData = mpPuzzles[i];
            if (GameCards[pData.GCardId].GetSolutionByIndex(pData.GCardTListId).tPositions.Length < 4 ||
                GameCards[pData.GCardId].GetSolutionByIndex(pData.GCardTListId).tPositions.Length > 5)
            {
                mpPuzzles.RemoveAt(i);
                i--;
            }
        }
    }

    public void SetPuzzleData(int cId, int cListId)
    {
        // Marks every matching entry in all lists; a pair that matches nothing changes nothing,
        // and repeated pairs are harmless.
        foreach (List<PuzzleData> dataList in Cards.Values)
        {
            foreach (PuzzleData pData in dataList)
            {
                if (pData.GCardId == cId && pData.GCardTListId == cListId)
                {
                    pData.Export = true;
                }
            }
        }
    }

    public static void ShowMessage(String message)
    {
        // Without an instance the message goes to the error log; otherwise the first Text under
        // the popup shows it.
        if (myRef == null)
        {
            Debug.LogError(message);
            return;
        }
        myRef.MessagePopup.SetActive(true);
        myRef.MessagePopup.GetComponentInChildren<Text>().text = message;
    }

    void HidePreviousSelection()
    {
        // Must run before a new puzzle is shown, since it hides the tiles of the last shown
        // solution before currentVisualizedTiles is replaced.
        GameLogic.DeleteCurrentCard();

        if (currentVisualizedTiles != null)
        {
            foreach (CardTile cardTile in currentVisualizedTiles)
            {
                cardTile.TileRef.gameObject.SetActive(false);
            }
        }
    }

    void OnApplicationQuit()
    {
        // Both values are -1 when nothing was browsed.
        PlayerPrefs.SetInt("cListCount", currentViewedTCount);
        PlayerPrefs.SetInt("cIndex", currentViewIndex);
        PlayerPrefs.Save();
    }

    String cStatusSaved= "Keep";
    String cstatusIgnore = "Ignore";
    /// <summary>
    /// Shared list that each export clears and refills before serializing it.
    /// </summary>
    [XmlArrayAttribute("AllPuzzles"), XmlArrayItem("puzzle")]
    static List<XMLPuzzleData> puzzles;

    public static void ExportXMLNew(string path)
    {

        // Static, but the keep list is read through myRef, so a live editor instance with its path
        // set is needed.
        XmlSerializer serializer = new XmlSerializer(typeof(List<XMLPuzzleData>));
        puzzles = new List<XMLPuzzleData>();
        // Raw tile lists from the card file, indexed by the GCardId of each kept pair.
        List<CardDatabase.TileList> GameCards = CardDatabase.LoadRawData(Application.dataPath + "/GCARDS");

        // A missing or malformed kept list is null here, and the file is left as it was.
        var puzzleList = LoadConfigFromFile();
        if (puzzleList == null)
            return;
        FileStream fileStream = new FileStream(path, FileMode.Create);

        foreach (var puzdat in puzzleList)
        {
            var tlist = GameCards[puzdat.GCardId];
            // Only entries of 4 or 5 tiles are written, the same range as FilterPuzzles.
            if (tlist.tPositions.Length < 4 || tlist.tPositions.Length > 5)
            {
                continue;
            }
            puzzles.Add(new XMLPuzzleData(tlist));
        }

        serializer.Serialize(fileStream, puzzles);
        fileStream.Close();
    }

    public void ExportXML(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(List<XMLPuzzleData>));
        // Create truncates an existing file, so no old bytes are left at its end.
        FileStream fileStream = new FileStream(path, FileMode.Create);
        puzzles = new List<XMLPuzzleData>();

        // Writes every solution of every loaded card, whatever its mark or tile count.
        foreach (CardDatabase.GameCard gcard in GameCards)
        {
            foreach (KeyValuePair<int, CardDatabase.TileList> kv in gcard.pSolutions)
            {
                puzzles.Add(new XMLPuzzleData(kv.Value));
            }
        }


        serializer.Serialize(fileStream, puzzles);
        fileStream.Close();
    }

    /// <summary>
    /// XML form of one solution: its tiles in tPositions order. XmlSerializer needs the public
    /// parameterless constructors here and in XMLTiles to read such files back.
    /// </summary>
    public class XMLPuzzleData
    {
        [XmlArrayAttribute("TileComposition"), XmlArrayItem("Tile")]
        public List<XMLTiles> tComposition;

        public XMLPuzzleData()
        {
            
        }

        public XMLPuzzleData(CardDatabase.TileList tComp)
        {
            tComposition = new List<XMLTiles>();
            foreach (CardTile cardTile in tComp.tPositions)
            {
                tComposition.Add(new XMLTiles(cardTile));
            }
        }

        public class XMLTiles
        {
            [XmlElement("TileId")] public int id;
            [XmlElement("xPos")] public int xpos;
            [XmlElement("yPos")] public int ypos;
            [XmlElement("LayoutId")] public int lId;

            public XMLTiles()
            {
            }

            public XMLTiles(CardTile cTile)
            {
                id = cTile.tileId;
                xpos = cTile.xPos;
                ypos = cTile.yPos;
                lId = cTile.layoutId;
            }
        }
    }

    /// <summary>
    /// Where a puzzle sits in Cards: TCount is the key and cardIndex the position in that list.
    /// </summary>
    public class EditorPuzzleData
    {
        public int TCount;
        public int cardIndex;
    }
}
