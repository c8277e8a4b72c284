/*
 * A test double implementing a long list of connector interfaces, in which each read, write,
 * freeze, ROM and keyed operation reports failure by returning false, null or default without
 * touching any device. Methods with out parameters still assign zero before returning. A few
 * members hand back working objects rather than failures: the batch write context, the feature
 * set, and the OnMessage event raised by SendMessage. SuccessConnector mirrors the same member
 * list with success results, so the two can be swapped in tests.
 */
using ConnectorLib.Patches;
using System;

namespace ConnectorLib.Testing
{
    /// <summary>
    /// Connector on which all operations fail. Useful for testing.
    /// </summary>
    public class FailureConnector : ConnectorBase, IROMProcessor, ISNESConnector, IGameConnector, IDisposable, IAddressableConnector, I16BitConnector, I8BitConnector, INESConnector, IN64Connector, I64BitConnector, I32BitConnector, IGenesisConnector, IGBConnector, IGBAConnector, IKeyedConnector
    {
        /// <summary>
        /// This is a constant; since no multi-byte value is ever stored here, it matters only to
        /// callers that consult it.
        /// </summary>
        public Endianness Endianness => Endianness.LittleEndian;

        /// <summary>
        /// Returns a new NullContext rather than null, so callers get a non-null context even
        /// though writes through this connector fail.
        /// </summary>
        public IBatchWriteContext OpenBatchWriteContext()
        {
            return new NullContext();
        }

        public bool SendMessage(string message)
        {
            // Subscribers still receive the message before the false result, so they see every
            // message even though sending reports failure.
            OnMessage?.Invoke(this, message);
            return false;
        }

        public event EventHandler<string> OnMessage;

        /// <summary>
        /// Always false, consistent with the failed results below.
        /// </summary>
        public bool Connected => false;

        /// <summary>
        /// Does nothing, since there is no connection to keep alive.
        /// </summary>
        public void KeepAlive() 
        {

        }

        public event EventHandler<(ConnectionStatus, string)> ConnectionStatusChanged;

        /// <summary>
        /// Returns false without writing into buffer, so the buffer keeps its prior contents.
        /// </summary>
        public bool Read(ulong address, byte[] buffer) => false;

        public bool Write(ulong address, byte[] buffer) => false;

        public bool Freeze(ulong address, ulong value, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition) => false;

        public bool Freeze(ulong address, ulong value, ulong mask, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition) => false;

        public bool Unfreeze(ulong address) => false;

        /// <summary>
        /// C# requires out parameters to be assigned before returning, so oldVal is set to 0 even
        /// on failure. Callers should check the bool rather than rely on oldVal.
        /// </summary>
        public bool SetBits(ulong address, byte mask, out byte oldVal)
        {
            oldVal = 0;
            return false;
        }
        public bool UnsetBits(ulong address, byte mask, out byte oldVal)
        {
            oldVal = 0;
            return false;
        }

        public bool CompareSwap(ulong chkAddress, byte test, byte newVal, out byte oldVal)
        {
            oldVal = 0;
            return false;
        }



        /// <summary>
        /// These overloads compare against cmpValue with no separate compare address, and each one
        /// returns false.
        /// </summary>
        public bool FreezeU8(ulong address, byte value, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU8(ulong address, byte value, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU16(ulong address, byte value, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU8(ulong address, ushort value, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU32(ulong address, uint value, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU32(ulong address, byte value, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU32(ulong address, ushort value, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU8(ulong address, uint value, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU16(ulong address, uint value, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU32(ulong address, uint value, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU64(ulong address, byte value, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU64(ulong address, ushort value, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU64(ulong address, uint value, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU8(ulong address, ulong value, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU16(ulong address, ulong value, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU32(ulong address, ulong value, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType) => false;



        /// <summary>
        /// These take the same shapes as above plus a cmpAddress, and they all return false as
        /// well.
        /// </summary>
        public bool FreezeU8TU8(ulong address, byte value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU16(ulong address, byte value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU8(ulong address, ushort value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU16(ulong address, ushort value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU32(ulong address, byte value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU32(ulong address, ushort value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU8(ulong address, uint value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU16(ulong address, uint value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU32(ulong address, uint value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU8TU64(ulong address, byte value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU16TU64(ulong address, ushort value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU32TU64(ulong address, uint value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU8(ulong address, ulong value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU16(ulong address, ulong value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU32(ulong address, ulong value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => false;
        public bool FreezeU64TU64(ulong address, ulong value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => false;



        /// <summary>
        /// A null path means no ROM is loaded; because OpenROM fails, this never changes.
        /// </summary>
        public string GetROMPath() => null;

        public bool OpenROM(string path) => false;

        public bool CloseROM() => false;

        public bool PatchROM(IROMPatch patch) => false;

        /// <summary>
        /// These return null, not an empty context, so callers must null-check before batching.
        /// </summary>
        public IBatchContext8 GetBatchContext8() => null;
        public IBatchContext16 GetBatchContext16() => null;
        public IBatchContext32 GetBatchContext32() => null;
        public IBatchContext64 GetBatchContext64() => null;

        /// <summary>
        /// These are explicit interface implementations, reachable only through an IKeyedConnector
        /// reference. Reads give default(T) and writes return false.
        /// </summary>
        T IKeyedConnector.ReadValue<T>(string field) => default;

        bool IKeyedConnector.WriteValue<T>(string field, T value) => false;
        /// <summary>
        /// This is created once per instance, and it is an AllFeatures object even though every
        /// operation fails.
        /// </summary>
        public IFeatureAware Features { get; } = new AllFeatures();

        /// <summary>
        /// The nullable form signals failure with null, whereas Read8 below signals it with false
        /// and a value of 0.
        /// </summary>
        public byte? ReadByte(ulong address) => null;

        public bool Read8(ulong address, out byte value)
        {
            value = 0;
            return false;
        }

        public bool WriteByte(ulong address, byte value) => false;

        public bool Write8(ulong address, byte value) => false;

        /// <summary>
        /// As with ReadByte, null marks the failed word read.
        /// </summary>
        public ushort? ReadWord(ulong address) => null;

        public bool Read16(ulong address, out ushort value)
        {
            value = 0;
            return false;
        }

        public bool WriteWord(ulong address, ushort value) => false;

        public bool Write16(ulong address, ushort value) => false;

        /// <summary>
        /// The wider reads follow the same pattern: the value is zeroed and false is returned.
        /// </summary>
        public bool Read32(ulong address, out uint value)
        {
            value = 0;
            return false;
        }

        public bool Write32(ulong address, uint value) => false;

        public bool Read64(ulong address, out ulong value)
        {
            value = 0;
            return false;
        }

        public bool Write64(ulong address, ulong value) => false;

        /// <summary>
        /// The single-value freezes fail just like the compare-based overloads above.
        /// </summary>
        public bool Freeze8(ulong address, byte value) => false;

        public bool Freeze16(ulong address, ushort value) => false;

        public bool Freeze32(ulong address, uint value) => false;

        public bool Freeze64(ulong address, ulong value) => false;
    }
}
