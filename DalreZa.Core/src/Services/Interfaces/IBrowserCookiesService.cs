/*
 * Clears stored cookies; on Android this goes through WebView's CookieManager.
 */
using System.Threading.Tasks;

namespace DalreZa.Core.Services.Interfaces
{
    public interface IBrowserCookiesService
    {
        Task ClearCookiesAsync();
    }
}
