/*
 * Geometry and number helpers for the game, all static and stateless. The ray–half-circle test
 * combines a segment–segment test against the flat side with a line–circle test against the curved
 * side, keeping whichever hit is nearest the ray start. The ray–sphere test turns the sphere into
 * a quadratic in the ray parameter and hands it to the shared quadratic solver. The rest are small
 * rotation, min/max, clamp, sign and rounding routines.
 */
using UnityEngine;

public class MathHlp
{
	public static bool RayHalfCircleIntersection(Vector2 rayStart, Vector2 rayEnd, Vector2 pt1, Vector2 pt2, float radius, Vector2 halfCircleForward, out Vector2 intersection)
	{
		// Starting at rayEnd means a candidate is only kept if it lies nearer rayStart than the
		// ray's far end.
		intersection = rayEnd;
		
		Vector2 stretchesIntersection;
		bool stretchesIntetrsectionExists;
		StretchesIntersection(pt1, pt2, rayStart, rayEnd, out stretchesIntersection, out stretchesIntetrsectionExists);
		if(stretchesIntetrsectionExists)
		{
			if(Vector2.SqrMagnitude(rayStart - intersection) > Vector2.SqrMagnitude(rayStart - stretchesIntersection))
			{
				intersection = stretchesIntersection;
			}
		}
		// The circle is centred midway between pt1 and pt2, so that chord is its diameter and the
		// flat side of the half circle.
		Vector2 circleCenter = (pt1 + pt2) * 0.5f;
		
		Vector2 projOnRay = (Vector2)Vector3.Project(circleCenter - rayStart, rayEnd - rayStart) + rayStart;
		float squareDist = radius * radius - (projOnRay - circleCenter).sqrMagnitude;
		bool hasIntersection = squareDist >= 0f;
		if(hasIntersection)
		{
			float distToIntersetion = Mathf.Sqrt(squareDist);
			// This steps back from the projection toward rayStart by half the chord length, giving
			// the entry point. Example: ray (0,-2) to (0,2), centre (0,0), radius 1, projection
			// (0,0), squareDist 1, suggestion (0,-1).
			Vector2 intersectionSuggestion = (rayStart - rayEnd).normalized * distToIntersetion + projOnRay;
			
			// The dot test keeps only points on the curved side that halfCircleForward points
			// toward.
			if(Vector2.SqrMagnitude(rayStart - intersection) > Vector2.SqrMagnitude(rayStart - intersectionSuggestion) &&
				Vector2.Dot(intersectionSuggestion - circleCenter, halfCircleForward) > 0f)
			{
				intersection = intersectionSuggestion;
				return true;
			}
		}
		return stretchesIntetrsectionExists;
	}
	
	/// <summary>
	///  point of intersection stretches on line pt1-pt2 with line pt3-pt4
	/// </summary>
	private static void StretchesIntersection(Vector2 pt1, Vector2 pt2, Vector2 pt3, Vector2 pt4, out Vector2 stretchesIntersection, out bool stretchesIntetrsectionExists)
	{
		// x is the parameter along pt1-pt2 where the two lines meet, and t below is the parameter
		// along pt3-pt4; the segments cross only if both lie in [0,1].
		float x = ((pt3.x - pt1.x) * (pt4.y - pt3.y) - (pt3.y - pt1.y) * (pt4.x - pt3.x)) / ((pt2.x - pt1.x) * (pt4.y - pt3.y) - (pt2.y - pt1.y) * (pt4.x - pt3.x));
		
		if(!(x >= 0.0f && x <= 1.0f))
		{
			stretchesIntersection = Vector2.zero;
			stretchesIntetrsectionExists = false;
			return;
		}
		
		float t = ((pt3.x - pt1.x) * (pt2.y - pt1.y) - (pt3.y - pt1.y) * (pt2.x - pt1.x)) / ((pt2.x - pt1.x) * (pt4.y - pt3.y) - (pt2.y - pt1.y) * (pt4.x - pt3.x));
		
		if(!(t >= 0.0f && t <= 1.0f))
		{
			stretchesIntersection = Vector2.zero;
			stretchesIntetrsectionExists = false;
			return;
		}
		
		stretchesIntersection = (pt4 - pt3) * t + pt3;
		stretchesIntetrsectionExists = true;
	}

	public static Vector2 Rotate90(Vector2 vec)
	{
		return new Vector2(-vec.y, vec.x);
	}
	
	/// <summary>
	/// CounterClockWise
	/// </summary>
	public static Vector2 Rotate(float degrees, Vector2 vec)
	{
		float rad = Mathf.Deg2Rad * degrees;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		// Standard 2D rotation matrix, so Rotate(90, (1,0)) gives about (0,1).
		return new Vector2(vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos);
	}

	public static long Max(long p1, long p2)
	{
		return p1 > p2 ? p1 : p2;
	}

	public static double Max(double p1, double p2)
	{
		return p1 > p2 ? p1 : p2;
	}

	public static double Min(double p1, double p2)
	{
		return p1 < p2 ? p1 : p2;
	}

	public static long Clamp(long val, long min, long max)
	{
		return val <= min ? min : (val >= max ? max : val);
	}

	public static double Clamp(double val, double min, double max)
	{
		return val <= min ? min : (val >= max ? max : val);
	}

	public static int Sign(int i)
	{
		if(i == 0)
		{
			return 0;
		}
		if(i < 0)
		{
			return -1;
		}
		return 1;
	}

	public static int Sign(long i)
	{
		if(i == 0)
		{
			return 0;
		}
		if(i < 0)
		{
			return -1;
		}
		return 1;
	}

	public static bool RaySphereIntersection(Vector3 origin, Vector3 dir, Vector3 center, float r, out Vector3 closeIntersection, out Vector3 farIntersection)
	{
		Vector3 l = center - origin;
		
		float t1;
		float t2;
		// Expands |origin + t*dir - center|^2 = r^2 into a*t^2 + b*t + c = 0 with a = dir·dir, b =
		// -2 l·dir, c = l·l - r^2.
		bool hasIntersetion = SolveSquareEquation( dir.x * dir.x + dir.y * dir.y + dir.z * dir.z, -2 * l.x * dir.x - 2 * l.y * dir.y - 2 * l.z * dir.z,
											  	   l.x * l.x + l.y * l.y + l.z * l.z - r * r, out t1, out t2 );
		
		// On a miss both roots are -1, so both outputs become origin - dir.
		closeIntersection = origin + dir * t1; 
		farIntersection = origin + dir * t2;
		return hasIntersetion;
	}

	public static bool SolveSquareEquation(float a, float b, float c, out float root1, out float root2)
	{
		float d = b * b - 4 * a * c;
		float qcoord = Mathf.Sqrt( d );
		// The square root of a negative discriminant is NaN, which marks the case with no real
		// roots.
		if(float.IsNaN(qcoord))
		{
			root1 = -1f;
			root2 = -1f;
			return false;
		}

		root1 = (-b - qcoord) / (2 * a);
		root2 = (-b + qcoord) / (2 * a);
		
		return true;
	}

	public static int RoundToInt(double p)
	{
		int toInt = (int)Floor(p);
		// A fraction of exactly 0.5 rounds down, so 2.5 gives 2 while 2.6 gives 3.
		return p - toInt > 0.5 ? toInt + 1 : toInt;
	}

	public static double Floor(double p)
	{
		// The cast to long drops the fraction, so 3.7 gives 3.
		long f = (long)p;
		return f > p ? f - 1 : f;
	}
}
