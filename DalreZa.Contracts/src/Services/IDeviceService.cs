/*
 * Device information strings plus an asynchronous vibration lasting the given number of
 * milliseconds.
 */
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface IDeviceService
    {
        Task Vibrate(int milliseconds);
        string Os { get; }
        string Device { get; }
        string Version { get; }
    }
}
