/*
 * Declares the contracts through which the library drives a running game; there is no code here,
 * only signatures. IGameConnector covers connection state, status events, messages and batched
 * writes, and IKeyedConnector adds reads and writes by field name on top of it. The address, width
 * and ROM interfaces inherit nothing, so one connector class implements several and a caller casts
 * to whichever it needs, as the tests do with a single object.
 */
using ConnectorLib.Patches;
using System;

namespace ConnectorLib
{
    /// <summary>
    /// A connection to a running game.
    /// </summary>
    public interface IGameConnector
    {
        bool Connected { get; }

        /// <summary>
        /// The tuple pairs the new status with a string; in the tests a websocket connector with no
        /// game to reach reports Disconnected with a non-empty reason there.
        /// </summary>
        event EventHandler<(ConnectionStatus, string)> ConnectionStatusChanged;

        /// <summary>
        /// Opens the connection when it is not open.
        /// </summary>
        void KeepAlive();

        bool SendMessage(string message);

        /// <summary>
        /// Carries plain strings; the failure connector in the tests raises it with the text passed
        /// to SendMessage, even though the send reports false.
        /// </summary>
        event EventHandler<string> OnMessage;

        /// <summary>
        /// The tests use the result in a using block, so the context is disposable, and even the
        /// failure connector hands one out instead of null.
        /// </summary>
        IBatchWriteContext OpenBatchWriteContext();
    }

    /// <summary>
    /// A connector whose values are named by field.
    /// </summary>
    public interface IKeyedConnector : IGameConnector
    {
        /// <summary>
        /// There is no success flag, so a missing field cannot be told from a stored default: the
        /// tests read 0 for an int that was never written and null from the failure connector.
        /// </summary>
        T ReadValue<T>(string field);

        /// <summary>
        /// Generic over the value type; the websocket connector accepts byte, ushort and string but
        /// throws ArgumentException for a float rather than returning false.
        /// </summary>
        bool WriteValue<T>(string field, T value);
    }

    /// <summary>
    /// A connector whose memory is read and written by address.
    /// </summary>
    public interface IAddressableConnector
    {
        bool Read(ulong address, byte[] buffer);

        bool Write(ulong address, byte[] buffer);

        /// <summary>
        /// Besides the value and its size in bytes, each freeze carries a second address, value and
        /// size with a CompareType, so it always comes with a comparison against other memory.
        /// </summary>
        bool Freeze(ulong address, ulong value, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition);

        bool Freeze(ulong address, ulong value, ulong mask, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition);

        bool Unfreeze(ulong address);

        /// <summary>
        /// The mask is a single byte, so these act on one byte, and oldVal hands back that byte as
        /// it stood before the change.
        /// </summary>
        bool SetBits(ulong address, byte mask, out byte oldVal);

        bool UnsetBits(ulong address, byte mask, out byte oldVal);

        bool CompareSwap(ulong chkAddress, byte test, byte newVal, out byte oldVal);

        IFeatureAware Features { get; }

        Endianness Endianness { get; }
    }

    /// <summary>
    /// Reads, writes and freezes 8-bit values.
    /// </summary>
    public interface I8BitConnector
    {
        /// <summary>
        /// Two styles of the same read: ReadByte signals failure with null, where Read8 returns
        /// false beside its out value; the failure connector gives null here.
        /// </summary>
        byte? ReadByte(ulong address);

        bool Read8(ulong address, out byte value);

        bool WriteByte(ulong address, byte value);

        bool Write8(ulong address, byte value);

        /// <summary>
        /// The freeze overloads repeat across all four widths: a plain freeze, one with only a
        /// compare value, then pairs that differ in whether a compare address is given and in the
        /// type of the compare value.
        /// </summary>
        bool Freeze8(ulong address, byte value);

        bool FreezeU8(ulong address, byte value, byte cmpValue, CompareType cmpType);
        bool FreezeU8TU8(ulong address, byte value, byte cmpValue, CompareType cmpType);
        bool FreezeU8TU8(ulong address, byte value, ulong cmpAddress, byte cmpValue, CompareType cmpType);
        bool FreezeU8TU16(ulong address, byte value, ushort cmpValue, CompareType cmpType);
        bool FreezeU8TU16(ulong address, byte value, ulong cmpAddress, ushort cmpValue, CompareType cmpType);
        bool FreezeU8TU32(ulong address, byte value, uint cmpValue, CompareType cmpType);
        bool FreezeU8TU32(ulong address, byte value, ulong cmpAddress, uint cmpValue, CompareType cmpType);
        bool FreezeU8TU64(ulong address, byte value, ulong cmpValue, CompareType cmpType);
        bool FreezeU8TU64(ulong address, byte value, ulong cmpAddress, ulong cmpValue, CompareType cmpType);

        IBatchContext8 GetBatchContext8();
    }

    /// <summary>
    /// Reads, writes and freezes 16-bit values.
    /// </summary>
    public interface I16BitConnector
    {
        ushort? ReadWord(ulong address);

        bool Read16(ulong address, out ushort value);

        bool WriteWord(ulong address, ushort value);

        bool Write16(ulong address, ushort value);

        bool Freeze16(ulong address, ushort value);

        bool FreezeU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType);
        bool FreezeU16TU8(ulong address, ushort value, byte cmpValue, CompareType cmpType);
        bool FreezeU16TU8(ulong address, ushort value, ulong cmpAddress, byte cmpValue, CompareType cmpType);
        bool FreezeU16TU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType);
        bool FreezeU16TU16(ulong address, ushort value, ulong cmpAddress, ushort cmpValue, CompareType cmpType);
        bool FreezeU16TU32(ulong address, ushort value, uint cmpValue, CompareType cmpType);
        bool FreezeU16TU32(ulong address, ushort value, ulong cmpAddress, uint cmpValue, CompareType cmpType);
        bool FreezeU16TU64(ulong address, ushort value, ulong cmpValue, CompareType cmpType);
        bool FreezeU16TU64(ulong address, ushort value, ulong cmpAddress, ulong cmpValue, CompareType cmpType);

        IBatchContext16 GetBatchContext16();
    }

    /// <summary>
    /// Reads, writes and freezes 32-bit values.
    /// </summary>
    public interface I32BitConnector
    {
        /// <summary>
        /// Unlike the 8- and 16-bit interfaces, the 32- and 64-bit ones have only the out-parameter
        /// read, with no nullable form.
        /// </summary>
        bool Read32(ulong address, out uint value);

        bool Write32(ulong address, uint value);

        bool Freeze32(ulong address, uint value);

        bool FreezeU32(ulong address, uint value, uint cmpValue, CompareType cmpType);
        bool FreezeU32TU8(ulong address, uint value, byte cmpValue, CompareType cmpType);
        bool FreezeU32TU8(ulong address, uint value, ulong cmpAddress, byte cmpValue, CompareType cmpType);
        bool FreezeU32TU16(ulong address, uint value, ushort cmpValue, CompareType cmpType);
        bool FreezeU32TU16(ulong address, uint value, ulong cmpAddress, ushort cmpValue, CompareType cmpType);
        bool FreezeU32TU32(ulong address, uint value, uint cmpValue, CompareType cmpType);
        bool FreezeU32TU32(ulong address, uint value, ulong cmpAddress, uint cmpValue, CompareType cmpType);
        bool FreezeU32TU64(ulong address, uint value, ulong cmpValue, CompareType cmpType);
        bool FreezeU32TU64(ulong address, uint value, ulong cmpAddress, ulong cmpValue, CompareType cmpType);

        IBatchContext32 GetBatchContext32();
    }

    /// <summary>
    /// Reads, writes and freezes 64-bit values.
    /// </summary>
    public interface I64BitConnector
    {
        bool Read64(ulong address, out ulong value);

        bool Write64(ulong address, ulong value);

        bool Freeze64(ulong address, ulong value);

        bool FreezeU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType);
        bool FreezeU64TU8(ulong address, ulong value, byte cmpValue, CompareType cmpType);
        bool FreezeU64TU8(ulong address, ulong value, ulong cmpAddress, byte cmpValue, CompareType cmpType);
        bool FreezeU64TU16(ulong address, ulong value, ushort cmpValue, CompareType cmpType);
        bool FreezeU64TU16(ulong address, ulong value, ulong cmpAddress, ushort cmpValue, CompareType cmpType);
        bool FreezeU64TU32(ulong address, ulong value, uint cmpValue, CompareType cmpType);
        bool FreezeU64TU32(ulong address, ulong value, ulong cmpAddress, uint cmpValue, CompareType cmpType);
        bool FreezeU64TU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType);
        bool FreezeU64TU64(ulong address, ulong value, ulong cmpAddress, ulong cmpValue, CompareType cmpType);

        IBatchContext64 GetBatchContext64();
    }

    /// <summary>
    /// Opens, patches and closes a game's ROM.
    /// </summary>
    public interface IROMProcessor
    {
        string GetROMPath();

        bool OpenROM(string path);

        bool CloseROM();

        /// <summary>
        /// The patch type is the reason for the ConnectorLib.Patches using; the tests pass null and
        /// get a bool back from both fixed connectors.
        /// </summary>
        bool PatchROM(IROMPatch patch);
    }

    /// <summary>
    /// These marker interfaces have no members; implementing one only tags a connector.
    /// </summary>
    public interface ISNESConnector { }

    public interface INESConnector { }

    public interface IN64Connector { }

    public interface IGenesisConnector { }

    public interface IGBConnector { }

    public interface IGBAConnector { }
}
