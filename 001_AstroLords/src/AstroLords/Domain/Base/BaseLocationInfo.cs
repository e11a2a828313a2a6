/*
 * A place in the cloud: longitude and latitude in degrees, read from {"lng", "lat"}.
 */
using System.Globalization;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Base
{
    public class BaseLocationInfo
    {
        public readonly float longitude;
        public readonly float latitude;

        public BaseLocationInfo(float longitude, float latitude)
        {
            this.longitude = longitude;
            this.latitude = latitude;
        }

        public BaseLocationInfo(CommandData data)
            : this(data.GetFloat("lng", 0f), data.GetFloat("lat", 0f))
        {
        }

        /// <summary>
        /// The place as the game shows it: whole degrees of longitude and latitude, "12:-3".
        /// </summary>
        public static string GetLocationString(float longitude, float latitude)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Mathf.RoundToInt(longitude), Mathf.RoundToInt(latitude));
        }

        public string getFormatedLocation
        {
            get { return GetLocationString(longitude, latitude); }
        }

        public override string ToString()
        {
            return getFormatedLocation;
        }
    }
}
