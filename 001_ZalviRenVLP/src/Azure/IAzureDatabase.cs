/*
 * Platform hook that returns the file path of the local database.
 */
namespace ZalviRen.VLP.Azure {
    public interface IAzureDatabase {
        string GetDatabaseFilePath();
    }
}
