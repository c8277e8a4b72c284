/*
 * Hosts local WebSocket endpoints on ports 8080 and 64213, each creating a ClientSocket per
 * connection over one shared dictionary of Scheduler entries. Each socket's state change feeds
 * ConnectionState and ConnectionStateChanged. Stop closes each scheduler's clients and stops it
 * before stopping the servers.
 */
using System.Collections.Generic;
using System.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace ConnectorLib.sd2snes
{
    class SocketServer
    {
        readonly SortedDictionary<string, Scheduler> _ports;
        WebSocketServer _wssv_8080;
        WebSocketServer _wssv_64213;

        public SocketServer(SortedDictionary<string, Scheduler> ports)
        {
            _ports = ports;

            _wssv_8080 = new WebSocketServer($"ws://localhost:8080/");
            // Discards the library's log output by replacing its writer with a no-op.
            _wssv_8080.Log.Output = (_, __) => { };
            _wssv_8080.AddWebSocketService("/", () =>
            {
                var socket = new ClientSocket(_ports);
                socket.ConnectionStateChanged += _socket_Onsd2snesConnected;
                return socket;
            });

            _wssv_64213 = new WebSocketServer($"ws://localhost:64213/");
            _wssv_64213.Log.Output = (_, __) => { };
            _wssv_64213.AddWebSocketService<ClientSocket>("/", () =>
            {
                var socket = new ClientSocket(_ports);
                socket.ConnectionStateChanged += _socket_Onsd2snesConnected;
                return socket;
            });
        }

        public event System.EventHandler<bool> ConnectionStateChanged;

        public bool ConnectionState { get; private set; }

        private void _socket_Onsd2snesConnected(object sender, bool e)
        {
            // Whichever socket reported last sets the state, even if other clients remain
            // connected.
            ConnectionState = e;
            ConnectionStateChanged?.Invoke(sender, e);
        }

        public void Start()
        {
            // Errors starting on 8080, such as a taken port, are swallowed so 64213 still starts;
            // errors from 64213 propagate.
            try { _wssv_8080.Start(); } catch { }
            _wssv_64213.Start();
        }

        public void Stop()
        {
            // Snapshots via ToList keep enumeration valid if _ports or Clients change during
            // shutdown.
            foreach (var kvp in _ports.ToList())
            {
                foreach (var s in kvp.Value.Clients.ToList())
                {
                    try { s.Value.Context.WebSocket.Close(); } catch { }
                }
                kvp.Value.Stop();
            }
            try { _wssv_8080.Stop(); } catch { }
            _wssv_64213.Stop();
        }
    }
}
