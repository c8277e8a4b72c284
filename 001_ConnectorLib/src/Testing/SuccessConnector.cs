/*
 * A test double that accepts every operation on a long list of connector interfaces: each read,
 * write, freeze, ROM and keyed call reports success, reads hand back zero, and nothing is stored
 * or sent anywhere. Writes are not remembered, so a later read returns zero or default whatever
 * was written. The ROM path and the four batch contexts still come back null, so callers must
 * handle those even here. It mirrors FailureConnector member for member with the opposite results.
 */
using ConnectorLib.Patches;
using System;

namespace ConnectorLib.Testing
{
    /// <summary>
    /// Connector that passes any operation
    /// </summary>
    public class SuccessConnector : ConnectorBase, ISNESConnector, IGameConnector, IDisposable, IAddressableConnector, IROMProcessor, I16BitConnector, I8BitConnector, INESConnector, IN64Connector, I64BitConnector, I32BitConnector, IGenesisConnector, IGBConnector, IGBAConnector, IKeyedConnector
    {
        /// <summary>
        /// A constant little-endian order, although no bytes are actually stored to be ordered.
        /// </summary>
        public Endianness Endianness => Endianness.LittleEndian;

        /// <summary>
        /// Returns a fresh NullContext on each call, the same as FailureConnector.
        /// </summary>
        public IBatchWriteContext OpenBatchWriteContext()
        {
            return new NullContext();
        }

        public bool SendMessage(string message)
        {
            // Raises OnMessage and then reports success, so subscribers can capture what would
            // have been sent.
            OnMessage?.Invoke(this, message);
            return true;
        }

        public event EventHandler<string> OnMessage;
        /// <summary>
        /// Always reports a live connection, although no socket or device stands behind it.
        /// </summary>
        public bool Connected => true;

        public void KeepAlive() 
        {
            
        }

        public event EventHandler<(ConnectionStatus, string)> ConnectionStatusChanged;

        /// <summary>
        /// Reports success but leaves buffer untouched, so the caller sees whatever the array held
        /// before.
        /// </summary>
        public bool Read(ulong address, byte[] buffer) => true;

        public bool Write(ulong address, byte[] buffer) => true;

        public bool Freeze(ulong address, ulong value, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition) => true;

        public bool Freeze(ulong address, ulong value, ulong mask, byte size, WriteType writeType, ulong cmpAddress, ulong cmpValue, byte cmpSize, CompareType condition) => true;

        public bool Unfreeze(ulong address) => true;

        /// <summary>
        /// oldVal is reported as 0 for every bit operation, because there is no stored byte to
        /// return.
        /// </summary>
        public bool SetBits(ulong address, byte mask, out byte oldVal)
        {
            oldVal = 0;
            return true;
        }
        public bool UnsetBits(ulong address, byte mask, out byte oldVal)
        {
            oldVal = 0;
            return true;
        }

        /// <summary>
        /// Reports the swap as done without comparing test against anything, and oldVal is 0.
        /// </summary>
        public bool CompareSwap(ulong chkAddress, byte test, byte newVal, out byte oldVal)
        {
            oldVal = 0;
            return true;
        }



        /// <summary>
        /// Compare-without-address overloads, every one of which reports success.
        /// </summary>
        public bool FreezeU8(ulong address, byte value, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU8(ulong address, byte value, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU16(ulong address, byte value, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU8(ulong address, ushort value, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU16(ulong address, ushort value, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU32(ulong address, uint value, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU32(ulong address, byte value, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU32(ulong address, ushort value, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU8(ulong address, uint value, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU16(ulong address, uint value, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU32(ulong address, uint value, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU64(ulong address, byte value, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU64(ulong address, ushort value, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU64(ulong address, uint value, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU8(ulong address, ulong value, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU16(ulong address, ulong value, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU32(ulong address, ulong value, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU64(ulong address, ulong value, ulong cmpValue, CompareType cmpType) => true;



        /// <summary>
        /// These overloads take a cmpAddress; they also succeed, and nothing is actually frozen.
        /// </summary>
        public bool FreezeU8TU8(ulong address, byte value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU16(ulong address, byte value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU8(ulong address, ushort value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU16(ulong address, ushort value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU32(ulong address, byte value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU32(ulong address, ushort value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU8(ulong address, uint value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU16(ulong address, uint value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU32(ulong address, uint value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU8TU64(ulong address, byte value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU16TU64(ulong address, ushort value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU32TU64(ulong address, uint value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU8(ulong address, ulong value, ulong cmpAddress, byte cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU16(ulong address, ulong value, ulong cmpAddress, ushort cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU32(ulong address, ulong value, ulong cmpAddress, uint cmpValue, CompareType cmpType) => true;
        public bool FreezeU64TU64(ulong address, ulong value, ulong cmpAddress, ulong cmpValue, CompareType cmpType) => true;



        /// <summary>
        /// Returns null even though OpenROM reports success, because no path is kept.
        /// </summary>
        public string GetROMPath() => null;

        public bool OpenROM(string path) => true;

        public bool CloseROM() => true;

        public bool PatchROM(IROMPatch patch) => true;

        /// <summary>
        /// These return null despite every other operation succeeding, so code that takes a batch
        /// context from this connector must check for null.
        /// </summary>
        public IBatchContext8 GetBatchContext8() => null;
        public IBatchContext16 GetBatchContext16() => null;
        public IBatchContext32 GetBatchContext32() => null;
        public IBatchContext64 GetBatchContext64() => null;

        /// <summary>
        /// ReadValue gives default(T) even after a WriteValue on the same field returned true.
        /// </summary>
        T IKeyedConnector.ReadValue<T>(string field) => default;

        bool IKeyedConnector.WriteValue<T>(string field, T value) => true;

        /// <summary>
        /// An AllFeatures object created once per instance, as in FailureConnector.
        /// </summary>
        public IFeatureAware Features { get; } = new AllFeatures();

        /// <summary>
        /// Unlike FailureConnector, the nullable reads return a non-null zero rather than null.
        /// </summary>
        public byte? ReadByte(ulong address) => (byte)0;

        /// <summary>
        /// The out-parameter reads assign 0 and return true, so success always comes with a zero
        /// value.
        /// </summary>
        public bool Read8(ulong address, out byte value)
        {
            value = 0;
            return true;
        }

        public bool WriteByte(ulong address, byte value) => true;

        public bool Write8(ulong address, byte value) => true;

        public ushort? ReadWord(ulong address) => (ushort)0;

        public bool Read16(ulong address, out ushort value)
        {
            value = 0;
            return true;
        }

        public bool WriteWord(ulong address, ushort value) => true;

        public bool Write16(ulong address, ushort value) => true;

        /// <summary>
        /// The 32-bit and 64-bit reads follow the same zero-and-true pattern.
        /// </summary>
        public bool Read32(ulong address, out uint value)
        {
            value = 0;
            return true;
        }

        public bool Write32(ulong address, uint value) => true;

        public bool Read64(ulong address, out ulong value)
        {
            value = 0;
            return true;
        }

        public bool Write64(ulong address, ulong value) => true;

        /// <summary>
        /// The single-value freezes report success, but no value is held.
        /// </summary>
        public bool Freeze8(ulong address, byte value) => true;

        public bool Freeze16(ulong address, ushort value) => true;

        public bool Freeze32(ulong address, uint value) => true;

        public bool Freeze64(ulong address, ulong value) => true;
    }
}
