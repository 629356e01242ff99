/*
 * Answers two connectivity questions: whether any network interface is available, and whether a
 * TCP connection to a host and port completes within a time limit.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using FenveRix.Net;

namespace FenveRix.Droid
{
    /// <summary>
    /// Conectividad del dispositivo y del servidor (conexión TCP a host:puerto dentro del tiempo dado).
    /// </summary>
    public class ReachabilityService : IReachabilityService
    {
        public bool GetIsConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public async Task<bool> GetIsRemoteReachable(string host, int port, int timeoutMs)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var conexion = client.ConnectAsync(host, port);
                    // Races the connection attempt against a delay of timeoutMs.
                    var terminada = await Task.WhenAny(conexion, Task.Delay(timeoutMs));
                    // Returns true only if the connection finished first, did not fault, and the
                    // client reports it is connected.
                    return terminada == conexion && !conexion.IsFaulted && client.Connected;
                }
            }
            catch (Exception)
            {
                // Any exception yields false instead of reaching the caller.
                return false;
            }
        }
    }
}
