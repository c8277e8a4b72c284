namespace ConnectorLib
{
    /// <summary>
    /// The operation a block asks for. It travels as one byte; 240 is reserved for messages.
    /// </summary>
    public enum CommandType : byte
    {
        ReadBoolean,
        WriteBoolean,
        ReadU8,
        WriteU8,
        ReadS8,
        WriteS8,
        ReadU16,
        WriteU16,
        ReadS16,
        WriteS16,
        ReadU32,
        WriteU32,
        ReadS32,
        WriteS32,
        ReadU64,
        WriteU64,
        ReadS64,
        WriteS64,
        ReadString,
        WriteString
    }

    public enum ConnectionStatus
    {
        Connected,
        Disconnected
    }

    public enum Endianness
    {
        LittleEndian,
        BigEndian
    }

    public enum CompareType { }

    public enum WriteType { }
}
