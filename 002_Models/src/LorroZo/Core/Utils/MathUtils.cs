/*
 * Small numeric helpers: degree and radian conversion for the geodesy code, an inclusive tolerance
 * compare, and byte-order reversal for big-endian recorded values.
 */
using System;

namespace LorroZo.Core.Utils
{
    public static class MathUtils
    {
        public static double to_radians(this double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double to_degrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static bool within_epsilon(double lhs, double rhs, double epsilon = 1e-6)
        {
            return Math.Abs(lhs - rhs) <= epsilon;
        }

        /// <summary>
        /// Big-endian (as recorded) to host order.
        /// </summary>
        public static int swap_bytes(this int value)
        {
            uint v = (uint)value;
            // Works on an unsigned copy so right shifts don't sign-extend; e.g. 0x11223344 becomes
            // 0x44332211.
            return (int)((v >> 24) | ((v >> 8) & 0xFF00) | ((v << 8) & 0xFF0000) | (v << 24));
        }

        public static short swap_bytes(this short value)
        {
            // The mask strips bits sign-extended by the shift; e.g. 0x1234 becomes 0x3412.
            return (short)(((value >> 8) & 0xFF) | (value << 8));
        }
    }
}
