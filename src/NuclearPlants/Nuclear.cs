namespace NuclearPlants
{
    /// <summary>
    /// A row of the Nuclear table. Type is 1 for an operating plant and 2 for a shut down one.
    /// </summary>
    public class Nuclear
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Units { get; set; }
        /// <summary>Capacity in MW.</summary>
        public int Capacity { get; set; }
        public int Type { get; set; }
    }
}
