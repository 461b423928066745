using System;

namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// Signing in with the identity service failed; the service's message is kept as Message so
    /// callers can look for B2C error codes in it.
    /// </summary>
    public class LoginFailureException : Exception
    {
        public string Code { get; }

        public LoginFailureException(string code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }
    }
}
