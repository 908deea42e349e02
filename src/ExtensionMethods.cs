/*
 * Rounds an int to the nearest ten; halves go to even, so 45 gives 40 and 55 gives 60.
 */
using System;

namespace FogofDM {
    public static class ExtensionMethods {
        public static int RoundOffTenth(this int i) {
            return (int)Math.Round((double)i / 10) * 10;
        }
    }
}
