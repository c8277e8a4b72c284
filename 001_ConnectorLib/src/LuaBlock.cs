/*
 * Holds one command record and converts it to and from SerializationInfo through ISerializable, so
 * every key written in GetObjectData must match the key read back in the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace ConnectorLib;

[Serializable]
internal class LuaBlock : ISerializable
{
    public uint ID { get; }
    public DateTimeOffset Stamp { get; }
    public CommandType Type { get; }

    public ulong Address { get; set; }
    public ulong Value { get; set; }
    public byte[] Block { get; set; }

    public string Message { get; set; } = "";
    /// <summary>
    /// New blocks default to this domain, but a deserialized null domain becomes an empty string
    /// instead.
    /// </summary>
    public string Domain { get; set; } = "System Bus";

    public LuaBlock(uint id, CommandType type)
    {
        ID = id;
        Type = type;
        // The UTC DateTime converts implicitly to a DateTimeOffset with zero offset.
        Stamp = DateTime.UtcNow;
    }

    public LuaBlock(SerializationInfo info, StreamingContext context)
    {
        ID = info.GetUInt32("id");
        // The stamp travels as whole Unix seconds, so sub-second precision is lost on a round
        // trip.
        Stamp = DateTimeOffset.FromUnixTimeSeconds(info.GetInt64("stamp"));
        Type = (CommandType)info.GetByte("type");

        Message = info.GetString("message") ?? string.Empty;
        Address = info.GetUInt64("address");
        Domain = info.GetString("domain") ?? string.Empty;
        Value = info.GetUInt64("value");
        try
        {
            // A missing or unconvertible block entry throws here, and the catch substitutes an
            // empty array.
            Block = info.GetValue("block", typeof(byte[])) as byte[];
        }
        catch
        {
            Block = new byte[0];
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("id", ID);
        info.AddValue("stamp", Stamp.ToUnixTimeSeconds());
        info.AddValue("type", (byte)Type);

        info.AddValue("message", Message);
        info.AddValue("address", Address);
        info.AddValue("domain", Domain);
        info.AddValue("value", Value);
        info.AddValue("block", Block);
    }
}
