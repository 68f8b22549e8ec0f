/*
 * Holds one quake from the feed: its place, coordinates, magnitude and time in UTC.
 */
using System;

namespace OzQuake
{
    public class QuakeInfo
    {
        /// <summary>The place of the quake.</summary>
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Magnitude { get; set; }
        public DateTime TimeUtc { get; set; }
    }
}
