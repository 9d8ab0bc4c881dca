/*
 * Read-only access to a base URL and an environment name.
 */
namespace DalreZa.Contracts.Services
{
    public interface IApiConfig
    {
        string Url { get; }

        string Environment { get; }
    }
}
