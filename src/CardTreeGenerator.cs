/*
 * Drives card generation from inspector flags polled in Update, clearing each flag as it is
 * handled so a set flag runs once. Generate copies the inspector settings into the static fields
 * that CardNode reads, clears the database and grows a tree from every layout of every tile. It
 * then optionally shrinks the result and saves it under the data path. Load reads saved cards, and
 * Next, Previous and ViewCard show one stored solution at a time, hiding the previous one first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardTreeGenerator : MonoBehaviour {
    public Tile[] tiles;
    public int maxSpecialTiles;
    public int maxEasyTiles;

    #region testing
    public bool TryDiff;
    public bool Load;
    public int maxSize = 5;
    public bool Generate;
    public int maxTile = 4;
    public int minTile = 3;    
    public bool ViewCard;
    public int CardToVisualize;
    public bool Next, Previous;
    public bool testz;

    private List<CardDatabase.GameCard> internal_GameCards = new List<CardDatabase.GameCard>();
    private int LastVisualized = -1;
    #endregion
    /// <summary>
    /// These statics are assigned from the inspector fields when Generate is handled. Until then
    /// MaxSpecialTiles keeps its initial 2.
    /// </summary>
    public static Tile[] Tiles;
    public static int MaxSize;
    public static int MaxTile;
    public static int MaxSpecialTiles = 2;
    public static int MaxEasyTiles;
    /// <summary>
    /// A value of -1 skips ShrinkDB after generation; any other value is passed to it.
    /// </summary>
    public int MinAreaPercentage; //generationos -1 egesz 0-100 szazalek

    #region debugging
    private void DebugTest() {		        
        CardNode tree1 = new CardNode(new CardTile(6,0,0,0),null);
        CardNode tree2 = new CardNode(new CardTile(6,1,0,0), null);
        CardDatabase.CardDatabaseUtils.GetCardNodeId(tree1);
        CardDatabase.CardDatabaseUtils.GetCardNodeId(tree2);
    }

    /// <summary>
    /// solutionIndex counts solutions across all loaded cards in order, not card indices; a value past the
    /// end shows nothing.
    /// </summary>
    private void DebugViewCard(int solutionIndex, bool enable) {        
        // Disabling hides every tile object in Tile.Tiles, not just those shown for the previous
        // solution.
        if (!enable) {
            foreach (Tile t in Tile.Tiles) {
                t.gameObject.SetActive(false);
            }
            return;
        }

        int counter = 0;
        for (int i = 0; i < internal_GameCards.Count; i++) {
            CardDatabase.GameCard card = internal_GameCards[i];

            foreach (KeyValuePair<int, CardDatabase.TileList> g in card.pSolutions) {
                if (counter == solutionIndex) {
                    // For each tile, disables its TileMover, resets its scale, and moves it to the
                    // stored position and layout before activating it.
                    for (int u = 0; u < g.Value.tPositions.Length; u++) {
                        CardTile r = g.Value.tPositions[u];
                        r.TileRef.gameObject.GetComponent<TileMover>().enabled = false;
                        r.TileRef.gameObject.transform.localScale = Vector3.one;
                        r.TileRef.UpdateCustomPosition(r.xTilePos, r.yTilePos, r.layoutId);
                        r.TileRef.gameObject.SetActive(enable);
                    }
                    return;
                }
                counter++;
            }
        }
    }

    private void Update() {
        if (Next) {
            Next = false;
            ViewCard = true;
            CardToVisualize++;
        }
        if (Previous) {
            Previous = false;
            ViewCard = true;
            CardToVisualize--;
        }
        // Next and Previous only change the index and raise ViewCard, so they are handled in the
        // same frame. A negative or too-large index matches no solution and leaves everything
        // hidden.
        if (ViewCard) {
            if (LastVisualized != -1)
                DebugViewCard(LastVisualized, false);            
            LastVisualized = CardToVisualize;

            ViewCard = false;
            DebugViewCard(LastVisualized, true);            
        }

        if (testz) {
            testz = false;
            DebugTest();
        }

        if (Load) {
            Load = false;
            float sLoad = Time.realtimeSinceStartup;
            internal_GameCards = CardDatabase.LoadCardsMinimal(Application.dataPath+"/GCARDS");
            float eLoad = Time.realtimeSinceStartup - sLoad;
            Debug.Log("loaded after " + eLoad + " s, with " + internal_GameCards.Count + " cards");
        }

        if (Generate) {
            Generate = false;
            MaxSize = maxSize;
            MaxTile = maxTile;
            MaxSpecialTiles = maxSpecialTiles;
            MaxEasyTiles = maxEasyTiles;
            Tiles = tiles;            

            // The measured time covers only ClearDB and tree generation, not shrinking or saving.
            float timer = Time.realtimeSinceStartup;
            CardDatabase.ClearDB();
            GenerateTree();
            
            float lastTimer = Time.realtimeSinceStartup - timer;
            if(MinAreaPercentage != -1)
                CardDatabase.ShrinkDB(MinAreaPercentage);
            CardDatabase.SaveDataBase(CardDatabase.CardDB,true,Application.dataPath+"/GCARDS");
            Debug.Log(String.Format("ended after: {0}s, with {1} cards",lastTimer,CardDatabase.PuzzleCount));            
        }
    }
    #endregion

    /// <summary>
    /// Roots one tree at each layout of each tile, with the tile placed at (0,0). The tile and
    /// layout order sets the order in which nodes reach CardDatabase.
    /// </summary>
    private void GenerateTree() {
		for (int i = 0; i < Tiles.Length; i++) {
			Tile targetTile = Tiles[i];
		    for (int j = 0; j < targetTile.layouts.Length; j++) {
		        CardTile cTile = new CardTile(targetTile.tileId, j, 0,0);
		        CardNode cNode = new CardNode(cTile, null);
                cNode.GenerateCards();
		    }
		}
	}
}
