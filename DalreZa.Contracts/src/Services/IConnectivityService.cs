/*
 * Reports the online state, re-checks it on demand, and raises an event when that state changes.
 */
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface IConnectivityService
    {
        bool IsOnline { get; }

        Task<bool> RevalidateConnectivity();

        event OnlineStatusChangedEventHandler OnlineStatusChanged;
    }
}
