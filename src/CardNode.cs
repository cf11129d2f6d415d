/*
 * Builds trees of tile placements in which each node adds one placed tile to the card formed by
 * its parent chain, so a card is read by walking Parent links up to the root. GenerateCards grows
 * such a tree exhaustively under the static limits in CardTreeGenerator and hands each new node to
 * CardDatabase. GetBestBoundCard searches for a compact arrangement of one given tile list. The
 * rule, membership and overlap checks all walk the same chain from a node to the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardNode {
    public CardNode Parent;
    public CardTile addedTile;
    /// <summary>
    /// Bounding box of the card from the root down to this node. Rebuild derives it from the
    /// parent's box, so a child's box always contains its parent's.
    /// </summary>
    public IntRect CardBounds;
    public int Depth { get; private set; }
    /// <summary>
    /// Shared by all nodes. DisposeNode fills it and GetNewCardNode takes from it before
    /// allocating, so a disposed node can come back rebuilt with a new tile and parent.
    /// </summary>
    private static Queue<CardNode> CardNodePool = new Queue<CardNode>();
    /// <summary>
    /// Receives the complete cards found during one GetBestBoundCard call and is replaced by a new
    /// list at the start of the next call.
    /// </summary>
    private static List<CardNode> nBoundCards;

    public CardNode(CardTile tAdded, CardNode nParent) {
        Rebuild(tAdded,nParent);
    }

    public static CardNode GetNewCardNode(CardTile tAdded, CardNode nParent) {
        if (CardNodePool.Count == 0) {
            return new CardNode(tAdded,nParent);
        } else {
            CardNode toReturn = CardNodePool.Dequeue();
            toReturn.Rebuild(tAdded, nParent);
            return toReturn;
        }
    }

    public static void DisposeNode(CardNode cNode) {  
        CardTile.DisposeTile(cNode.addedTile);   
        CardNodePool.Enqueue(cNode);    
    }

    /// <summary>
    /// Copies the parent's box, or the tile's own box at a root, and then encapsulates the tile.
    /// For example, parent (0,0)-(2,2) plus tile (2,0)-(3,1) gives (0,0)-(3,2). Depth is recounted
    /// here because a pooled node may get a different parent.
    /// </summary>
    public void Rebuild(CardTile tAdded, CardNode nParent) {
        addedTile = tAdded;
        Parent = nParent;
        if (Parent != null) {
            CardBounds.Rebuild(Parent.CardBounds.Min.x,Parent.CardBounds.Min.y,Parent.CardBounds.Max.x,Parent.CardBounds.Max.y);
        } else {
            CardBounds.Rebuild(tAdded.TileBounds.Min.x,tAdded.TileBounds.Min.y,tAdded.TileBounds.Max.x,tAdded.TileBounds.Max.y);
        }

        IntRect.Encapsulate(ref CardBounds, ref tAdded.TileBounds);
        Depth = GetDepth();
    }

    /// <summary>
    /// For each tile that passes respectsRules, and each of its layouts, this walks up from this
    /// node through its ancestors. For every pixel of each ancestor's layout, it tries an origin
    /// one step up and one step right of that pixel's layout coordinates. Each accepted placement
    /// becomes a child node, which is offered to CardDatabase. The child is expanded recursively
    /// while Depth + 1 is below MaxTile: with MaxTile 4, a depth-3 node adds depth-4 children but
    /// does not expand them.
    /// </summary>
    public void GenerateCards() {
        for (int k = 0; k < CardTreeGenerator.Tiles.Length; k++) {            
            Tile CheckTile = CardTreeGenerator.Tiles[k];

            if (respectsRules(this, CheckTile)) { //easy tile,special tile rule

                //loop all layouts
                for (int layoutID = 0; layoutID < CheckTile.layouts.Length; layoutID++) {
                    CardNode currNode = this;
                    int checkWidth = CheckTile.layouts[layoutID].width;
                    int checkHeight = CheckTile.layouts[layoutID].height;

                    while (currNode != null) //iterate through root nodes
                    {
                        TileLayout currNodesLayout = currNode.addedTile.currentLayout; //current branch layout
                        for (int i = 0; i < currNodesLayout.points.Length; i++) //iterate through all added pixels of current node
                        {
                            int nx = currNodesLayout.points[i].x;
                            int ny = currNodesLayout.points[i].y;

                            //now generate two offsets
                            for (int j = 0; j < IntVector2.GenDirections.Length; j++) {
                                int ox = nx + IntVector2.GenDirections[j].x;
                                int oy = ny + IntVector2.GenDirections[j].y;

                                //margin + overlap check here
                                if (ox + checkWidth > CardTreeGenerator.MaxSize || oy + checkHeight > CardTreeGenerator.MaxSize || TileToCardOverlap(this, ox, oy, layoutID, CheckTile.tileId)) {
                                    // Skips any origin whose layout would pass MaxSize. For
                                    // example, with MaxSize 5, origin x 3 and width 3 reach 6. It
                                    // also skips any origin whose pixels land on a different tile
                                    // already on this card.
                                    continue;
                                }

                                //we got here, lets recursively generate from the children branches                                
                                CardNode ncNode = CardNode.GetNewCardNode(CardTile.GetNewCardTile(CheckTile.tileId,layoutID,ox,oy), this);                                
                                 
                                // When the database refuses a node, the node and its tile go back
                                // to the pools and this whole call ends. The remaining offsets,
                                // layouts and tiles for this node are not tried.
                                if(!CardDatabase.TryAddNode(ncNode)) {                                    
                                    CardNode.DisposeNode(ncNode);
                                    return;
                                }

                                //recursive calls to generate children
                                if (Depth + 1 < CardTreeGenerator.MaxTile)
                                    ncNode.GenerateCards();
                            }
                        }
                        //move to parent node
                        currNode = currNode.Parent;
                    } //root exists
                }//end for each layout
            }
        }//end for each tile
    }

    public bool HasTile(Tile t) {
        return HasTile(this, t);
    }

    public bool TileToCardOverlap(CardTile confront) {
        return TileToCardOverlap(this,confront);
    }

    /// <summary>
    /// Bounds-only test that checks tiles recursively toward the root. It returns true when a chain
    /// tile with a different tileId has a rectangle overlapping confront's.
    /// </summary>
    public bool TileBoundToCardOverlap(CardTile confront) {
        if (addedTile.TileToTileOverlap(confront, true))
            if (addedTile.tileId != confront.tileId) {
                return true;
            }

        if (Parent != null) {
            return Parent.TileBoundToCardOverlap(confront);
        } else {
            return false;
        }
    }

    public int GetDepth() {
        CardNode nodeChecked = Parent;
        int cLength = 1;
        while (nodeChecked != null) {
            cLength++;
            nodeChecked = nodeChecked.Parent;
        }

        return cLength;
    }

    /// <summary>
    /// Moves each listed tile in place to (0,0) and starts one search rooted at it. It then scans
    /// the complete cards those searches gathered; when several share the smallest area, the
    /// earliest one found is kept. The logged time is in milliseconds.
    /// </summary>
    public static CardNode GetBestBoundCard(int maxWidth, int maxHeight, List<CardTile> tiles) {
        float seconds = Time.realtimeSinceStartup;
        nBoundCards = new List<CardNode>();

        foreach (CardTile t in tiles) {
            t.ChangePosition(0, 0);
            CardNode branch = new CardNode(t, null);
            branch.GenerateBoundCard(maxWidth, maxHeight, tiles);
        }

        CardNode toRet = null;
        foreach (CardNode closed in nBoundCards) {
            if (toRet == null) {
                toRet = closed;
                continue;
            }

            if(toRet == closed)
                continue;

            // The comparison keeps the card with the smaller area.
            if (toRet.CardBounds.Area > closed.CardBounds.Area) {
                toRet = closed;
            }
        }

        seconds = Time.realtimeSinceStartup - seconds;
        // With no complete card toRet stays null, which the caller checks.
        Debug.Log(string.Format("Generated compact card pool with {0} cards, smallest area {1} in  {2} ms time", nBoundCards.Count,toRet != null ? toRet.CardBounds.Area : 0,seconds*1000));
        return toRet;
    }

    /// <summary>
    /// Returns null when this node's box is wider than maxWidth or taller than maxHeight, or when
    /// its tile shares a pixel with a different tile on the chain. Otherwise, for each listed tile
    /// not yet on the chain, it walks up from this node. At each chain node it builds two children
    /// of this node: one at that chain tile's right edge, bottom-aligned, and one at its top edge,
    /// left-aligned. The first success returns the chosen child. If no tile can be added, this node
    /// itself is returned.
    /// </summary>
    private CardNode GenerateBoundCard(int maxWidth, int maxHeight, List<CardTile> tiles) {
        if (CardBounds.Max.x - CardBounds.Min.x > maxWidth || CardBounds.Max.y-CardBounds.Min.y > maxHeight || TileToCardOverlap(addedTile))
            return null;
        foreach (CardTile t in tiles) {
            if ( HasTile(t.TileRef))
                continue;

            CardNode currNode = this;
           
            while (currNode != null) {

                //right
                int nx = currNode.addedTile.TileBounds.Max.x;
                int ny = currNode.addedTile.TileBounds.Min.y;
                CardNode rb1 = null;
                CardNode rb2 = null;
                CardNode newParent = null;

                CardTile cRTile = new CardTile(t.tileId, t.layoutId, nx, ny);
                rb1 = new CardNode(cRTile,this).GenerateBoundCard(maxWidth,maxHeight,tiles);

                //top
                nx = currNode.addedTile.TileBounds.Min.x;
                ny = currNode.addedTile.TileBounds.Max.y;

                CardTile cUTile = new CardTile(t.tileId, t.layoutId, nx, ny);
                rb2 = new CardNode(cUTile,this).GenerateBoundCard(maxWidth,maxHeight,tiles);

                if (rb1 != null && rb2 != null) {
                    int aw = rb1.CardBounds.Max.x - rb1.CardBounds.Min.x;
                    int ah = rb1.CardBounds.Max.y - rb1.CardBounds.Min.y;
                    int bw = rb2.CardBounds.Max.x - rb2.CardBounds.Min.x;
                    int bh = rb2.CardBounds.Max.y - rb2.CardBounds.Min.y;
                    int adiffm = Mathf.Abs(aw - ah);
                    int bdiffm = Mathf.Abs(bw - bh);

                    // Prefers the child whose box is closer to square: 4x3 (difference 1) beats
                    // 5x2 (difference 3). Equal differences fall back to the smaller area, and
                    // equal areas go to the top placement.
                    if (adiffm != bdiffm) {
                        if (adiffm < bdiffm) {
                            newParent = rb1;
                        } else {
                            newParent = rb2;
                        }
                    } else {
                        if (rb1.CardBounds.Area < rb2.CardBounds.Area) {
                            newParent = rb1;
                        } else {
                            newParent = rb2;
                        }
                    }
                } else {
                    if (rb1 != null) {
                        newParent = rb1;
                    }

                    if (rb2 != null) {
                        newParent = rb2;
                    }
                }

                if (newParent != null) {
                    // A chain with as many nodes as there are listed tiles counts as a complete
                    // card and is recorded before being returned.
                    if (newParent.GetDepth() == tiles.Count) {
                        nBoundCards.Add(newParent);
                    }
                    return newParent;
                }

                currNode = currNode.Parent;
            }
        }

        return this;
    }

    /// <summary>
    /// Refuses a tile whose id is already on the chain, or one that would push the chain past
    /// MaxSpecialTiles special or MaxEasyTiles easy tiles. The new tile is counted first, so with a
    /// limit of 2 and two special tiles already placed, a third special tile is refused.
    /// </summary>
    public static bool respectsRules(CardNode cNode, Tile nTile) {        
        int currSpecialTileCount = 0; //plus try to use only 2 special tiles
        int currEasyTileCount = 0;

        CardNode currCheck = cNode;
        if (nTile.isSpecial)
            currSpecialTileCount = 1;
        if (nTile.isEasyTile)
            currEasyTileCount = 1;

        while (currCheck != null) {
            if (currCheck.addedTile.tileId == nTile.tileId) {
                return false;
            }

            if (currCheck.addedTile.TileRef.isSpecial)
                currSpecialTileCount++;
            if (currCheck.addedTile.TileRef.isEasyTile)
                currEasyTileCount++;

            currCheck = currCheck.Parent;
        }

        if (currSpecialTileCount > CardTreeGenerator.MaxSpecialTiles)
            return false;
        if (currEasyTileCount > CardTreeGenerator.MaxEasyTiles)
            return false;

        return true;
    }

    public static bool HasTile(CardNode cNode, Tile t) {
        CardNode currNode = cNode;

        while (currNode != null) {
            if (currNode.addedTile.tileId == t.tileId) {
                return true;
            }

            currNode = currNode.Parent;
        }

        return false;
    }

    /// <summary>
    /// Pixel test of a candidate, given by id, layout index and origin, against each chain tile.
    /// Chain tiles with the same id are skipped rather than compared.
    /// </summary>
    public static bool TileToCardOverlap(CardNode cNode, int tx, int ty, int tl, int tid) {
        CardNode currNode = cNode;

        while (currNode != null) {
            if (currNode.addedTile.tileId != tid) {
                if (CardTile.TileToTileOverlap(currNode.addedTile, tx, ty, tl, tid))
                    return true;
            }

            currNode = currNode.Parent;
        }

        return false;
    }

    public static bool TileToCardOverlap(CardNode cNode, CardTile confront) {
        CardNode currNode = cNode;

        while (currNode != null) {
            if (currNode.addedTile.tileId != confront.tileId) {
                if (CardTile.TileToTileOverlap(currNode.addedTile, confront,false))
                    return true;
            }

            currNode = currNode.Parent;
        }

        return false;
    }
}
