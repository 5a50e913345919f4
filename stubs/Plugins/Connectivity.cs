// Stand-in for Plugin.Connectivity: connection types the stand-in phone switches, with the change event.
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi
    }

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }
    }

    public interface IConnectivity
    {
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event EventHandler<ConnectivityTypeChangedEventArgs> ConnectivityTypeChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly ConnectivityImplementation _current = new ConnectivityImplementation();

        public static IConnectivity Current => _current;

        /// <summary>
        /// Changes the connection types and raises ConnectivityTypeChanged.
        /// </summary>
        public static void SetConnectionTypes(params ConnectionType[] types)
        {
            // Plugin.Connectivity has no such setter, because its types come from the device. Here
            // they start as WiFi alone, and the event is raised on every call, even when the types
            // are unchanged.
            _current.Set(types);
        }

        private class ConnectivityImplementation : IConnectivity
        {
            public IEnumerable<ConnectionType> ConnectionTypes { get; private set; } = new[] { ConnectionType.WiFi };

            public event EventHandler<ConnectivityTypeChangedEventArgs> ConnectivityTypeChanged;

            public void Set(ConnectionType[] types)
            {
                ConnectionTypes = types;
                ConnectivityTypeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs { ConnectionTypes = types });
            }
        }
    }
}
