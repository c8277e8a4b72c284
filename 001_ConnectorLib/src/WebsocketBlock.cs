/*
 * One message of the websocket protocol, carrying a request ID, a creation time, a command type, a
 * target field, a typed value and free text. It serializes and deserializes itself through
 * ISerializable using fixed lowercase keys.
 */
using System;
using System.Runtime.Serialization;

namespace ConnectorLib
{
    [Serializable]
    public class WebsocketBlock<T> : ISerializable
    {
        public uint ID { get; }
        public DateTimeOffset Stamp { get; }
        public CommandType Type { get; }
        public string Field { get; set; }
        public T Value { get; set; }
        public string Message { get; set; } = "";

        public WebsocketBlock(uint id, CommandType type)
        {
            ID = id;
            Type = type;
            // The block is stamped in UTC at construction, but the serialized form keeps only
            // whole seconds, so a round trip drops the fraction.
            Stamp = DateTimeOffset.UtcNow;
        }

        public WebsocketBlock(SerializationInfo info, StreamingContext context)
        {
            ID = info.GetUInt32("id");
            Stamp = DateTimeOffset.FromUnixTimeSeconds(info.GetInt64("stamp"));
            Type = (CommandType) info.GetByte("type");
            // A null message or field becomes empty. A value that cannot be read as T becomes
            // default(T) rather than failing the whole block.
            Message = info.GetString("message") ?? string.Empty;
            Field = info.GetString("field") ?? string.Empty;
            
            try
            {
                Value = (T) info.GetValue("value", typeof(T));
            }
            catch
            {
                Value = default;
            }
        }
        
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("id", ID);
            info.AddValue("stamp", Stamp.ToUnixTimeSeconds());
            // Type is written as a single byte, matching the GetByte read in the deserializing
            // constructor.
            info.AddValue("type", (byte) Type);
            info.AddValue("message", Message);
            info.AddValue("field", Field);
            info.AddValue("value", Value);
        }
    }
}
