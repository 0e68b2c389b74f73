// Stand-in for the RX utility library: RXRandom (one seedable System.Random) and the hex colour
// helpers RXUtils / RXColor.
using UnityEngine;

public static class RXRandom
{
	static System.Random rand = new System.Random();

	/// <summary>A non-negative int.</summary>
	public static int Int()
	{
		return rand.Next();
	}

	/// <summary>min inclusive, max exclusive; max &lt;= min gives min.</summary>
	public static int Range(int min, int max)
	{
		if (max <= min)
			return min;
		return rand.Next(min, max);
	}

	/// <summary>A float in [min, max).</summary>
	public static float Range(float min, float max)
	{
		return min + (float)rand.NextDouble() * (max - min);
	}

	public static bool Bool()
	{
		return rand.Next(2) == 0;
	}

	/// <summary>Makes the draws that follow repeat for the same seed.</summary>
	public static void Seed(int seed)
	{
		rand = new System.Random(seed);
	}

	public static void RandomizeSeed()
	{
		rand = new System.Random();
	}
}

public static class RXUtils
{
	/// <summary>0xRRGGBB to an opaque colour.</summary>
	public static Color GetColorFromHex(int hex)
	{
		return new Color(((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f, 1f);
	}
}

public static class RXColor
{
	/// <summary>0xRRGGBB to an opaque colour.</summary>
	public static Color GetColorFromHex(int hex)
	{
		return RXUtils.GetColorFromHex(hex);
	}
}
