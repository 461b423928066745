using System;

namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// Exchanging the identity service's token for a mobile service session failed; the message
    /// is kept as Message.
    /// </summary>
    public class MobileAuthenticationException : Exception
    {
        public string Code { get; }

        public MobileAuthenticationException(string code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }
    }
}
