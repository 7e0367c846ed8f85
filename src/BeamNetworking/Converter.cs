/*
 * Extension methods that flatten Unity vectors, quaternions and colors into float arrays in
 * x,y,z,w or r,g,b,a order, and rebuild them from such arrays.
 */
using UnityEngine;

namespace BeamNetworking
{
	public static class Converter
	{
		public static float[] ToFA(this Vector2 v)
		{
			return new float[2] { v.x, v.y };
		}

		public static float[] ToFA(this Vector3 v)
		{
			return new float[3] { v.x, v.y, v.z };
		}

		public static float[] ToFA(this Quaternion q)
		{
			return new float[4] { q.x, q.y, q.z, q.w };
		}

		public static float[] ToFA(this Color c)
		{
			return new float[4] { c.r, c.g, c.b, c.a };
		}

		/// <summary>
		/// Reads only the leading elements: a shorter array throws IndexOutOfRangeException, and
		/// extra elements are ignored.
		/// </summary>
		public static Vector2 ToV2(this float[] v)
		{
			return new Vector2(v[0], v[1]);
		}

		public static Vector3 ToV3(this float[] v)
		{
			return new Vector3(v[0], v[1], v[2]);
		}

		public static Quaternion ToQ(this float[] q)
		{
			return new Quaternion(q[0], q[1], q[2], q[3]);
		}

		public static Color ToColor(this float[] c)
		{
			return new Color(c[0], c[1], c[2], c[3]);
		}
	}
}
