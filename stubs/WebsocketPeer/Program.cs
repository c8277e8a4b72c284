// Stand-in for the game side of ConnectorLib's WebsocketConnector; the game itself is not
// rebuilt. It listens on the ws:// address given on its command line and keeps a table of field
// to value: a Write* block stores its value, a Read* block is answered with a block of the same
// id and type carrying the stored value (none when never written), a message block is printed.
using System;
using System.Collections.Generic;
using System.Threading;
using ConnectorLib;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace WebsocketPeer
{
    public class GameSession : WebSocketBehavior
    {
        /// <summary>
        /// One game a process, so every session shares the table.
        /// </summary>
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        protected override void OnMessage(MessageEventArgs e)
        {
            foreach (var json in e.Data.Split('\0', StringSplitOptions.RemoveEmptyEntries))
            {
                var block = JsonConvert.DeserializeObject<WebsocketBlock<object>>(json);
                if ((byte)block.Type == 240)
                {
                    Console.WriteLine($"message: {block.Message}");
                    continue;
                }

                object value;
                lock (_values)
                {
                    if (block.Type.ToString().StartsWith("Write"))
                    {
                        _values[block.Field] = block.Value;
                        continue;
                    }
                    _values.TryGetValue(block.Field, out value);
                }
                var response = new WebsocketBlock<object>(block.ID, block.Type) { Field = block.Field, Value = value };
                Send(JsonConvert.SerializeObject(response) + '\0');
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Starts listening on url, e.g. ws://127.0.0.1:8765.
        /// </summary>
        public static WebSocketServer Start(string url)
        {
            var server = new WebSocketServer(url);
            server.AddWebSocketService<GameSession>("/");
            server.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine($"Listening on {args[0]}; Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
