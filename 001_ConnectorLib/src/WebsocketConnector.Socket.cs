using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace ConnectorLib
{
    /// <summary>
    /// The socket side of the connector: opening the connection, answering ReadValue from the
    /// game's responses, and closing.
    /// </summary>
    public partial class WebsocketConnector
    {
        /// <summary>
        /// Every type GetCommandType accepts, so a response's command type maps back to the type
        /// ReadValue asked for.
        /// </summary>
        private static readonly Type[] _value_types =
        {
            typeof(bool), typeof(byte), typeof(sbyte), typeof(ushort), typeof(short),
            typeof(uint), typeof(int), typeof(ulong), typeof(long), typeof(string)
        };

        /// <summary>
        /// Opens the socket when it is not open. A failed attempt is reported as Disconnected by
        /// the socket's close.
        /// </summary>
        public void KeepAlive()
        {
            if (Connected) return;
            _socket.Connect();
            if (Connected)
                ConnectionStatusChanged?.Invoke(this, (ConnectionStatus.Connected, string.Empty));
        }

        public override void Dispose()
        {
            _socket.Close();
        }

        private void _socket_OnClose(object sender, CloseEventArgs e)
        {
            ConnectionStatusChanged?.Invoke(this, (ConnectionStatus.Disconnected, e.Reason));
        }

        /// <summary>
        /// A frame holds one or more '\0'-terminated blocks. The value of a block that a ReadValue
        /// waits on is stored as the type its command names before that ReadValue is woken.
        /// </summary>
        private void _socket_OnMessage(object sender, MessageEventArgs e)
        {
            foreach (var json in e.Data.Split('\0', StringSplitOptions.RemoveEmptyEntries))
            {
                var block = JsonConvert.DeserializeObject<WebsocketBlock<object>>(json);
                lock (_response_events)
                {
                    if (!_response_events.TryGetValue(block.ID, out var ready)) continue;
                    var value = block.Value as JValue;
                    object stored = value?.Value;
                    try
                    {
                        // A value that is not of the type asked for stays as it came, so the
                        // ReadValue cast fails and gives default.
                        stored = value?.ToObject(Array.Find(_value_types, t => GetCommandType(t) == block.Type));
                    }
                    catch { }
                    _response_values.Put(block.ID, stored);
                    ready.Set();
                }
            }
        }
    }
}
