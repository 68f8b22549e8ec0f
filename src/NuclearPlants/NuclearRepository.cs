/*
 * Keeps every row of the Nuclear table in the shared Nuclear list and finds plants by name.
 * GetLocationByName fills the list from the asset database if no load has run yet.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Volcanoes;

namespace NuclearPlants
{
    public static class NuclearRepository
    {
        public static List<Nuclear> Nuclear;

        public static void LoadFromDatabase()
        {
            using (var db = new SQLiteConnection(AssetsHelper.GetDatabasePath()))
            {
                Nuclear = db.Table<NuclearPlants.Nuclear>().ToList();
            }
        }

        public static IEnumerable<Nuclear> GetLocationByName(string name)
        {
            if (Nuclear == null)
            {
                LoadFromDatabase();
            }
            // The name must match exactly, case included; no match gives an empty sequence.
            return Nuclear.Where(n => n.Name == name);
        }
    }
}
