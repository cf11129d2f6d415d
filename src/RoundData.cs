/*
 * Holds one round's puzzle: Init builds it from XML tile data, PlayRound shows it and HideRound
 * hides it. PlayRound marks the round played even when Init has not run, and then logs an error
 * instead of showing anything.
 */
using UnityEngine;

public class RoundData {
	public RoundData() {
		IsPlayed = false;
		IsInit = false;
	}
	
	public Puzzle RoundPuzzle {get; private set; }
	public bool IsInit {get; private set; }
	public bool IsPlayed {get; private set; }
	
	public void Init(PuzzleListEditor.XMLPuzzleData.XMLTiles[] tiles) {
		RoundPuzzle = new Puzzle(new CardDatabase.TileList(ConvertToPlayable(tiles)), true, true);
		IsInit = true;
	}
	
	public void PlayRound() {
		IsPlayed = true;
		if (IsInit) {
			RoundPuzzle.ShowPuzzle();		
		}
		else {
			Debug.LogError("Trying to play a match with round data not initialized");
		}
	}

	public void HideRound() {
		if(RoundPuzzle != null) RoundPuzzle.HidePuzzle();
	}

	/// <summary>
	/// Copies each XML tile's id, lId and position into a CardTile at the same index; an empty
	/// array gives an empty list.
	/// </summary>
	CardTile[] ConvertToPlayable(PuzzleListEditor.XMLPuzzleData.XMLTiles[] tiles) {
		CardTile[] tileList = new CardTile[tiles.Length];
		for (int i = 0; i < tiles.Length; i++) {
			PuzzleListEditor.XMLPuzzleData.XMLTiles ltile = tiles[i];
			CardTile ptile = new CardTile(ltile.id, ltile.lId, ltile.xpos, ltile.ypos);
			tileList[i] = ptile;
		}
		return tileList;
	}
}
