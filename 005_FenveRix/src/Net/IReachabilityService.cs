/*
 * Checks for a network connection, and whether a host and port answer within timeoutMs.
 */
using System.Threading.Tasks;

namespace FenveRix.Net
{
    public interface IReachabilityService
    {
        bool GetIsConnected();

        Task<bool> GetIsRemoteReachable(string host, int port, int timeoutMs);
    }
}
