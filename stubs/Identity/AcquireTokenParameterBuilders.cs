// Stand-in for MSAL's AcquireTokenSilent/AcquireTokenInteractive parameter builders and Prompt.
using System;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Imitates MSAL's token-request builders: ExecuteAsync runs the delegate the client passed in.
    /// </summary>
    public struct Prompt
    {
        public static readonly Prompt SelectAccount = new Prompt("select_account");
        public static readonly Prompt Consent = new Prompt("consent");

        readonly string value;

        Prompt(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public class AcquireTokenSilentParameterBuilder
    {
        readonly Func<Task<AuthenticationResult>> execute;

        internal AcquireTokenSilentParameterBuilder(Func<Task<AuthenticationResult>> execute)
        {
            this.execute = execute;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return execute();
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        readonly Func<string, Task<AuthenticationResult>> execute;
        string authority;

        internal AcquireTokenInteractiveParameterBuilder(string authority, Func<string, Task<AuthenticationResult>> execute)
        {
            this.authority = authority;
            this.execute = execute;
        }

        public AcquireTokenInteractiveParameterBuilder WithPrompt(Prompt prompt)
        {
            // Ignores the prompt, unlike MSAL, which sends it with the sign-in request.
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent)
        {
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithB2CAuthority(string authorityUri)
        {
            authority = authorityUri;
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return execute(authority);
        }
    }
}
