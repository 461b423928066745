// Stand-in for MSAL's AuthenticationResult: the tokens and account of a sign-in.
using System;

namespace Microsoft.Identity.Client
{
    public class AuthenticationResult
    {
        public string AccessToken { get; internal set; }
        public string UniqueId { get; internal set; }
        public DateTimeOffset ExpiresOn { get; internal set; }
        public IAccount Account { get; internal set; }
    }
}
