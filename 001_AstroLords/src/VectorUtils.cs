/*
 * Static helpers for Unity vectors: component-wise scaling and multiplication, angles in the XY
 * plane, world-to-local conversion, and parsing vectors from text such as "{1, 2, 3}".
 */
using UnityEngine;

public class VectorUtils
{
	public static Vector3 scaleVector(Vector3 vector, float scaleFactor)
	{
		return new Vector3(vector.x * scaleFactor, vector.y * scaleFactor, vector.z * scaleFactor);
	}

	public static Vector2 scaleVector(Vector2 vector, float scaleFactor)
	{
		return new Vector2(vector.x * scaleFactor, vector.y * scaleFactor);
	}

	public static float angle(Vector3 vector1, Vector3 vector2)
	{
		// Returns the direction from vector1 to vector2 in degrees, measured from the +X axis in
		// the XY plane with z ignored: from (0,0,0) to (0,1,0) gives 90, and to (-1,0,0) gives
		// 180.
		vector1 = vector2 - vector1;
		vector1.Normalize();
		return Mathf.Atan2(vector1.y, vector1.x) * Mathf.Rad2Deg;
	}

	public static Vector3 mulVectors(Vector3 vector1, Vector3 vector2)
	{
		return new Vector3(vector1.x * vector2.x, vector1.y * vector2.y, vector1.z * vector2.z);
	}

	public static float normAngle(Vector3 vector1, Vector3 vector2)
	{
		// Both arguments convert to Vector2, so z is dropped and the result is the unsigned angle
		// from 0 to 180.
		return Vector2.Angle(vector1, vector2);
	}

	public static Vector2 getVector2(Vector3 result)
	{
		return new Vector2(result.x, result.y);
	}

	static string prepareStringForVector(string strVector)
	{
		// Removes braces and every space, so "{1, 2, 3}" becomes "1,2,3".
		strVector = string.Join(string.Empty, strVector.Split('}'));
		strVector = string.Join(string.Empty, strVector.Split('{'));
		strVector = string.Join(string.Empty, strVector.Split(' '));
		return strVector;
	}

	public static Vector3 worldToLocalWithoutRotation(Transform local, Vector3 position)
	{
		Vector3 localRotation = local.localEulerAngles;
		// Only this transform's own local rotation is zeroed for the conversion and then restored,
		// so parent rotations and this transform's scale and position still apply.
		local.localEulerAngles = Vector3.zero;
		position = local.worldToLocalMatrix.MultiplyPoint3x4(position);
		local.localEulerAngles = localRotation;
		return position;
	}

	public static Vector3 worldToLocal(Transform local, Vector3 position)
	{
		position = local.worldToLocalMatrix.MultiplyPoint3x4(position);
		return position;
	}

	public static Vector3 moveByX(Vector3 position, float x)
	{
		position.x += x;
		return position;
	}

	public static Vector3 moveToX(Vector3 position, float x)
	{
		position.x = x;
		return position;
	}

	public static Vector2 parseVector2(string strVector)
	{
		strVector = prepareStringForVector(strVector);
		string[] strings = strVector.Split(',');
		if (strings.Length < 2)
		{
			return Vector2.zero;
		}

		// float.Parse throws FormatException on a non-numeric part; components beyond the needed
		// count are ignored.
		return new Vector2(float.Parse(strings[0]), float.Parse(strings[1]));
	}

	public static Vector3 parseVector3(string strVector)
	{
		strVector = prepareStringForVector(strVector);
		string[] strings = strVector.Split(',');
		if (strings.Length < 3)
		{
			return Vector3.zero;
		}

		return new Vector3(float.Parse(strings[0]), float.Parse(strings[1]), float.Parse(strings[2]));
	}

	public static Vector3 tryToParseVector3(string strVector)
	{
		strVector = prepareStringForVector(strVector);
		string[] strings = strVector.Split(',');
		if (strings.Length < 2)
		{
			return Vector3.zero;
		}

		if (strings.Length < 3)
		{
			return new Vector3(float.Parse(strings[0]), float.Parse(strings[1]), 0);
		}

		return new Vector3(float.Parse(strings[0]), float.Parse(strings[1]), float.Parse(strings[2]));
	}
}
