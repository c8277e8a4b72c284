// Stand-in for FTDI's D2XX driver wrapper (FTD2XX_NET), which is not served and whose native
// driver does not exist on Linux. It is not the driver: it acts as one attached USB Gecko cable,
// serial number GECKUSB0, that loops back whatever is written to it. As with the real driver, one
// handle at a time has the cable open. Only the members that ConnectorLib's FTDIGeckoProvider
// calls are here.
using System.Collections.Generic;
using System.Threading;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED
        }

        public static class FT_PURGE
        {
            public const byte FT_PURGE_RX = 1;
            public const byte FT_PURGE_TX = 2;
        }

        public static class FT_EVENTS
        {
            public const uint FT_EVENT_RXCHAR = 1;
            public const uint FT_EVENT_MODEM_STATUS = 2;
        }

        private const string SerialNumber = "GECKUSB0";

        /// <summary>
        /// The cable's RX buffer, and the handle that has the cable open.
        /// </summary>
        private static readonly List<byte> _rx = new List<byte>();
        private static FTDI _owner;

        private readonly Dictionary<uint, EventWaitHandle> _events = new Dictionary<uint, EventWaitHandle>();

        public bool IsOpen => _owner == this;

        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            if (serialNumber != SerialNumber) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            lock (_rx)
            {
                if (_owner != null && _owner != this) return FT_STATUS.FT_DEVICE_NOT_OPENED;
                _owner = this;
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Like the other settings, taken only while this handle has the cable open.
        /// </summary>
        public FT_STATUS SetBaudRate(uint baudRate) => IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS SetEventNotification(uint eventMask, EventWaitHandle eventHandle)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            lock (_events) _events[eventMask] = eventHandle;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS ResetDevice() => Purge(FT_PURGE.FT_PURGE_RX);

        /// <summary>
        /// FT_PURGE_RX empties the RX buffer. Written bytes are looped straight back to RX, so the
        /// TX buffer (FT_PURGE_TX) never holds any.
        /// </summary>
        public FT_STATUS Purge(uint purgeMask)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if ((purgeMask & FT_PURGE.FT_PURGE_RX) != 0)
                lock (_rx) _rx.Clear();
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Takes up to numBytesToRead bytes that have arrived, without waiting for more.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            lock (_rx)
            {
                numBytesRead = (uint)System.Math.Min(numBytesToRead, _rx.Count);
                _rx.CopyTo(0, dataBuffer, 0, (int)numBytesRead);
                _rx.RemoveRange(0, (int)numBytesRead);
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, out uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            lock (_rx) _rx.AddRange(dataBuffer[..numBytesToWrite]);
            numBytesWritten = (uint)numBytesToWrite;
            lock (_events)
                if (_events.TryGetValue(FT_EVENTS.FT_EVENT_RXCHAR, out var rx)) rx.Set();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            lock (_rx)
                if (IsOpen) _owner = null;
            return FT_STATUS.FT_OK;
        }
    }
}
