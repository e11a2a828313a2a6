/*
 * A place in the cloud: longitude and latitude in degrees. The place (0, 0) stands for "no place
 * known", as the server leaves a location out.
 */
using AstroLords.Domain.Base;
using UnityEngine;

namespace AstroLords.Base
{
	public class OortLocationModel : IReadonlyOortLocationModel
	{
		public OortLocationModel (float longitude, float latitude)
		{
			SetLocation (longitude, latitude);
		}

		public float Longitude { get; private set; }

		public float Latitude { get; private set; }

		public bool IsEmpty {
			get {
				return Longitude == 0f && Latitude == 0f;
			}
		}

		public void SetLocation (float longitude, float latitude)
		{
			Longitude = longitude;
			Latitude = latitude;
		}

		public OortLocationModel Clone ()
		{
			return new OortLocationModel (Longitude, Latitude);
		}

		public string ToFormattedString ()
		{
			return BaseLocationInfo.GetLocationString (Longitude, Latitude);
		}

		public BaseLocationInfo ToBaseLocation ()
		{
			return new BaseLocationInfo (Longitude, Latitude);
		}

		public override string ToString ()
		{
			return ToFormattedString ();
		}

		/// <summary>
		/// The place the share t (0 to 1) of the way from a to b along the great circle.
		/// </summary>
		public static OortLocationModel Lerp (IReadonlyOortLocationModel a, IReadonlyOortLocationModel b, float t)
		{
			t = Mathf.Clamp01 (t);
			Vector3 from = GeometryUtils.getSphereLocation (a, 1f);
			Vector3 to = GeometryUtils.getSphereLocation (b, 1f);
			float angle = (float)System.Math.Acos (Mathf.Clamp (Vector3.Dot (from, to), -1f, 1f));
			float sin = Mathf.Sin (angle);
			if (sin < 0.0001f) {
				return new OortLocationModel (Mathf.Lerp (a.Longitude, b.Longitude, t), Mathf.Lerp (a.Latitude, b.Latitude, t));
			}
			Vector3 point = from * (Mathf.Sin ((1f - t) * angle) / sin) + to * (Mathf.Sin (t * angle) / sin);
			return GeometryUtils.getSphereLocation (point);
		}
	}
}
