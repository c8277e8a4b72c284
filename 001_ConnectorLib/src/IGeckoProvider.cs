using System;

namespace ConnectorLib
{
    /// <summary>
    /// A USB Gecko cable that raw bytes are written to and read from.
    /// </summary>
    public interface IGeckoProvider
    {
        bool GeckoInit();

        bool Connected { get; }

        event EventHandler<(ConnectionStatus status, string details)> ConnectionStatusChanged;

        bool TryWrite(byte[] data);

        bool TryWrite(byte[] data, out uint bytesWritten);

        bool TryRead(byte[] data, bool allowPartial = false);

        bool TryRead(byte[] data, out uint bytesRead);

        bool TryRead(byte[] data, bool allowPartial, out uint bytesRead);

        event EventHandler<GeckoData> OnDataReceived;
    }

    /// <summary>
    /// Data received from a Gecko cable.
    /// </summary>
    public class GeckoData { }
}
