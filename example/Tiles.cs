using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's tile set: one tile for each slot of Tile.Tiles (ids 1 to 29). Each tile has eight
/// layouts, the four turns unflipped and then the four turns flipped, as Puzzle expects (a
/// mirror-symmetric tile only its distinct turns, see Distinct); a layout's
/// cells are the model's cells under that turn and flip, so the renderer box and the colliders
/// (layer 8, one per cell) cover exactly the cells that TileMover reports.
/// </summary>
public static class Tiles
{
	/// <summary>
	/// The shapes, top row first ('X' covered); tile id = index + 1.
	/// </summary>
	public static readonly string[] Shapes =
	{
		"XX", "XXX", "X./XX", "XXXX", "XX/XX", "XXX/.X.", "X../XXX", ".XX/XX.",
		".XX/XX./.X.", "XXXXX", "X.../XXXX", ".XXX/XX..", "XX/XX/X.", "XXX/.X./.X.", "X.X/XXX",
		"X../X../XXX", "X../XX./.XX", ".X./XXX/.X.", ".X../XXXX", "XX./.X./.XX",
		"X", "XX", "XXX", "X./XX", "XX/XX", "XXX/.X.", "X../XXX", ".XX/XX.", "XXXX",
	};

	public const int TileLayer = 8;
	public const float Thickness = 0.5f;

	public static Tile[] Build()
	{
		Material tileMaterial = new Material(new Shader("Standard"));
		Material shadowMaterial = new Material(new Shader("Sprites/Default"));
		Transform parent = new GameObject("Tiles").transform;
		Tile[] tiles = new Tile[Shapes.Length];

		for (int i = 0; i < Shapes.Length; i++)
		{
			List<Vector3> cells = ShapeCells(Shapes[i]);
			GameObject root = new GameObject("Tile" + (i + 1));
			root.transform.SetParent(parent, false);
			root.transform.localPosition = new Vector3(0f, Thickness / 2f, 0f);

			Tile tile = root.AddComponent<Tile>();
			tile.tileId = i + 1;
			tile.Area = cells.Count;
			tile.canFlip = true;
			tile.isEasyTile = cells.Count <= 3;
			tile.isSpecial = cells.Count == 5;
			tile.rotationLayoutMap = new List<RotationLayoutMapping>();
			tile.positions = new List<TilePosition>();
			tile.layouts = new TileLayout[8];
			for (int k = 0; k < 8; k++)
				tile.layouts[k] = Layout(cells, (k % 4) * 90f, k >= 4);
			if (SameCells(tile.layouts[0], tile.layouts[4]))
				Distinct(tile);

			GameObject flip = new GameObject("FlipTransform");
			flip.transform.SetParent(root.transform, false);
			GameObject model = new GameObject("TileModel");
			model.transform.SetParent(flip.transform, false);
			model.layer = TileLayer;
			MeshRenderer renderer = model.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = tileMaterial;
			renderer.localBounds = new Bounds(Vector3.zero, new Vector3(tile.layouts[0].width, Thickness, tile.layouts[0].height));
			foreach (Vector3 cell in cells)
			{
				BoxCollider box = model.AddComponent<BoxCollider>();
				box.center = cell;
				box.size = new Vector3(1f, Thickness, 1f);
			}

			GameObject shadow = new GameObject("Shadow");
			shadow.transform.SetParent(root.transform, false);
			GameObject shadowSprite = new GameObject("ShadowSprite");
			shadowSprite.transform.SetParent(shadow.transform, false);
			shadowSprite.AddComponent<SpriteRenderer>().sharedMaterial = shadowMaterial;

			TileMover mover = root.AddComponent<TileMover>();
			mover.FlipTransform = flip.transform;
			mover.TileModel = model.transform;
			mover.Shadow = shadow;
			mover.shadowOffset = new Vector3(0.15f, 0f, -0.15f);

			tiles[i] = tile;
		}
		return tiles;
	}

	/// <summary>
	/// The cell centres of a shape in the model's space, centred on the model's origin; x to the
	/// right, z up the rows.
	/// </summary>
	static List<Vector3> ShapeCells(string shape)
	{
		string[] rows = shape.Split('/');
		int width = rows[0].Length, height = rows.Length;
		List<Vector3> cells = new List<Vector3>();
		for (int r = 0; r < height; r++)
			for (int x = 0; x < width; x++)
				if (rows[r][x] == 'X')
					cells.Add(new Vector3(x - (width - 1) * 0.5f, 0f, (height - 1 - r) - (height - 1) * 0.5f));
		return cells;
	}

	/// <summary>
	/// The cells that the model covers when the tile is turned to rotation (its yaw) and flipped
	/// (FlipTransform turned 180 degrees about z), counted from the lower left cell.
	/// </summary>
	static TileLayout Layout(List<Vector3> cells, float rotation, bool flipped)
	{
		Quaternion turn = Quaternion.Euler(0f, rotation, 0f) * Quaternion.Euler(0f, 0f, flipped ? 180f : 0f);
		List<Vector3> turned = new List<Vector3>();
		float minX = float.MaxValue, minZ = float.MaxValue;
		foreach (Vector3 cell in cells)
		{
			Vector3 t = turn * cell;
			turned.Add(t);
			minX = Mathf.Min(minX, t.x);
			minZ = Mathf.Min(minZ, t.z);
		}

		TileLayout layout = new TileLayout();
		layout.rotation = rotation;
		layout.flipped = flipped;
		layout.pixel = new Pixel[turned.Count];
		for (int i = 0; i < turned.Count; i++)
		{
			layout.pixel[i] = new Pixel(Mathf.RoundToInt(turned[i].x - minX), Mathf.RoundToInt(turned[i].z - minZ));
			layout.width = Mathf.Max(layout.width, layout.pixel[i].x + 1);
			layout.height = Mathf.Max(layout.height, layout.pixel[i].y + 1);
		}
		layout.points = (Pixel[])layout.pixel.Clone();
		return layout;
	}

	/// <summary>
	/// A tile that covers the same cells flipped as unflipped (a mirror-symmetric shape) lists only
	/// its distinct turns, and its rotation map gives each turn (its yaw; the flip leaves the root's
	/// roll at 0) the layout with its cells, as TileMover.GetLayout reads it.
	/// </summary>
	static void Distinct(Tile tile)
	{
		List<TileLayout> distinct = new List<TileLayout>();
		for (int k = 0; k < 4; k++)
		{
			int id = distinct.FindIndex(delegate(TileLayout l) { return SameCells(l, tile.layouts[k]); });
			if (id < 0)
			{
				id = distinct.Count;
				distinct.Add(tile.layouts[k]);
			}
			RotationLayoutMapping map = new RotationLayoutMapping();
			map.rotation = new Vector2(k * 90f, 0f);
			map.layoutId = id;
			tile.rotationLayoutMap.Add(map);
		}
		tile.layouts = distinct.ToArray();
	}

	static bool SameCells(TileLayout a, TileLayout b)
	{
		if (a.width != b.width || a.height != b.height)
			return false;
		foreach (Pixel p in a.pixel)
			if (Array.FindIndex(b.pixel, delegate(Pixel q) { return q.x == p.x && q.y == p.y; }) < 0)
				return false;
		return true;
	}

	/// <summary>
	/// The cell centres of the tile's model, read back from its first layout (unturned, unflipped).
	/// </summary>
	public static List<Vector3> ModelCells(Tile tile)
	{
		TileLayout layout = tile.layouts[0];
		List<Vector3> cells = new List<Vector3>();
		foreach (Pixel p in layout.pixel)
			cells.Add(new Vector3(p.x - (layout.width - 1) * 0.5f, 0f, p.y - (layout.height - 1) * 0.5f));
		return cells;
	}

	/// <summary>
	/// The letter that shows a tile on the table: A for tile 1 up to Z, then a, b, c.
	/// </summary>
	public static char Letter(int tileId)
	{
		return tileId <= 26 ? (char)('A' + tileId - 1) : (char)('a' + tileId - 27);
	}
}
