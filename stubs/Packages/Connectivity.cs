// Stand-in for the Connectivity plugin (Plugin.Connectivity), which no registry serves here. A plain
// device stand-in: the device is online until the host says otherwise; the two reachability checks
// really try a TCP connection.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static DeviceConnectivity current;

        public static DeviceConnectivity Current => current ??= new DeviceConnectivity();
    }

    public class DeviceConnectivity
    {
        bool isConnected = true;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// The host sets it, as the network comes and goes; a change raises ConnectivityChanged.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (isConnected == value)
                {
                    return;
                }
                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        public IEnumerable<ulong> Bandwidths { get; } = new ulong[0];

        public IEnumerable<string> ConnectionTypes { get; } = new string[0];

        public Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            return IsRemoteReachable(host, 80, msTimeout);
        }

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected)
            {
                return false;
            }
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri))
            {
                host = uri.Host;
            }
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
