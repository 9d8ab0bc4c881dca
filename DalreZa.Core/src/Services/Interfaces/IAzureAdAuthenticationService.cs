/*
 * Sign-in contract: SignIn reports success, and UserEmailAddress is a settable email address.
 */
using System.Threading.Tasks;

namespace DalreZa.Core.Services.Interfaces
{
    public interface IAzureAdAuthenticationService
    {
        string UserEmailAddress { get; set; }

        Task<bool> SignIn();
    }
}
