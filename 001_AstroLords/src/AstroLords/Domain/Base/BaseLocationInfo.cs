/*
 * A place in the cloud: longitude and latitude in degrees, read from {"lng", "lat"}. It reads as
 * an oort location too; the place (0, 0) stands for "no place known", as in OortLocationModel.
 */
using System.Globalization;
using Astrolords.Datatypes;
using AstroLords.Base;
using UnityEngine;

namespace AstroLords.Domain.Base
{
    public class BaseLocationInfo : IReadonlyOortLocationModel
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

        public float Longitude
        {
            get { return longitude; }
        }

        public float Latitude
        {
            get { return latitude; }
        }

        public bool IsEmpty
        {
            get { return longitude == 0f && latitude == 0f; }
        }

        public OortLocationModel Clone()
        {
            return new OortLocationModel(longitude, latitude);
        }

        public string ToFormattedString()
        {
            return getFormatedLocation;
        }

        public BaseLocationInfo ToBaseLocation()
        {
            return this;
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
