/*
 * Packs floats into ints for the wire as fixed point. Coordinates are scaled by 50, giving a 0.02
 * step, and speeds by 1000, giving a 0.001 step, each rounded to the nearest int.
 */
using UnityEngine;
using System.IO;
using DarkstarSharp;

namespace uniNetwork
{
    public static class Helper
    {
        #region int to coord
        const float COORD_TO_INT = 50.0f;
        const float INT_TO_COORD = 0.02f;

        public static void WriteCoord(BinaryWriter bw, float f)
        {
            // For example, 1.234 becomes 61.7, is rounded to 62 and reads back as 1.24; values
            // beyond about 42.9 million exceed the int range.
            int value = Mathf.RoundToInt(f * (COORD_TO_INT));

            MessageFilter.WriteInt(bw, value);
        }

        public static float ReadCoord(BinaryReader br)
        {
            int value = MessageFilter.ReadInt(br);

            return INT_TO_COORD * value;
        }

        public static float ToCoord(int iValue)
        {
            return INT_TO_COORD * iValue;
        }
        #endregion

        #region speed to int
        const float SPEED_TO_INT = 1000.0f;
        const float INT_TO_SPEED = 0.001f;

        public static void WriteSpeed(BinaryWriter bw, float f)
        {
            // For example, 2.5 is sent as 2500; the 0.001 step allows speeds up to about 2.1
            // million.
            int value = Mathf.RoundToInt(f * (SPEED_TO_INT));

            MessageFilter.WriteInt(bw, value);
        }

        public static float ReadSpeed(BinaryReader br)
        {
            int value = MessageFilter.ReadInt(br);

            return INT_TO_SPEED * value;
        }
        #endregion

        /// <summary>
        /// Same scaling as WriteCoord without a stream; it is the inverse of ToCoord.
        /// </summary>
        public static int FromCoord(float fValue)
        {
            return Mathf.RoundToInt(fValue * (COORD_TO_INT));
        }
    }
}
