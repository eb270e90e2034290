// Stand-in for the online-account client library's spline helpers (not the real library).
using System;

namespace LUFAPI
{
	public abstract class AbstractSpline<T>
	{
		public abstract T[] GenerateControlPoints(T[] path, bool closedPath);
		public abstract float GetDistance(T[] controlPoints, bool closedPath, float t1, float t2, int subdivisions);
		public abstract T Interpolate(T[] controlPoints, bool closedPath, float t);
	}

	/// <summary>
	/// Catmull-Rom interpolation of angles in degrees: each point is taken the short way round from
	/// the one before, so a path from 350 to 10 passes through 0, not 180.
	/// </summary>
	public class AngularInterpolation : AbstractSpline<float>
	{
		public static readonly AngularInterpolation instance = new AngularInterpolation();

		public override float[] GenerateControlPoints(float[] path, bool closedPath)
		{
			int n = path.Length;
			float[] p = new float[n + (closedPath ? 3 : 2)];
			Array.Copy(path, 0, p, 1, n);
			if (closedPath)
			{
				p[0] = p[n];
				p[n + 1] = p[1];
				p[n + 2] = p[2];
			}
			else
			{
				p[0] = 2 * p[1] - p[2];
				p[n + 1] = 2 * p[n] - p[n - 1];
			}
			return p;
		}

		public override float GetDistance(float[] controlPoints, bool closedPath, float t1, float t2, int subdivisions)
		{
			if (subdivisions <= 0)
				return Math.Abs(Delta(Interpolate(controlPoints, closedPath, t1), Interpolate(controlPoints, closedPath, t2)));
			float step = (t2 - t1) / subdivisions, distance = 0;
			for (; t1 < t2; t1 += step)
				distance += Math.Abs(Delta(Interpolate(controlPoints, closedPath, t1), Interpolate(controlPoints, closedPath, t1 + step)));
			return distance;
		}

		public override float Interpolate(float[] controlPoints, bool closedPath, float t)
		{
			if (closedPath && (t > 1 || t < 0))
				t -= (float)Math.Floor(t);
			int maxIndex = controlPoints.Length - 3;
			int i = Math.Max(0, Math.Min((int)Math.Floor(t * maxIndex), maxIndex - 1));
			float u = t * maxIndex - i;
			float a = controlPoints[i];
			float b = a + Delta(a, controlPoints[i + 1]);
			float c = b + Delta(controlPoints[i + 1], controlPoints[i + 2]);
			float d = c + Delta(controlPoints[i + 2], controlPoints[i + 3]);
			return 0.5f * ((-a + 3 * b - 3 * c + d) * u * u * u + (2 * a - 5 * b + 4 * c - d) * u * u + (-a + c) * u + 2 * b);
		}

		/// <summary>The signed shortest turn from one angle to another, in (-180, 180].</summary>
		static float Delta(float from, float to)
		{
			float d = (to - from) % 360;
			if (d > 180) d -= 360;
			if (d <= -180) d += 360;
			return d;
		}
	}
}
