/*
 * Integer rectangle used for tile and card bounds, with Max acting as an exclusive edge: width is
 * Max.x minus Min.x, and the overlap test is half-open. It is a struct, so it is copied on
 * assignment. The ref-taking methods change the caller's own storage.
 */
using System;
using UnityEngine;

[Serializable]
public struct IntRect {
    [SerializeField]
    public IntVector2 Min;     
    [SerializeField]
    public IntVector2 Max;      

	public IntRect(ref IntRect rect) {
		Min = new IntVector2(rect.Min.x,rect.Min.y);
		Max = new IntVector2(rect.Max.x, rect.Max.y);
	}

    public IntRect(int x1, int y1, int x2, int y2) {
        Min = new IntVector2(x1,y1);
        Max = new IntVector2(x2,y2);
    }

    public int MaxDimension {
        get { return Mathf.Max(Size.x, Size.y); }
    }

    public IntVector2 Size
    {
        get { return new IntVector2(Max.x - Min.x, Max.y - Min.y); }
    }

    public int Area {
        get {
            return (Max.x - Min.x) * (Max.y - Min.y);
        }
    }

    public void Rebuild(int x1, int y1, int x2, int y2) {
        Min.Rebuild(x1,y1);
        Max.Rebuild(x2,y2);
    }

    /// <summary>
    /// Grows oRect in place to the smallest box covering both rectangles. For example, (0,0)-(2,2)
    /// with (1,1)-(4,3) becomes (0,0)-(4,3).
    /// </summary>
    public static void Encapsulate(ref IntRect oRect, ref IntRect nRect) {
        if (nRect.Min.x < oRect.Min.x) {
            oRect.Min.x = nRect.Min.x;
        }

        if (nRect.Min.y < oRect.Min.y) {
            oRect.Min.y = nRect.Min.y;
        }

        if (nRect.Max.x > oRect.Max.x) {
            oRect.Max.x = nRect.Max.x;
        }

        if (nRect.Max.y > oRect.Max.y) {
            oRect.Max.y = nRect.Max.y;
        }
    }

    public void Encapsulate(ref IntRect nRect) {
        Encapsulate(ref this,ref nRect);
    }

    public bool Overlaps(ref IntRect nRect) {
        if (nRect.Min.x >= Max.x || nRect.Max.x <= Min.x || nRect.Min.y >= Max.y || nRect.Max.y <= Min.y)
            return false;
               
        return true;
    }

    /// <summary>
    /// Strict on every side, so points on the border count as outside.
    /// </summary>
    public bool IsPointInside(ref IntVector2 nPoint) {
        if ((nPoint.x > Min.x && nPoint.x < Max.x) && (nPoint.y > Min.y && nPoint.y < Max.y))
            return true;

        return false;
    }

    /// <summary>
    /// Cuts this rectangle at sRect's top edge. It returns the strip from sRect.Max.y up to the old
    /// Max.y and lowers this rectangle's Max.y to that line.
    /// </summary>
    public IntRect SplitRect(ref IntRect sRect) {
        IntRect retR1 = new IntRect(Min.x,sRect.Max.y,Max.x,Max.y);
        Max.y = sRect.Max.y;
        return retR1;
    }
}
