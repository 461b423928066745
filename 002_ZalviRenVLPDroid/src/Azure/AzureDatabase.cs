/*
 * Gives shared code the path of the local SQLite database file through the Xamarin.Forms
 * dependency service, placing it in the app's personal folder.
 */
using System.IO;
using ZalviRen.VLP.Azure;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.Azure.AzureDatabase))]
namespace ZalviRen.VLP.Droid.Azure
{
    class AzureDatabase : IAzureDatabase
    {
        public string GetDatabaseFilePath()
        {
            var sqliteFilename = "vlp.db";
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder
            var path = Path.Combine(documentsPath, sqliteFilename);
            // On first use an empty file is created and its stream disposed at once; an existing
            // file is left untouched.
            if (!File.Exists(path))
            {
                var s = File.Create(path);
                s.Dispose();
            }
            return path;
        }
    }
}
