using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static helpers for component searches, gizmo outlines and rect and ray geometry.
/// </summary>
public  class ToolFunctions
{
    /// <summary>
    /// 32 segments give a step of 2π/32, about 0.196 radians or 11.25 degrees.
    /// </summary>
    private const int CIRCLE_SEGMENTS = 32;
    private const float CIRCLE_STEP = 2.0f * Mathf.PI / CIRCLE_SEGMENTS;

    /// <summary>
    /// This recursively collects all objects of type T below and contained in the parent game object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static List<T> CollectChildObjects<T>(GameObject parent) where T : Component
    {
        // Components on the parent itself come first, then children depth-first in sibling order.
        var objectList = new List<T>();

        if (parent.transform != null)
        {
            CollectObjects(objectList, parent.transform);
        }

        return objectList;
    }

    private static void CollectObjects<T>(List<T> objectList, Transform transform) where T : Component
    {
        var foundObjects = transform.GetComponents<T>();
        if (foundObjects != null && foundObjects.Length > 0)
        {
            objectList.AddRange(foundObjects);
        }

        var childCount = transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var childObject = transform.GetChild(i);
            CollectObjects(objectList, childObject);
        }
    }

    /// <summary>
    /// Checks the given transform first, then walks up the parents; returns null when none has T.
    /// </summary>
    public static T FindParentComponent<T>(Transform transform) where T : Component
    {
        var component = transform.GetComponent<T>();
        // Unity's overloaded equality, so the editor's placeholder for a missing component counts
        // as null too.
        if (component == null && transform.parent != null)
        {
            component = FindParentComponent<T>(transform.parent);
        }

        return component;
    }

    /// <summary>
    /// Gizmos only draw from OnDrawGizmos callbacks. Rotation is in degrees about the Y axis.
    /// </summary>
    public static void DrawRectXZ(Vector3 center, Vector2 size, float rotation)
    {
        var vertices = new Vector3[4];
        for (var i = 0; i < vertices.Length; ++i)
        {
            vertices[i] = Vector3.zero;
        }

        // Untransformed points all lie in the x/z plane
        vertices[0].x -= 0.5f*size.x;
        vertices[0].z -= 0.5f*size.y;

        vertices[1].x += 0.5f*size.x;
        vertices[1].z -= 0.5f*size.y;

        vertices[2].x += 0.5f*size.x;
        vertices[2].z += 0.5f*size.y;

        vertices[3].x -= 0.5f*size.x;
        vertices[3].z += 0.5f*size.y;

        // If the object is rotated, rotate each vertex and add the offset
        if (rotation != 0.0f)
        {
            // Calculate sine and cosine
            var sinR = Mathf.Sin(Mathf.Deg2Rad*rotation);
            var cosR = Mathf.Cos(Mathf.Deg2Rad*rotation);

            // Rotate relative to origin
            var tempVertex = Vector3.zero;
            for (var i = 0; i < vertices.Length; ++i)
            {
                // 2D rotation in the x/z plane, then offset. Example: at 90 degrees corner x 1, z
                // -2 becomes x 2, z 1 before adding center.
                tempVertex.x = center.x + cosR*vertices[i].x - sinR*vertices[i].z;
                tempVertex.y = center.y;
                tempVertex.z = center.z + sinR*vertices[i].x + cosR*vertices[i].z;
                vertices[i] = tempVertex;
            }
        }

        // ... otherwise just add the offset
        else
        {
            for (var i = 0; i < vertices.Length; ++i)
            {
                vertices[i] += center;
            }
        }

        Gizmos.DrawLine(vertices[0], vertices[1]);
        Gizmos.DrawLine(vertices[1], vertices[2]);
        Gizmos.DrawLine(vertices[2], vertices[3]);
        Gizmos.DrawLine(vertices[3], vertices[0]);
    }

    public static void DrawRectXZ(Rect rect, float height, float rotation)
    {
        // Rect x/y map to world x/z; height becomes world y.
        var center = new Vector3(rect.center.x, height, rect.center.y);
        var size = new Vector2(rect.width, rect.height);
        DrawRectXZ(center, size, rotation);
    }

    /// <summary>
    /// Same as DrawRectXZ, but in the x/y plane rotating about the Z axis.
    /// </summary>
    public static void DrawRectXY(Vector3 center, Vector2 size, float rotation)
    {
        var vertices = new Vector3[4];
        for (var i = 0; i < vertices.Length; ++i)
        {
            vertices[i] = Vector3.zero;
        }

        // Untransformed points all lie in the x/y plane
        vertices[0].x -= 0.5f*size.x;
        vertices[0].y -= 0.5f*size.y;

        vertices[1].x += 0.5f*size.x;
        vertices[1].y -= 0.5f*size.y;

        vertices[2].x += 0.5f*size.x;
        vertices[2].y += 0.5f*size.y;

        vertices[3].x -= 0.5f*size.x;
        vertices[3].y += 0.5f*size.y;

        // If the object is rotated, rotate each vertex and add the offset
        if (rotation != 0.0f)
        {
            // Calculate sine and cosine
            var sinR = Mathf.Sin(Mathf.Deg2Rad*rotation);
            var cosR = Mathf.Cos(Mathf.Deg2Rad*rotation);

            // Rotate relative to origin
            var tempVertex = Vector3.zero;
            for (var i = 0; i < vertices.Length; ++i)
            {
                tempVertex.x = center.x + cosR*vertices[i].x - sinR*vertices[i].y;
                tempVertex.y = center.y + sinR*vertices[i].x + cosR*vertices[i].y;
                tempVertex.z = center.z;
                vertices[i] = tempVertex;
            }
        }

        // ... otherwise just add the offset
        else
        {
            for (var i = 0; i < vertices.Length; ++i)
            {
                vertices[i] += center;
            }
        }

        Gizmos.DrawLine(vertices[0], vertices[1]);
        Gizmos.DrawLine(vertices[1], vertices[2]);
        Gizmos.DrawLine(vertices[2], vertices[3]);
        Gizmos.DrawLine(vertices[3], vertices[0]);
    }

    public static void DrawRectXY(Rect rect, float height, float rotation)
    {
        // Rect x/y stay world x/y; height becomes world z.
        var center = new Vector3(rect.center.x, rect.center.y, height);
        var size = new Vector2(rect.width, rect.height);
        DrawRectXY(center, size, rotation);
    }

    /// <summary>
    /// this function draws a circle of the given radius in the X-Z plane around the center
    /// </summary>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    public static void DrawCircleXZ(Vector3 center, float radius)
    {
        Vector3 p0 = center;
        Vector3 p1 = center;

        float angle = 0;
        // The first point is at angle 0, radius units along +x from center.
        p0.x = center.x + radius*Mathf.Cos(angle);
        p0.z = center.z + radius*Mathf.Sin(angle);

        // After 32 steps the angle reaches about 2π, ending near the first point and closing the
        // circle.
        for (int i = 0; i < CIRCLE_SEGMENTS; ++i)
        {
            angle += CIRCLE_STEP;
            p1.x = center.x + radius*Mathf.Cos(angle);
            p1.z = center.z + radius*Mathf.Sin(angle);
            Gizmos.DrawLine(p0, p1);
            p0 = p1;
        }
        return;
    }

    public static void DrawCircleXY(Vector3 center, float radius)
    {
        Vector3 p0 = center;
        Vector3 p1 = center;

        float angle = 0;
        p0.x = center.x + radius*Mathf.Cos(angle);
        p0.y = center.y + radius*Mathf.Sin(angle);

        for (int i = 0; i < CIRCLE_SEGMENTS; ++i)
        {
            angle += CIRCLE_STEP;
            p1.x = center.x + radius*Mathf.Cos(angle);
            p1.y = center.y + radius*Mathf.Sin(angle);
            Gizmos.DrawLine(p0, p1);
            p0 = p1;
        }
        return;
    }

    public static void MergeRect(ref Rect result, Rect rect)
    {
        // Grows result to the bounding box of both. result must already be valid, since a default
        // zero Rect would pull the origin into the union.
        result.xMin = Mathf.Min(result.xMin, rect.xMin);
        result.yMin = Mathf.Min(result.yMin, rect.yMin);

        result.xMax = Mathf.Max(result.xMax, rect.xMax);
        result.yMax = Mathf.Max(result.yMax, rect.yMax);
    }

    public static bool Intersects(Rect rect0, Rect rect1)
    {
        // Strict comparisons mean rects that only touch at an edge count as intersecting.
        return !(rect0.xMin > rect1.xMax ||
                 rect0.xMax < rect1.xMin ||
                 rect0.yMin > rect1.yMax ||
                 rect0.yMax < rect1.yMin);
    }

    public static bool Contains(Rect rect0, Rect rect1)
    {
        // True when rect0 lies fully inside rect1; identical rects count as contained.
        return rect0.xMin >= rect1.xMin &&
               rect0.xMax <= rect1.xMax &&
               rect0.yMin >= rect1.yMin &&
               rect0.yMax <= rect1.yMax;
    }

    /// <summary>
    /// Returns the positive distance to the sphere intersection along the ray.
    /// 
    /// Notices that if the ray points away from the sphere while the origin is 
    /// outside the sphere no intersection will be found either.
    /// </summary>
    /// <param name="ray"></param>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public static bool RaySphereIntersection(Ray ray, Vector3 center, float radius, out float distance)
    {
        // Solves |m + t·d|² = r² for t; Unity's Ray keeps direction normalized, which this formula
        // needs.
        var m = ray.origin - center;
        var b = -Vector3.Dot(m, ray.direction);
        // c is the discriminant. Example: origin 5 units from center, pointing at it, radius 1: b
        // 5, c 25 - 25 + 1 = 1, so hits at 4 and 6.
        var c = b*b - Vector3.Dot(m, m) + radius*radius;

        // No intersection
        if (c < 0)
        {
            distance = -1.0f;
            return false;
        }

        // Ray intersects sphere
        c = Mathf.Sqrt(c);
        var l0 = b - c;
        var l1 = b + c;

        // The line given by the ray intersects the sphere. However the origin is also outside
        // the sphere and the direction is facing away from the sphere so no intersection can 
        // be found in a positive direction.
        if (l1 < 0)
        {
            distance = -1.0f;
            return false;
        }

        // An origin inside the sphere gives l0 < 0, and the distance is clamped to 0, not the exit
        // point.
        if (l0 < 0)
        {
            l0 = 0.0f;
        }

        // Return the distance to the nearest intersection
        if (l0 < l1)
        {
            distance = l0;
        }
        else
        {
            distance = l1;
        }
        return true;
    }

    /// <summary>
    /// Searches the descendants of parent depth-first (inactive ones too) for one named childName
    /// that has a T; returns null when there is none.
    /// </summary>
    public static T FindComponent<T>(Transform parent, string childName) where T : Component
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
            {
                T component = child.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            T found = FindComponent<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
};
