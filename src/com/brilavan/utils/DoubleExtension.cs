/*
 * Converts degrees to radians; 180 gives π.
 */
using System;

namespace com.brilavan.utils
{
    static class DoubleExtension
    {
        public static double ToRad(this double degrees)
        {
            return (degrees * (Math.PI / 180));
        }
    }
}
