using System.Threading.Tasks;

namespace DalreZa.Core.Services.Interfaces
{
    public interface IAzureAdAuthenticationService
    {
        string UserEmailAdd { get; set; }

        Task<bool> SignIn();
    }
}
