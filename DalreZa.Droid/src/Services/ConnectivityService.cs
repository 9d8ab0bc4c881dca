/*
 * Checks whether a host and port accept a TCP connection, answering false instead of throwing for
 * network failures. The host first passes through the base class's GetHostNameFromUrl. Name
 * resolution then races a timer, and only a resolved address is tried with a socket. Resolution
 * and connection each get msTimeout, so with the default 1000 ms a call can take about two
 * seconds.
 */
using DalreZa.Core.Services;
using DalreZa.Contracts.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Java.Net;
using System.Threading;
using System.Net.Sockets;


namespace DalreZa.Droid.Services
{
    public class ConnectivityService : ConnectivityServiceBase
    {
        public ConnectivityService(ILogger logger, IApiConfig apiConfig)
            : base(logger, apiConfig)
        { }

        public override Task<bool> IsRemoteReachable(string host, int port = 443, int msTimeout = 1000)
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentNullException("host");
            }

            // Without reported internet access, no lookup or socket is attempted.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return Task.FromResult(false);
            }

            host = GetHostNameFromUrl(host);

            return Task.Run(async () =>
            {
                try
                {
                    var tcs = new TaskCompletionSource<InetSocketAddress>();
                    // Building an InetSocketAddress from a name resolves it and can block, so it
                    // runs on its own thread.
                    new Thread(() =>
                    {
                        var res = new InetSocketAddress(host, port);
                        if (!tcs.Task.IsCompleted)
                        {
                            tcs.TrySetResult(res);
                        }
                        return;
                    }).Start();

                    // Whichever finishes first, this timer or the resolver thread, fills tcs; the
                    // later TrySetResult does nothing.
                    Task.Run(async () =>
                    {
                        await Task.Delay(msTimeout);
                        if (!tcs.Task.IsCompleted)
                        {
                            tcs.TrySetResult(null);
                        }
                        return;
                    });

                    InetSocketAddress address = await tcs.Task;
                    // A null result means the timer won.
                    if (address == null)
                    {
                        return false;
                    }
                    // The connection goes to the address already resolved and gives up after
                    // msTimeout.
                    using (Socket sock = new Socket(SocketType.Stream, ProtocolType.Tcp))
                    using (var timeout = new CancellationTokenSource(msTimeout))
                    {
                        await sock.ConnectAsync(address.Address.HostAddress, port, timeout.Token);
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

    }
}
