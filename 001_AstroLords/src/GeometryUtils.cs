/*
 * Sphere geometry for the cloud map. Longitude and latitude are in degrees; a point at longitude
 * 0 and latitude 0 lies on the +x axis, latitude 90 on +y, and longitude grows towards +z.
 */
using AstroLords.Base;
using AstroLords.Domain.Base;
using UnityEngine;

public static class GeometryUtils
{
    public static Vector3 getSphereLocation(float longitude, float latitude, float radius)
    {
        float lon = longitude * Mathf.Deg2Rad;
        float lat = latitude * Mathf.Deg2Rad;
        float cosLat = Mathf.Cos(lat);
        return new Vector3(radius * cosLat * Mathf.Cos(lon), radius * Mathf.Sin(lat), radius * cosLat * Mathf.Sin(lon));
    }

    public static Vector3 getSphereLocation(BaseLocationInfo location, float radius)
    {
        return getSphereLocation(location.longitude, location.latitude, radius);
    }

    public static Vector3 getSphereLocation(IReadonlyOortLocationModel location, float radius)
    {
        return getSphereLocation(location.Longitude, location.Latitude, radius);
    }

    /// <summary>
    /// The longitude and latitude of a point, the reverse of getSphereLocation.
    /// </summary>
    public static OortLocationModel getSphereLocation(Vector3 point)
    {
        float radius = point.magnitude;
        if (radius <= 0f)
        {
            return new OortLocationModel(0f, 0f);
        }
        float latitude = Mathf.Asin(Mathf.Clamp(point.y / radius, -1f, 1f)) * Mathf.Rad2Deg;
        float longitude = Mathf.Atan2(point.z, point.x) * Mathf.Rad2Deg;
        return new OortLocationModel(longitude, latitude);
    }

    /// <summary>
    /// Where a great-circle course from the start point ends after the distance, for a sphere of
    /// the radius (distance and radius in the same units, bearing in degrees clockwise from north).
    /// </summary>
    public static void getDestinationPoint(float latitude, float longitude, float bearing, float distance, float radius,
        out float destinationLatitude, out float destinationLongitude)
    {
        float lat1 = latitude * Mathf.Deg2Rad;
        float lon1 = longitude * Mathf.Deg2Rad;
        float course = bearing * Mathf.Deg2Rad;
        float angular = distance / radius;

        float lat2 = Mathf.Asin(Mathf.Sin(lat1) * Mathf.Cos(angular) + Mathf.Cos(lat1) * Mathf.Sin(angular) * Mathf.Cos(course));
        float lon2 = lon1 + Mathf.Atan2(Mathf.Sin(course) * Mathf.Sin(angular) * Mathf.Cos(lat1),
            Mathf.Cos(angular) - Mathf.Sin(lat1) * Mathf.Sin(lat2));

        destinationLatitude = lat2 * Mathf.Rad2Deg;
        destinationLongitude = getCorrectedHalfAngle(lon2 * Mathf.Rad2Deg);
    }

    /// <summary>
    /// The angle in degrees brought into [0, 360).
    /// </summary>
    public static float correctAngle(float angle)
    {
        angle %= 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    /// <summary>
    /// The angle in degrees brought into (-180, 180]: 290 becomes -70, 70 stays 70.
    /// </summary>
    public static float getCorrectedHalfAngle(float angle)
    {
        angle = correctAngle(angle);
        return angle > 180f ? angle - 360f : angle;
    }
}
