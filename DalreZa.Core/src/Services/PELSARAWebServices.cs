/*
 * Holds Azure AD sign-in settings and a service base URL in one shared object that is created
 * lazily.
 */
#nullable enable

namespace DalreZa.Core.Services
{
    public class PELSARAWebServices
    {
        private static PELSARAWebServices? instance;

        /// <summary>
        /// Protected so that outside code reaches the settings through Instance; BaseUrl is left
        /// null here.
        /// </summary>
        protected PELSARAWebServices()
        {
            AzureAdClientId = "YOUR_AZURE_AD_CLIENT_ID";
            AzureAdAuthority = "YOUR_AZURE_AD_TENANT_ID";
            AzureAdScopes = new string[]
            {
                "User.Read",
                "openid",
                "profile",
                "api://YOUR_AZURE_AD_CLIENT_ID/access_apis"
            };
        }

        public string? AzureAdClientId { get; protected set; }
        public string? AzureAdAuthority { get; protected set; }
        public string[]? AzureAdScopes { get; protected set; }
        public string? BaseUrl { get; protected set; }

        public static PELSARAWebServices Instance
        {
            get
            {
                // The object is built on the first read, and every later read returns that same
                // object.
                if (instance == null)
                {
                    instance = new PELSARAWebServices();
                }
                return instance;
            }
        }
    }
}
