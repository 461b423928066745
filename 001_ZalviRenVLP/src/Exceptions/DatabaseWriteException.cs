namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// A change could not be written to the local database.
    /// </summary>
    public class DatabaseWriteException : JalrotraException
    {
        public DatabaseWriteException() : base("ErrorDatabaseWriteException")
        {
        }
    }
}
