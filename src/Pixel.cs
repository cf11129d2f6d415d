/*
 * Holds a mutable pair of integer coordinates that Unity can serialize through its public fields.
 */
using UnityEngine;

[System.Serializable]
public class Pixel
{
    public Pixel(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
    public int x;
    public int y;
}
