/*
 * Packs a Color into ints and hex text. ToRGBAInt puts red in the top byte and alpha in the
 * lowest, while ToInt keeps 24-bit RGB, which the hex strings print as six digits.
 */
using UnityEngine;

namespace UnityEngine {
	public static class ColorExt
	{
		public static int ToRGBAInt(this Color color)
		{
			return ToRGBAInt((Color32)color);
		}

		public static int ToRGBAInt(this Color32 color)
		{
			// A red value of 128 or more sets the sign bit; for example, opaque red packs to
			// 0xFF0000FF and comes out as a negative int.
			return (color.r << 24 | color.g << 16 | color.b << 8 | color.a);
		}

		public static int ToInt(this Color32 color)
		{
			return (color.r << 16 | color.g << 8 | color.b);
		}

		public static int ToInt(this Color color)
		{
			return ToInt((Color32)color);
		}

		public static string ToHexString(this Color color)
		{
			return ToInt(color).ToString("X6");
		}

		public static string ToHexString(this Color32 color)
		{
			return ToInt(color).ToString("X6");
		}

		public static string ToHTMLString(this Color color)
		{
			return $"#{ToInt(color):X6}";
		}

		public static string ToHTMLString(this Color32 color)
		{
			return $"#{ToInt(color):X6}";
		}
	}
}
