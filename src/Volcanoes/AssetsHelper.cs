using System.IO;
using Android.Content;

namespace Volcanoes
{
    public static class AssetsHelper
    {
        const string DatabaseName = "nuclear.db";

        public static Context ApplicationContext { get; set; }

        /// <summary>
        /// Returns the path of the database, copying it from the assets into the app's files
        /// folder on first use.
        /// </summary>
        public static string GetDatabasePath()
        {
            string path = Path.Combine(ApplicationContext.FilesDir.AbsolutePath, DatabaseName);
            if (!File.Exists(path))
            {
                using (Stream source = ApplicationContext.Assets.Open(DatabaseName))
                using (FileStream target = File.Create(path))
                {
                    source.CopyTo(target);
                }
            }
            return path;
        }
    }
}
