using System;
using System.Web;

namespace DalreZa.Core.Helpers
{
    public class ApplicationSupport
    {
        /// <summary>
        /// A login link has the form dalreza://login?userId=GUID; it gives the user's id.
        /// </summary>
        public bool IsLoginUrl(string url, out Guid userId)
        {
            userId = Guid.Empty;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && uri.Scheme == "dalreza"
                && uri.Host == "login"
                && Guid.TryParse(HttpUtility.ParseQueryString(uri.Query)["userId"], out userId);
        }
    }
}
