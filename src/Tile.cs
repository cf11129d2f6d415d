/*
 * Tile shapes: each Tile has layouts that are either read from a texture, where texels with red
 * above a threshold count as cells, or given directly as pixel lists. Awake builds each layout's
 * pixel and points arrays and registers the tile in the static Tiles table. UpdateCustomPosition
 * moves and rotates the tile's transform so that the chosen layout's centre sits on a grid
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TilePosition
{
    public int layout, x, y;
    public TilePosition(int _layout, int _x, int _y)
    {
        layout = _layout;
        x = _x;
        y = _y;
    }
}

[System.Serializable]
public class TileLayout
{
    public Texture2D layout;
    public Pixel[] pixel;
    [HideInInspector]
    public int width, height;
    public bool flipped;
    public float rotation;

    public Pixel[] points;
}

[System.Serializable]
public class RotationLayoutMapping
{
    public Vector2 rotation;
    public int layoutId;
}

public class Tile : MonoBehaviour
{

    public List<RotationLayoutMapping> rotationLayoutMap;
	public int tileId;
	public TileLayout[] layouts;
	public int layoutStd;

	[HideInInspector]
	public List<TilePosition> positions;

	public bool canFlip;
	public bool isSpecial = false;
    public bool isEasyTile;

	/// <summary>
	/// Each tile is held in slot tileId − 1, so tile ids run from 1 to 29, and Awake throws for any
	/// other id. DisableTiles reads every slot, so all of them must be filled.
	/// </summary>
	public static Tile[] Tiles = new Tile[29];

	public static void DisableTiles()
	{
		foreach( Tile t in Tiles)
		{
			t.gameObject.SetActive(false);
		}
	}

	private Vector3 flyTarget;
	private Quaternion rotTarget;

	/// <summary>
	/// Hashes by tileId only.
	/// </summary>
	public override int GetHashCode()
	{
		return tileId.GetHashCode();
	}

    public int Area;

	void Awake () {

		// Runs before the loop below, so for texture layouts it reads the texture itself, not the
		// pixel array built next.
		CalculatePoints();

		Tiles[tileId - 1] = this;
		for(int i = 0; i < layouts.Length; i++)
		{
			int countPx = 0;
			if(layouts[i].layout != null)
			{
				// Counting first sizes the pixel array exactly. Both passes use red > 0, so k
				// never goes past countPx.
				for(int j=0, n = layouts[i].layout.GetPixels().Length; j < n; ++j)
				{
					if(layouts[i].layout.GetPixels()[j].r >0)
						countPx++;
				}


				layouts[i].pixel = new Pixel[countPx];

				int k=0;
				
				layouts[i].width = layouts[i].layout.width;
				layouts[i].height = layouts[i].layout.height;
				for(int x = 0; x < layouts[i].width; x++)
				{
					for(int y = 0; y < layouts[i].height; y++)
					{
						// Pixels are stored mirrored in both axes: in a 3 by 2 texture, texel
						// (0,0) becomes pixel (2,1). CalculatePoints instead keeps texel
						// coordinates and uses red above 0.1.
						if(layouts[i].layout.GetPixel(layouts[i].width - 1 - x, layouts[i].height - 1 - y).r > 0)
						{
							layouts[i].pixel[k] = new Pixel(x,y);
							k++;
						}
					}
				}
			}
			else
			{
				// Without a texture, width and height grow to cover the largest pixel coordinates,
				// so a pixel at x 2 makes the width at least 3.
				for(int j = 0; j < layouts[i].pixel.Length; j++)
				{
					if(layouts[i].pixel[j].x >= layouts[i].width)
						layouts[i].width = layouts[i].pixel[j].x + 1;
					if(layouts[i].pixel[j].y >= layouts[i].height)
						layouts[i].height = layouts[i].pixel[j].y + 1;
                }

			}

		}
	}

	void CalculatePoints()
	{
        for (int i = 0; i < layouts.Length; ++i)
        {
            TileLayout layout = layouts[i];

            if (layout.layout == null)
            {
                layout.points = new Pixel[layout.pixel.Length];

                for (int j = 0; j < layout.pixel.Length; ++j)
                    layout.points[j] = layout.pixel[j];

            }
            else
            {

                List<Pixel> pixels = new List<Pixel>();
                for (int x = 0; x < layout.layout.width; x++)
                {
                    for (int y = 0; y < layout.layout.height; y++)
                    {
                        if (layout.layout.GetPixel(x, y).r > 0.1f)
                        {
                            pixels.Add(new Pixel(x, y));
                        }
                    }
                }

                layout.points = pixels.ToArray();
            }
        }
	}

	public void UpdateCustomPosition(int xPos, int yPos, int layoutId)
	{
		TileLayout lay = layouts[layoutId];

		// Flipped layouts add a 180 degree roll.
		if(lay.flipped)			
			rotTarget = Quaternion.Euler(0, lay.rotation, 180);
		else
			rotTarget = Quaternion.Euler(0, lay.rotation, 0);

		flyTarget = Vector3.zero;

		// The offset of the layout's centre cell: a 3 by 2 layout gives (1, 0.5), so xPos 4 puts x
		// at 5 − cardOffset.x.
		Vector2 middle = new Vector2((lay.width - 1)* .5f, (lay.height- 1) * .5f);

		flyTarget.x = xPos + middle.x - GameLogic.cardOffset.x;
		flyTarget.z = yPos + middle.y - GameLogic.cardOffset.y;
		this.transform.position = flyTarget;
		this.transform.rotation = rotTarget;
	}
}
