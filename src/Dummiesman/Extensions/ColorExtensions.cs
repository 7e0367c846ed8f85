/*
 * Swaps the red and blue channels of a Color or Color32 while keeping green and alpha, which
 * converts between RGBA and BGRA channel orders. Both overloads build a new value rather than
 * changing the argument.
 */
using UnityEngine;

namespace Dummiesman.Extensions
{
    /// <summary> A static class containing all custom extension methods related to Colors </summary>
    public static class ColorExtensions
	{
        /// <summary> Returns a new flipped Color from a Color (RGBA -> BGRA) </summary>
        /// <param name="color">The color to flip</param>
        public static Color FlipRB(this Color color)
        {
            return new Color(
                color.b,
                color.g,
                color.r,
                color.a
                );
        }

        /// <summary> Returns a new flipped Color32 from a Color32 (RGBA -> BGRA) </summary>
        /// <param name="color">The Color32 to flip</param>
        public static Color32 FlipRB(this Color32 color)
        {
            // Color32 channels are bytes, so values move across exactly with no rounding: (255,
            // 10, 0, 128) becomes (0, 10, 255, 128).
            return new Color32(
                color.b,
                color.g,
                color.r,
                color.a
                );
        }
	}
}
