/*
 * Integer 2D point with eight named unit directions and helpers for walking outlines. GetDir
 * classifies the step between two points, TurnDirection turns the change between two steps into
 * left, right or none, and CompareShapes uses both to test whether two point lists trace the same
 * outline from some starting point. Directions are numbered 1 to 8 clockwise from up, with none as
 * 0. IsInit is true only for values built through the two-argument constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct IntVector2 : IEquatable<IntVector2> {
    public int x;
    public int y;

    public static direction[] direction8 = new direction[] { direction.up,direction.upRight, direction.right, direction.downRight, 
    direction.down, direction.downLeft, direction.left, direction.upLeft};
    public static direction[] direction4 = new direction[] { direction.up, direction.right,  direction.down,  direction.left};

    public static readonly IntVector2 None = new IntVector2(0, 0);
    public static readonly IntVector2 Up = new IntVector2(0, 1);
    public static readonly IntVector2 UpRight = new IntVector2(1, 1);
    public static readonly IntVector2 Right = new IntVector2(1, 0);
    public static readonly IntVector2 DownRight = new IntVector2(1, -1);
    public static readonly IntVector2 Down = new IntVector2(0, -1);
    public static readonly IntVector2 DownLeft = new IntVector2(-1, -1);
    public static readonly IntVector2 Left = new IntVector2(-1, 0);
    public static readonly IntVector2 UpLeft = new IntVector2(-1, 1);

    /// <summary>
    /// The step offsets CardNode.GenerateCards adds to existing pixels when trying new tile
    /// origins.
    /// </summary>
    public static IntVector2[] GenDirections = new IntVector2[]{Up,Right};

    public bool IsInit { get; private set; }

	public IntVector2(int xVal, int yVal) {
	    this = new IntVector2();
        x = xVal;
        y = yVal;
	    IsInit = true;
	}

    /// <summary>
    /// Leaves IsInit unchanged.
    /// </summary>
    public void Rebuild(int xVal, int yVal) {
        x = xVal;
        y = yVal;
    }

    public static IntVector2 GetDirVec(direction dir) {
        switch(dir)
        {
            case direction.none:
                return None;
            case direction.up:
                return Up;
            case direction.upRight:
                return UpRight;
            case direction.right:
                return Right;
            case direction.downRight:
                return DownRight;
            case direction.down:
                return Down;
            case direction.downLeft:
                return DownLeft;
            case direction.left:
                return Left;
            case direction.upLeft:
                return UpLeft;
            default:
                return None;
        }
    }

    /// <summary>
    /// Walks s1 from index 0 while reading s2 from a shifted index. Each step compares the turn at
    /// the next point and the length of the next edge, wrapping around both lists. A mismatch
    /// resets the count, advances s2's offset by one and restarts s1 from 0. The search stops once
    /// the offset reaches the list size. The result is true only when every index matched in one
    /// pass; two empty lists compare equal.
    /// </summary>
    public static bool CompareShapes(List<IntVector2> s1, List<IntVector2> s2) {
        if (s1.Count != s2.Count)
            return false;

        IntVector2 s1_a;
        IntVector2 s1_b;
        IntVector2 s1_c;

        IntVector2 s2_a;
        IntVector2 s2_b;
        IntVector2 s2_c;

        int s1_mag;
        int s2_mag;

        int offset = 0;
        int i2 = 0;
        int matchCount = 0;

        for (int i1 = 0; i1 < s1.Count; i1++) {
            int shift = i1 + offset;

            s1_a = s1[i1];

            if (i1 + 1 < s1.Count) {
                s1_b = s1[i1 + 1];
            } else {
                s1_b = s1[(i1 + 1) % s1.Count];
            }

            if (i1 + 2 < s1.Count) {
                s1_c = s1[i1 + 2];
            } else {
                s1_c = s1[(i1 + 2) % s1.Count];
            }

            if (shift < s2.Count) {
                s2_a = s2[shift];
            } else {
                s2_a = s2[shift % s2.Count];
            }

            if (shift + 1 < s2.Count) {
                s2_b = s2[shift + 1];
            } else {
                s2_b = s2[(shift + 1) % s2.Count];
            }

            if (shift + 2 < s2.Count) {
                s2_c = s2[shift + 2];
            } else {
                s2_c = s2[(shift + 2) % s2.Count];
            }
            direction s1_t = GetTurn(s1_a, s1_b, s1_c);
            direction s2_t = GetTurn(s2_a, s2_b, s2_c);

            s1_mag = GetLength(s1_a, s1_b);
            s2_mag = GetLength(s2_a, s2_b);

            // && binds before ||, so a straight or undefined turn in s1 matches any turn and
            // length in s2.
            if (s1_t == s2_t && s1_mag == s2_mag || s1_t == direction.none) {
                matchCount++;
            } else {
                matchCount = 0;
                // Set to -1 so that the loop's increment restarts the comparison from index 0.
                i1 = -1;
                offset++;
            }

            if (offset >= s1.Count) {
                break;
            }
        }

        if (matchCount == s1.Count)
            return true;

        return false;
    }

	/// <summary>
	/// Wraps the difference into 1..8. Right (3) minus up (1) gives 2, while up minus right gives
	/// -2 + 8 = 6. A zero difference becomes 8, never none.
	/// </summary>
	public static direction SubDirection(direction dir1, direction dir2) {
        int res = (int)dir1 - (int)dir2;
        if (res <= 0) {
            res = 8 + res;
        }
        return (direction)res;
	}

    /// <summary>
    /// Sums of 8 or more lose 8, so up (1) plus left (7) gives none (0).
    /// </summary>
    public static direction AddDirection(direction dir1, direction dir2) {
        int res = (int)dir1 + (int)dir2;
        if (res >= 8) {
            res -= 8;
        }
        return (direction)res;
    }

    public static int TurnAmount(direction firstDirection, direction secondDirection) {
        return (int)SubDirection(firstDirection, secondDirection);
    }

    //walking direction change between two directions
    //left, right or none
    public static direction TurnDirection(direction firstDirection, direction secondDirection) {
        // Differences 1 to 3 count as left and 5 to 7 as right, while 4 and 8 count as none. For
        // example, going up (1) then right (3) gives -2, wrapped to 6, which is a right turn.
        int val = (int)SubDirection(firstDirection, secondDirection);
        if (val >= 1 && val <= 3) return direction.left;
        if (val >= 5 && val <= 7) return direction.right;
        return direction.none;
    }

    //returns step length between two points
    public static int GetLength(IntVector2 p1, IntVector2 p2) {
        int xdiff = (p2.x - p1.x);
        int ydiff = (p2.y - p1.y);
        return Mathf.Abs(xdiff) + Mathf.Abs(ydiff);
    }

    public static int GetTurnAmount(IntVector2 p1, IntVector2 p2, IntVector2 p3) {
        return TurnAmount(GetDir(p1, p2), GetDir(p2, p3));
    }

    //turn difference between two segments of a polygon
    public static direction GetTurn(IntVector2 p1, IntVector2 p2, IntVector2 p3) {
        return TurnDirection(GetDir(p1, p2), GetDir(p2, p3));
    }

    public static bool CompareTo(ref IntVector2 v1, ref IntVector2 v2) {
        return v1.x == v2.x && v1.y == v2.y;
	}

    #region operators
    public static IntVector2 operator +(IntVector2 v1, IntVector2 v2) {
        return new IntVector2(v1.x + v2.x, v1.y + v2.y);
    }

    public static Vector2 operator +(Vector2 v2, IntVector2 v1) {
        return new Vector2(v1.x + v2.x, v1.y + v2.y);
    }

    public static IntVector2 operator -(IntVector2 v1, IntVector2 v2) {
        return new IntVector2(v1.x - v2.x, v1.y - v2.y);
    }
    public static Vector2 operator /(IntVector2 v, float div) {
        return new Vector2(v.x / div, v.y / div);
    }
    #endregion

    /// <summary>
    /// Any step that changes both coordinates, or neither, returns none. So (0,0) to (0,3) gives
    /// up, while (0,0) to (1,1) gives none.
    /// </summary>
    public static direction GetDir(IntVector2 start, IntVector2 end) {
        int xdiff = end.x - start.x;
        int ydiff = end.y - start.y;

        if (((Mathf.Abs(xdiff) > 0) && (Mathf.Abs(ydiff) > 0)) || (xdiff == ydiff)) {
            return direction.none;
        }

        if (xdiff > 0) {
            if (ydiff > 0) {
                return direction.upRight;
            } else if (ydiff < 0) {
                return direction.downRight;
            } else {
                return direction.right;
            }
        } else if (xdiff < 0) {
            if (ydiff > 0) {
                return direction.upLeft;
            } else if (ydiff < 0) {
                return direction.downLeft;
            } else {
                return direction.left;
            }
        } else {
            if (ydiff > 0) {
                return direction.up;
            } else if (ydiff < 0) {
                return direction.down;
            } else {
                return direction.none;
            }
        }
    }

    public enum direction {
        none=0,
        up,
        upRight,
        right,
        downRight,
        down,
        downLeft,
        left,
        upLeft
    }

    /// <summary>
    /// Combines x and y with the multipliers 17 and 23; IsInit is not included.
    /// </summary>
    public override int GetHashCode() {
		int hash = 17;
        hash = hash*23 + x.GetHashCode();
        hash = hash * 23 + y.GetHashCode();
        return hash;
    }

    /// <summary>
    /// An argument whose IsInit is false, such as default(IntVector2), is never equal here. The
    /// typed Equals overload compares only x and y.
    /// </summary>
    public override bool Equals(System.Object obj) {
        if (obj == null) {
            return false;
        }

        IntVector2 val = (IntVector2)obj;

        if (!val.IsInit)
            return false;

        return CompareTo(ref this, ref val);
    }

    public bool Equals(IntVector2 iVec2) {
		return CompareTo(ref this,ref iVec2);
	}
}
