using System;
using System.Collections.Generic;
using System.Linq;
using BrilaVan.Utils;
using Newtonsoft.Json.Linq;

namespace OzQuake
{
    public static class QuakesRepository
    {
        const string FeedUrl = "http://earthquake.usgs.gov/earthquakes/feed/v1.0/summary/2.5_week.geojson";

        /// <summary>
        /// Reads the USGS feed of the past week's quakes. Blocks, so call it off the UI thread.
        /// </summary>
        /// <returns>The quakes, or null if the feed cannot be read.</returns>
        public static List<QuakeInfo> GetQuakesList()
        {
            try
            {
                JObject feed = RestWebService.GetDataAsync<JObject>(new Uri(FeedUrl)).GetAwaiter().GetResult();
                return feed["features"].Select(f => new QuakeInfo
                {
                    Name = (string)f["properties"]["place"],
                    Magnitude = (double)f["properties"]["mag"],
                    TimeUtc = DateTimeOffset.FromUnixTimeMilliseconds((long)f["properties"]["time"]).UtcDateTime,
                    // GeoJSON coordinates are [longitude, latitude, depth].
                    Longitude = (double)f["geometry"]["coordinates"][0],
                    Latitude = (double)f["geometry"]["coordinates"][1]
                }).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
