/*
 * Talks to a keyed endpoint over a WebSocket, sending each request as a JSON-serialized
 * WebsocketBlock terminated by a null character. For writes and messages, the result only says
 * whether the send went out. Reads follow a request/response pattern: ReadValue takes a fresh ID,
 * registers a ManualResetEvent under it, sends the block, waits for that event, then takes the
 * value stored under the same ID and removes both entries. The two response dictionaries are
 * guarded together by locking _response_events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WebSocketSharp;

namespace ConnectorLib
{
    public partial class WebsocketConnector : ConnectorBase, IKeyedConnector
    {
        public bool Connected => _socket.IsAlive;
        private readonly WebSocket _socket;
        /// <summary>
        /// Both dictionaries are keyed by request ID and hold a pending read's event and its
        /// response value.
        /// </summary>
        private readonly Dictionary<uint, ManualResetEvent> _response_events = new Dictionary<uint, ManualResetEvent>();
        private readonly Dictionary<uint, object> _response_values = new Dictionary<uint, object>();
        
        
        /// <summary>
        /// Only creates the socket and attaches the handlers; no connection is opened here.
        /// </summary>
        public WebsocketConnector(string url)
        {
            _socket = new WebSocket(url);
            _socket.OnMessage += _socket_OnMessage;
            _socket.OnClose += _socket_OnClose;
        }

        public IBatchWriteContext OpenBatchWriteContext()
        {
            throw new NotSupportedException();
        }

        public bool SendMessage(string message)
        {
            OnMessage?.Invoke(this, message);
            // Sent with ID 0 and a fixed command type cast from 240. OnMessage fires before the
            // send, whether or not the send succeeds.
            var block = new WebsocketBlock<string>(0, (CommandType)240){Message = message};
            return WriteBlock(block);
        }

        public event EventHandler<string> OnMessage;

        /// <summary>
        /// Static, so one counter is shared by every connector instance. Being uint, it wraps to 0
        /// after uint.MaxValue. The increment is atomic, so concurrent requests get distinct IDs.
        /// </summary>
        private static uint _next_id = 0;
        /// <summary>
        /// Increment returns the new value, so subtracting 1 hands out the value before it: the
        /// first ID is 0, then 1, and so on.
        /// </summary>
        private static uint NextID => Interlocked.Increment(ref _next_id) - 1;

        /// <summary>
        /// Accepts either a value or a Type object, so writes pass the value and reads pass
        /// typeof(T). For example, 5u and typeof(uint) both map to the U32 commands.
        /// </summary>
        private static CommandType GetCommandType(object value, bool write = false)
        {
            if (value is bool || typeof(bool).Equals(value)) 
                return write ? CommandType.WriteBoolean : CommandType.ReadBoolean;
            if (value is byte  || typeof(byte).Equals(value)) 
                return write ? CommandType.WriteU8 : CommandType.ReadU8;
            if (value is sbyte || typeof(sbyte).Equals(value)) 
                return write ? CommandType.WriteS8 : CommandType.ReadS8;
            if (value is ushort || typeof(ushort).Equals(value)) 
                return write ? CommandType.WriteU16 : CommandType.ReadU16;
            if (value is short  || typeof(short).Equals(value)) 
                return write ? CommandType.WriteS16 : CommandType.ReadS16;
            if (value is uint  || typeof(uint).Equals(value)) 
                return write ? CommandType.WriteU32 : CommandType.ReadU32;
            if (value is int || typeof(int).Equals(value)) 
                return write ? CommandType.WriteS32 : CommandType.ReadS32;
            if (value is ulong || typeof(ulong).Equals(value))
                return write ? CommandType.WriteU64 : CommandType.ReadU64;
            if (value is long || typeof(long).Equals(value))
                return write ? CommandType.WriteS64 : CommandType.ReadS64;
            if (value is string || typeof(string).Equals(value))
                return write ? CommandType.WriteString : CommandType.ReadString;
            // A null value, or any type outside those listed, such as float, ends up here.
            throw new ArgumentException("The value was null or not an allowed type. ", nameof(value));
        }

        public bool WriteValue<T>(string field, T value)
        {
            var id = NextID;
            var type = GetCommandType(value, true);
            var block = new WebsocketBlock<T>(id, type){Field = field, Value = value};
            return WriteBlock(block);
        }

        public T ReadValue<T>(string field)
        {
            var id = NextID;
            var type = GetCommandType(typeof(T));
            var block = new WebsocketBlock<T>(id, type){Field = field};
            // The event is in place before the block is sent, so a response that comes back at
            // once finds it.
            var ready = new ManualResetEvent(false);
            // Put replaces and disposes any event already stored under a reused ID.
            lock (_response_events) _response_events.Put(id, ready);
            if (WriteBlock(block))
            {
                // Blocks the calling thread until the event for this ID is signalled.
                ready.WaitOne();
                try {
                    // A missing entry, or a value that does not cast to T, falls into the catch
                    // and yields default(T); the finally block then drops both entries.
                    lock (_response_events) return (T)_response_values[id];
                } catch {
                    return default(T);
                } finally {
                    ForgetResponse(id);
                }
            }
            
            // When the send fails nothing is awaited, but the registered event still has to be
            // removed.
            ForgetResponse(id);
            return default;
        }

        /// <summary>
        /// Drops the wait event and the stored response of a finished read.
        /// </summary>
        private void ForgetResponse(uint id)
        {
            lock (_response_events)
            {
                // The ID must already be registered by ReadValue, because the indexer throws
                // otherwise.
                _response_events[id].Dispose();
                _response_events.Remove(id);
                _response_values.Remove(id);
            }
        }

        private bool WriteBlock<T>(WebsocketBlock<T> block)
        {
            // A closed socket, or an exception from Send, results in false rather than an
            // exception.
            if (!Connected) return false;
            var json_data = JsonConvert.SerializeObject(block);
            if (json_data == null) return false;
            try
            {
                lock (_socket)
                {
                    // Locking the socket lets only one Send run at a time across threads, and the
                    // trailing null character ends each JSON frame.
                    _socket.Send(json_data + '\0');
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public event EventHandler<(ConnectionStatus, string)> ConnectionStatusChanged;
    }
}
