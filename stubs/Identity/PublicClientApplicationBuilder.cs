// Stand-in for MSAL's PublicClientApplicationBuilder: the builder chain the app calls, giving a
// client that signs in against the stand-in B2C service.
namespace Microsoft.Identity.Client
{
    public class PublicClientApplicationBuilder
    {
        string authority;

        PublicClientApplicationBuilder() { }

        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder();
        }

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri)
        {
            return this;
        }

        public PublicClientApplicationBuilder WithB2CAuthority(string authorityUri)
        {
            authority = authorityUri;
            return this;
        }

        public IPublicClientApplication Build()
        {
            return new PublicClientApplication(authority);
        }
    }
}
