using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The store of generated cards. A card is one shape of covered cells; its solutions are the tile
/// sets (tile, layout, position) that cover it exactly.
///
/// GCARDS file, plain text, one block per card:
///   card 3x2:110111               the card id: width x height, then the cells row by row
///                                 (y = 0 first, x left to right), 1 = covered
///   1,0,0,0 4,2,1,0               one line per solution: "tileId,layoutId,x,y" per tile
///   1,3,0,0 4,0,2,0
///   (empty line)                  ends the block
/// Tile positions count from the lower left corner of the card's bounds (0,0).
/// </summary>
public static class CardDatabase
{
	/// <summary>
	/// One card shape and its solutions, keyed by solution id (the count of solutions the card had
	/// when it was added).
	/// </summary>
	public class GameCard
	{
		public Dictionary<int, TileList> pSolutions = new Dictionary<int, TileList>();

		/// <summary>
		/// The solution at this position in pSolutions' enumeration order.
		/// </summary>
		public TileList GetSolutionByIndex(int index)
		{
			foreach (TileList tList in pSolutions.Values)
			{
				if (index == 0)
					return tList;
				index--;
			}
			return null;
		}

		internal void AddSolution(TileList tList)
		{
			int id = pSolutions.Count;
			while (pSolutions.ContainsKey(id))
				id++;
			pSolutions.Add(id, tList);
		}
	}

	[Serializable]
	public class TileList
	{
		public CardTile[] tPositions;

		public TileList(CardTile[] tiles)
		{
			tPositions = tiles;
		}
	}

	[Serializable]
	public class RawPuzzleData
	{
		public List<TileList> rawPuzzles = new List<TileList>();

		public RawPuzzleData() {}

		public void AddPuzzle(TileList tList)
		{
			rawPuzzles.Add(tList);
		}
	}

	/// <summary>
	/// The generated cards by card id.
	/// </summary>
	public static Dictionary<string, GameCard> CardDB = new Dictionary<string, GameCard>();

	/// <summary>
	/// The number of puzzles: the solutions of all cards.
	/// </summary>
	public static int PuzzleCount
	{
		get
		{
			int count = 0;
			foreach (GameCard gCard in CardDB.Values)
				count += gCard.pSolutions.Count;
			return count;
		}
	}

	public static void ClearDB()
	{
		CardDB.Clear();
	}

	/// <summary>
	/// Adds the card formed by the node's chain of tiles, with that tile set as a solution. Refuses
	/// it when the card already holds that same solution.
	/// </summary>
	public static bool TryAddNode(CardNode cNode)
	{
		TileList solution = GetNodeSolution(cNode);
		string cardId = GetGridId(CardDatabaseUtils.GetGrid(solution.tPositions));

		GameCard gCard;
		if (!CardDB.TryGetValue(cardId, out gCard))
		{
			gCard = new GameCard();
			CardDB.Add(cardId, gCard);
		}

		foreach (TileList known in gCard.pSolutions.Values)
		{
			if (SameSolution(known, solution))
				return false;
		}

		gCard.AddSolution(solution);
		return true;
	}

	/// <summary>
	/// Drops the solutions whose tiles fill less than minAreaPercentage of their bounds, and the
	/// cards left without one.
	/// </summary>
	public static void ShrinkDB(int minAreaPercentage)
	{
		List<string> emptyCards = new List<string>();

		foreach (KeyValuePair<string, GameCard> card in CardDB)
		{
			List<int> dropped = new List<int>();
			foreach (KeyValuePair<int, TileList> solution in card.Value.pSolutions)
			{
				bool[][] grid = CardDatabaseUtils.GetGrid(solution.Value.tPositions);
				int cells = 0;
				for (int x = 0; x < grid.Length; x++)
					for (int y = 0; y < grid[x].Length; y++)
						if (grid[x][y])
							cells++;

				// Truncated as AreaFilter does: 6 cells in a 3x3 box fill 66%.
				if (cells * 100 / (grid.Length * grid[0].Length) < minAreaPercentage)
					dropped.Add(solution.Key);
			}

			foreach (int id in dropped)
				card.Value.pSolutions.Remove(id);
			if (card.Value.pSolutions.Count == 0)
				emptyCards.Add(card.Key);
		}

		foreach (string cardId in emptyCards)
			CardDB.Remove(cardId);
	}

	/// <summary>
	/// Writes the cards in the GCARDS text form; without overwrite an existing file is kept.
	/// </summary>
	public static void SaveDataBase(Dictionary<string, GameCard> cards, bool overwrite, string path)
	{
		if (!overwrite && File.Exists(path))
			return;

		StreamWriter writer = File.CreateText(path);

		foreach (KeyValuePair<string, GameCard> card in cards)
		{
			writer.WriteLine("card " + card.Key);
			foreach (TileList solution in card.Value.pSolutions.Values)
			{
				StringBuilder line = new StringBuilder();
				foreach (CardTile t in solution.tPositions)
				{
					if (line.Length > 0)
						line.Append(' ');
					line.AppendFormat("{0},{1},{2},{3}", t.tileId, t.layoutId, t.xPos, t.yPos);
				}
				writer.WriteLine(line.ToString());
			}
			writer.WriteLine();
		}

		writer.Close();
	}

	/// <summary>
	/// The cards of a GCARDS file in file order, each with all its solutions.
	/// </summary>
	public static List<GameCard> LoadCardsMinimal(string path)
	{
		List<GameCard> cards = new List<GameCard>();
		GameCard gCard = null;

		foreach (string line in File.ReadAllLines(path))
		{
			if (line.StartsWith("card "))
			{
				gCard = new GameCard();
				cards.Add(gCard);
			}
			else if (line.Trim().Length > 0)
			{
				gCard.AddSolution(ParseSolution(line));
			}
		}

		return cards;
	}

	/// <summary>
	/// The first solution of each card of a GCARDS file, so index i is game card i.
	/// </summary>
	public static List<TileList> LoadRawData(string path)
	{
		List<TileList> rawData = new List<TileList>();
		bool firstOfCard = false;

		foreach (string line in File.ReadAllLines(path))
		{
			if (line.StartsWith("card "))
			{
				firstOfCard = true;
			}
			else if (firstOfCard && line.Trim().Length > 0)
			{
				rawData.Add(ParseSolution(line));
				firstOfCard = false;
			}
		}

		return rawData;
	}

	/// <summary>
	/// The CardTile constructor builds each tile's bounds from its layout.
	/// </summary>
	static TileList ParseSolution(string line)
	{
		string[] tiles = line.Trim().Split(' ');
		CardTile[] tPositions = new CardTile[tiles.Length];

		for (int i = 0; i < tiles.Length; i++)
		{
			string[] values = tiles[i].Split(',');
			tPositions[i] = new CardTile(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]), int.Parse(values[3]));
		}

		return new TileList(tPositions);
	}

	/// <summary>
	/// New tiles for the node's chain (the generator reuses the node's own), moved so the card's
	/// bounds start at the origin, and ordered by tile id.
	/// </summary>
	static TileList GetNodeSolution(CardNode cNode)
	{
		List<CardTile> tiles = new List<CardTile>();
		for (CardNode n = cNode; n != null; n = n.Parent)
			tiles.Add(new CardTile(n.addedTile.tileId, n.addedTile.layoutId,
				n.addedTile.xPos - cNode.CardBounds.Min.x, n.addedTile.yPos - cNode.CardBounds.Min.y));

		tiles.Sort(delegate(CardTile a, CardTile b) { return a.tileId.CompareTo(b.tileId); });
		return new TileList(tiles.ToArray());
	}

	/// <summary>
	/// Both lists ordered by tile id, as GetNodeSolution makes them.
	/// </summary>
	static bool SameSolution(TileList a, TileList b)
	{
		if (a.tPositions.Length != b.tPositions.Length)
			return false;

		for (int i = 0; i < a.tPositions.Length; i++)
		{
			if (a.tPositions[i].tileId != b.tPositions[i].tileId || !a.tPositions[i].ValueCompare(b.tPositions[i]))
				return false;
		}
		return true;
	}

	/// <summary>
	/// "width x height:" and the covered cells from the lowest covered row and column on, row by
	/// row, so the id does not depend on where the shape lies.
	/// </summary>
	static string GetGridId(bool[][] grid)
	{
		int minX = grid.Length, minY = grid[0].Length;
		for (int x = 0; x < grid.Length; x++)
			for (int y = 0; y < grid[x].Length; y++)
				if (grid[x][y])
				{
					minX = Math.Min(minX, x);
					minY = Math.Min(minY, y);
				}

		StringBuilder id = new StringBuilder();
		id.AppendFormat("{0}x{1}:", grid.Length - minX, grid[0].Length - minY);
		for (int y = minY; y < grid[0].Length; y++)
			for (int x = minX; x < grid.Length; x++)
				id.Append(grid[x][y] ? '1' : '0');

		return id.ToString();
	}

	public static class CardDatabaseUtils
	{
		/// <summary>
		/// The id of the cell set that the node's chain of tiles covers; every chain that covers the
		/// same shape gives the same id.
		/// </summary>
		public static string GetCardNodeId(CardNode cNode)
		{
			return GetGridId(GetGrid(GetNodeSolution(cNode).tPositions));
		}

		/// <summary>
		/// The cells covered by the tiles, [x][y], from the origin to the tiles' far edges.
		/// </summary>
		public static bool[][] GetGrid(CardTile[] tiles)
		{
			int width = 0, height = 0, x, y;

			foreach (CardTile t in tiles)
			{
				for (int i = 0; t.GetPoint(i, out x, out y); i++)
				{
					width = Math.Max(width, x + 1);
					height = Math.Max(height, y + 1);
				}
			}

			bool[][] grid = new bool[width][];
			for (int i = 0; i < width; i++)
				grid[i] = new bool[height];

			foreach (CardTile t in tiles)
			{
				for (int i = 0; t.GetPoint(i, out x, out y); i++)
					grid[x][y] = true;
			}

			return grid;
		}
	}
}
