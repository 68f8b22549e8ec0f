/*
 * Reads boundary polylines from the Boundary table, where each row is one point, and nests them
 * into layers of lines of points. The query's ORDER BY sorts the rows. GroupBy keeps the order in
 * which keys first appear, so layers, lines and points come out sorted by layer, line number and
 * Seq.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Volcanoes
{
    public class MyPoint
    {
        /// <summary>Latitude.</summary>
        public double X { get; set; }
        /// <summary>Longitude.</summary>
        public double Y { get; set; }
    }

    public class MyLine
    {
        public List<MyPoint> Points { get; set; }
    }

    public class MyLayer
    {
        public string Name { get; set; }
        public List<MyLine> Lines { get; set; }
    }

    public static class BoundariesRepository
    {
        /// <summary>
        /// A row of the Boundary table: one point of a line of a layer.
        /// </summary>
        class Boundary
        {
            public string Layer { get; set; }
            public int Line { get; set; }
            public int Seq { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
        }

        /// <summary>
        /// Opens and closes its own connection for the one query. An empty table gives an empty
        /// list.
        /// </summary>
        public static List<MyLayer> GetPolyLinesFromDatabase()
        {
            List<Boundary> rows;
            using (var db = new SQLiteConnection(AssetsHelper.GetDatabasePath()))
            {
                rows = db.Query<Boundary>("SELECT Layer, Line, Seq, X, Y FROM Boundary ORDER BY Layer, Line, Seq");
            }
            // Rows (A,1,0), (A,1,1), (A,2,0) and (B,1,0) give layer A with lines of two points and
            // one point, and layer B with one line of one point. Line and Seq only group and order
            // the points; neither is copied into the result.
            return rows.GroupBy(r => r.Layer).Select(layer => new MyLayer
            {
                Name = layer.Key,
                Lines = layer.GroupBy(r => r.Line).Select(line => new MyLine
                {
                    Points = line.Select(r => new MyPoint { X = r.X, Y = r.Y }).ToList()
                }).ToList()
            }).ToList();
        }
    }
}
