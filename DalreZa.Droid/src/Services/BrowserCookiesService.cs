/*
 * Removes every WebView cookie on a thread-pool thread; the task ends when that call returns.
 */
using System.Threading.Tasks;
using Android.Webkit;
using DalreZa.Core.Services.Interfaces;

namespace DalreZa.Droid.Services
{
    public class BrowserCookiesService : IBrowserCookiesService
    {
        public Task ClearCookiesAsync()
        {
            return Task.Run(() => CookieManager.Instance.RemoveAllCookies(null));
        }
    }
}
