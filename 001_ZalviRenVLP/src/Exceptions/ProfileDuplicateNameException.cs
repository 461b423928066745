namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// A profile with the same name, in any case, is already saved.
    /// </summary>
    public class ProfileDuplicateNameException : JalrotraException
    {
        public ProfileDuplicateNameException() : base("ErrorDuplicateProfile")
        {
        }
    }
}
