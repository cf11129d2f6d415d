/*
 * Describes one tile placed on a card: which tile and layout it uses, its origin, and a bounding
 * rectangle running from the origin to the origin plus the layout's width and height. Tile data is
 * looked up in Tile.Tiles at tileId minus one. Instances can be pooled. Overlap and point queries
 * work by shifting layout pixels by the tile's position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardTile {
    public int xPos;
    public int yPos;
    public int tileId;
    public int layoutId;

    /// <summary>
    /// Not written when serialized, so after deserialization it keeps its default until
    /// CalculateBounds or Rebuild recomputes it from xPos, yPos and the layout.
    /// </summary>
    [NonSerialized]
    public IntRect TileBounds;
    private TileLayout tLayout;

    public Tile TileRef {
        get { return Tile.Tiles[tileId - 1]; }
    }

    /// <summary>
    /// Pixel queries read the bounds minimum rather than xPos and yPos, so the two must agree.
    /// ChangePosition and both Rebuild overloads update them together.
    /// </summary>
    public int xTilePos {
        get { return TileBounds.Min.x; }
    }

    public int yTilePos {
        get { return TileBounds.Min.y; }
    }

    [HideInInspector]
    public TileLayout currentLayout {
        get {
            return TileRef.layouts[layoutId];
        }
    }

    private static Queue<CardTile> CardTilePool = new Queue<CardTile>();

    public CardTile(int tile, int layoutid, int Xpos, int Ypos) {
        tileId = tile;
        layoutId = layoutid;
        xPos = Xpos;
        yPos = Ypos;
        tLayout = TileRef.layouts[layoutId];

        TileBounds = new IntRect(Xpos,Ypos,currentLayout.width+Xpos,currentLayout.height+Ypos);
    }

    public static CardTile GetNewCardTile(int tile, int lId, int x, int y) {
        if (CardTilePool.Count == 0) {
            return new CardTile(tile, lId, x, y);
        } else {
            CardTile toReturn = CardTilePool.Dequeue();
            toReturn.Rebuild(tile,lId,x,y);
            return toReturn;
        }
    }

    /// <summary>
    /// The tile must not be used after this, because GetNewCardTile may hand it out again rebuilt
    /// with new values.
    /// </summary>
    public static void DisposeTile(CardTile cTile) {     
        CardTilePool.Enqueue(cTile);    
    }

    public void CalculateBounds() {
        TileBounds = new IntRect(xPos, yPos, currentLayout.width + xPos, currentLayout.height + yPos); 
    }

    public void ChangePosition(int nx, int ny) {
        xPos = nx;
        yPos = ny;

        TileBounds.Max.x = currentLayout.width + nx;
        TileBounds.Max.y = currentLayout.height + ny;
        TileBounds.Min.x = nx;
        TileBounds.Min.y = ny;
    }

    public void Rebuild() {
        tLayout = TileRef.layouts[layoutId];
        TileBounds.Rebuild(xPos, yPos, tLayout.width + xPos, tLayout.height + yPos);
    }

    public void Rebuild(int tile, int lId, int x, int y) {
        tileId = tile;
        layoutId = lId;
        xPos = x;
        yPos = y;
        tLayout = TileRef.layouts[layoutId];
        TileBounds.Rebuild(xPos, yPos, tLayout.width + xPos, tLayout.height + yPos);
    }

    /// <summary>
    /// Returns a layout pixel in card coordinates. For example, layout pixel (1,0) on a tile at
    /// (2,3) gives (3,3). An index past the end yields (0,0) and false.
    /// </summary>
    public static bool GetPoint(CardTile t,int index, out int x,out int y) {
        TileLayout tl = t.currentLayout;
        if (index < tl.points.Length) {
            x = tl.points[index].x + t.xTilePos;
            y = tl.points[index].y + t.yTilePos;
            return true;
        }
        x = 0;
        y = 0;
        return false;
    }

    public bool GetPoint(int index, out int x, out int y) {
        return GetPoint(this,index, out x, out y);
    }

    /// <summary>
    /// Checks the rectangles first. If they overlap and checkBoundsOnly is false, it tests each of
    /// confront's pixels against bTile's pixels. Rectangles are half-open, so tiles that only touch
    /// along an edge never overlap.
    /// </summary>
    public static bool TileToTileOverlap(CardTile bTile, CardTile confront, bool checkBoundsOnly) {
        if (!confront.TileBounds.Overlaps(ref bTile.TileBounds)) {
            return false;
        }

        if (checkBoundsOnly)
            return true; //bounds have overlapped :]] no more checks required

        for (int i = 0; i < confront.currentLayout.points.Length; i++) {
            Pixel p = confront.currentLayout.points[i];
            if (IsPointOnTile(bTile,p.x + confront.xTilePos, p.y + confront.yTilePos))
                return true;
        }

        return false;
    }

    public bool TileToTileOverlap(CardTile confront, bool checkBoundsOnly) {
        return TileToTileOverlap(this, confront, checkBoundsOnly);
    }

    /// <summary>
    /// Compares every pixel pair directly, shifting bTile's pixels by xPos/yPos and the candidate's
    /// by (tx, ty). There is no bounding-box check first.
    /// </summary>
    public static bool TileToTileOverlap(CardTile bTile, int tx, int ty, int tl, int tid) {
        Pixel[] tCompare = bTile.currentLayout.points;
        Pixel[] testTileLayout = Tile.Tiles[tid - 1].layouts[tl].points;

        for (int i = 0; i < tCompare.Length; i++) {
            Pixel currPixelB = tCompare[i];
            for (int j = 0; j < testTileLayout.Length; j++) {
                Pixel currPixelA = testTileLayout[j];
                if (currPixelB.x + bTile.xPos == currPixelA.x + tx && currPixelB.y + bTile.yPos == currPixelA.y + ty)  {
                    return true;
                }
            }
        }
        return false;
    }
    
    public bool IsPointOnTile(int xConfront, int yConfront) {
        return IsPointOnTile(this, xConfront, yConfront);
    }

    /// <summary>
    /// Ignores tileId, so two different tiles with the same layout index and origin compare equal.
    /// </summary>
    public bool ValueCompare(CardTile toCompare) {
        return (layoutId == toCompare.layoutId) && (xPos == toCompare.xPos) && (yPos == toCompare.yPos);
    }

    public static bool IsPointOnTile(CardTile t, int xConfront, int yConfront) {
        for (int i = 0; i < t.currentLayout.points.Length; i++) {
            if (xConfront == t.currentLayout.points[i].x + t.xTilePos && yConfront == t.currentLayout.points[i].y + t.yTilePos)
                return true;
        }
        return false;
    }
}
