/*
 * Stateless extension helpers for the connectors' transports and wire formats: collection and task
 * housekeeping, blocking serial and TCP checks, and byte-level encoding such as checksums,
 * byte-order swaps, little-endian splitting and hex text. Each method works only on its arguments,
 * and the only lock taken is on the dictionary passed in.
 */
using ConnectorLib.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace ConnectorLib
{
    internal static class Extensions
    {
        /// <summary>
        /// Adds or replaces under a lock on the dictionary itself, so it excludes other code that
        /// locks the same instance. A replaced value that is IDisposable is disposed first, and any
        /// exception from that Dispose is swallowed so the new value is still stored.
        /// </summary>
        public static void Put<K, V>(this Dictionary<K, V> dictionary, K key, V value)
        {
            lock (dictionary)
            {
                if (dictionary.ContainsKey(key))
                {
                    try
                    {
                        (dictionary[key] as IDisposable)?.Dispose();
                    }
                    catch
                    {
                        // Do nothing
                    }

                    dictionary[key] = value;
                }
                else
                {
                    dictionary.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Keeps reading until bytesExpected bytes have arrived or Read returns 0, filling
        /// responseBytes from index 0. For example, when expecting 5, reads of 3 and then 2 return
        /// true. A timeout thrown by the port is not caught here.
        /// </summary>
        public static bool ReadBlocking(this SerialPort port, byte[] responseBytes, int bytesExpected)
        {
            int responseOffset = 0;
            int numBytesRead;
            while ((bytesExpected > 0) &&
                   (numBytesRead = port.Read(responseBytes, responseOffset, bytesExpected)) > 0)
            {
                responseOffset += numBytesRead;
                bytesExpected -= numBytesRead;
            }

            return bytesExpected == 0;
        }

        public static bool IsConnected(this System.Net.Sockets.TcpClient client)
        {
            bool IsConnectedSafe()
            {
                try
                {
                    if (client.Client == null)
                        return false;

                    if (!client.Client.Connected)
                        return false;

                    // Poll with SelectRead is true when data is waiting or when the peer has
                    // closed. A peek that returns 0 bytes identifies the closed case without
                    // consuming any data.
                    if (client.Client.Poll(0, System.Net.Sockets.SelectMode.SelectRead))
                    {
                        byte[] bytes = new byte[1];
                        if (client.Client.Receive(bytes, System.Net.Sockets.SocketFlags.Peek) == 0)
                            return false;
                    }

                    return true; //either still connected or there are bytes left to be read
                }
                catch
                {
                    return false;
                }
            }

            return client != null && IsConnectedSafe();
        }

        [DebuggerStepThrough]
        internal static async void Forget(this Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Exception(ex, ex.Message);
            }
        }

        internal static IEnumerable<byte> AppendChecksum(this IEnumerable<byte> array)
        {
            // The checksum is computed now, while Append is lazy, so the source bytes are
            // enumerated again when the result is enumerated.
            return array.Append(array.Aggregate<byte, byte>(0, (current, b) => (byte)((current + b) % 256)));
        }

        /// <summary>
        /// Copies the input and appends the byte sum mod 256. For example, {0x10, 0xF5} sums to
        /// 0x105, so 0x05 is appended.
        /// </summary>
        internal static byte[] AppendChecksum(this byte[] array)
        {
            byte[] buf = new byte[array.Length + 1];
            byte cksum = 0;
            for (int i = 0; i < array.Length; i++)
            {
                var x = array[i];
                buf[i] = x;
                cksum = (byte)((cksum + x) % 256);
            }
            buf[buf.Length - 1] = cksum;
            return buf;
        }

        public static ushort SwapBytes(this ushort x)
        {
            return (ushort)(((x >> 8) | (x << 8)) & 0xFFFF);
        }

        public static uint SwapBytes(this uint x)
        {
            x = (x >> 16) | (x << 16);
            // Swaps the 16-bit halves, then the bytes within each half: 0x11223344 becomes
            // 0x33441122, then 0x44332211.
            return ((x & 0xFF00FF00) >> 8) | ((x & 0x00FF00FF) << 8);
        }

        public static ulong SwapBytes(this ulong x)
        {
            x = (x >> 32) | (x << 32);
            x = ((x & 0xFFFF0000FFFF0000) >> 16) | ((x & 0x0000FFFF0000FFFF) << 16);
            return ((x & 0xFF00FF00FF00FF00) >> 8) | ((x & 0x00FF00FF00FF00FF) << 8);
        }

        /// <summary>
        /// Puts the least significant byte first whatever the platform's byte order, so 0x11223344
        /// gives {0x44, 0x33, 0x22, 0x11}.
        /// </summary>
        public static byte[] GetBytes(this uint val)
        {
            return new byte[]
            {
                (byte)(val & 0x000000FF),
                (byte)((val & 0x0000FF00) >> 8),
                (byte)((val & 0x00FF0000) >> 16),
                (byte)((val & 0xFF000000) >> 24)
            };
        }

        public static string ToHexString(this byte[] val)
        {
            // BitConverter yields "0A-1B", and the dashes become spaces, giving "0A 1B".
            return BitConverter.ToString(val).Replace('-', ' ');
        }
    }
}
