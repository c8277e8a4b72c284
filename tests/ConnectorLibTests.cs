/*
 * Exercises the connector library from outside: the static logger, the two fixed-outcome
 * connectors, JSON blocks, a websocket connector against a local peer, an FTDI-based provider, and
 * small byte and dictionary helpers. Tests that set Log.Logger reset it to null afterwards, since
 * it is one static shared by every test. Operate drives one object through every interface, so
 * each fixed connector is checked against a single list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectorLib;
using ConnectorLib.Common;
using ConnectorLib.Testing;
using FTD2XX_NET;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Log.Logger is one static for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ConnectorLibTests
    {
        /// <summary>
        /// Tags each line with the method that wrote it so an assertion can tell which logger
        /// method was reached; the queue is concurrent because the gecko test polls it while the
        /// provider may log from elsewhere.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public void Info(string msg) => Lines.Enqueue("Info " + msg);
            public void Debug(string msg) => Lines.Enqueue("Debug " + msg);
            public void Message(string msg) => Lines.Enqueue("Message " + msg);
            public void Warning(string msg) => Lines.Enqueue("Warning " + msg);
            public void Error(string msg) => Lines.Enqueue("Error " + msg);
            public void Exception(Exception e, string msg) => Lines.Enqueue($"Exception {e.Message}: {msg}");
        }

        [Fact]
        public void Log_ReachesTheMatchingLoggerMethodWithTokensFormatted()
        {
            var logger = new RecordingLogger();
            Log.Logger = logger;
            try
            {
                Log.Info("info {0}", "1");
                Log.Debug("debug {0}", "2");
                Log.Message("message {0}", "3");
                Log.Warning("warning {0}", "4");
                Log.Error("error {0}", "5");
                Log.Error(new InvalidOperationException("boom"), "failed {0}", "6");
            }
            finally
            {
                // Reset in finally, so a failing call above cannot leave this recorder installed
                // for later tests.
                Log.Logger = null;
            }
            // Assert.Contains checks presence, not order; the last line shows the exception
            // format: the exception's message, a colon, then the formatted text.
            foreach (var line in new[] { "Info info 1", "Debug debug 2", "Message message 3", "Warning warning 4", "Error error 5", "Exception boom: failed 6" })
                Assert.Contains(line, logger.Lines);

            // Logging with no logger set must return quietly; the test fails if this call throws.
            Log.Error("nobody listens {0}", "7");
        }

        /// <summary>
        /// Every operation that reports an outcome, each through the interface a caller holds.
        /// </summary>
        private static bool[] Operate(object connector)
        {
            // Each cast throws InvalidCastException if the object lacks that interface, so the
            // helper also proves a connector implements all seven.
            var game = (IKeyedConnector)connector;
            var memory = (IAddressableConnector)connector;
            var c8 = (I8BitConnector)connector;
            var c16 = (I16BitConnector)connector;
            var c32 = (I32BitConnector)connector;
            var c64 = (I64BitConnector)connector;
            var rom = (IROMProcessor)connector;
            // default is the zero value of WriteType and CompareType, and PatchROM gets null, so
            // only the reported outcomes are compared.
            return new[]
            {
                game.Connected, game.SendMessage("hello"), game.WriteValue("lives", 3),
                memory.Read(0x10, new byte[2]), memory.Write(0x10, new byte[2]), memory.Unfreeze(0x10),
                memory.Freeze(0x10, 1, 1, default, 0x20, 2, 1, default), memory.Freeze(0x10, 1, 0xFF, 1, default, 0x20, 2, 1, default),
                memory.SetBits(0x10, 1, out _), memory.UnsetBits(0x10, 1, out _), memory.CompareSwap(0x10, 1, 2, out _),
                c8.Read8(0x10, out _), c8.Write8(0x10, 1), c8.WriteByte(0x10, 1), c8.Freeze8(0x10, 1), c8.FreezeU8(0x10, 1, 2, default), c8.FreezeU8TU16(0x10, 1, 0x20, 2, default),
                c16.Read16(0x10, out _), c16.Write16(0x10, 1), c16.WriteWord(0x10, 1), c16.Freeze16(0x10, 1), c16.FreezeU16TU8(0x10, 1, 2, default),
                c32.Read32(0x10, out _), c32.Write32(0x10, 1), c32.Freeze32(0x10, 1), c32.FreezeU32TU64(0x10, 1, 0x20, 2, default),
                c64.Read64(0x10, out _), c64.Write64(0x10, 1), c64.Freeze64(0x10, 1), c64.FreezeU64(0x10, 1, 2, default),
                rom.OpenROM("game.sfc"), rom.PatchROM(null), rom.CloseROM()
            };
        }

        [Fact]
        public void FailureConnector_ReportsFailureForEveryOperation()
        {
            var connector = new FailureConnector();
            var messages = new List<string>();
            connector.OnMessage += (_, message) => messages.Add(message);

            Assert.All(Operate(connector), Assert.False);
            // SendMessage returns false yet still raises OnMessage with its text, and it is the
            // only call in Operate that raises it.
            Assert.Equal(new[] { "hello" }, messages);
            using (var context = ((IGameConnector)connector).OpenBatchWriteContext())
                Assert.NotNull(context);
            // Reads that return a value rather than a bool signal failure with null.
            Assert.Null(((IKeyedConnector)connector).ReadValue<string>("name"));
            Assert.Null(((I8BitConnector)connector).ReadByte(0x10));
            Assert.Null(((I16BitConnector)connector).ReadWord(0x10));
        }

        [Fact]
        public void SuccessConnector_ReportsSuccessForEveryOperation()
        {
            var connector = new SuccessConnector();

            Assert.All(Operate(connector), Assert.True);
        }

        [Fact]
        public void Blocks_SurviveAJsonRoundTripWithStampInWholeSeconds()
        {
            var block = new WebsocketBlock<int>(7, CommandType.WriteS32) { Field = "hp", Value = -5, Message = "hi" };
            var json = JsonConvert.SerializeObject(block);
            // The JSON property names and their order are pinned: id, stamp, type, message, field,
            // value.
            Assert.Equal(new[] { "id", "stamp", "type", "message", "field", "value" }, JObject.Parse(json).Properties().Select(p => p.Name));
            var back = JsonConvert.DeserializeObject<WebsocketBlock<int>>(json);
            Assert.Equal((7u, CommandType.WriteS32, "hp", -5, "hi"), (back.ID, back.Type, back.Field, back.Value, back.Message));
            // The stamp survives only to whole seconds: one taken 12.7 s after the epoch comes
            // back as 12 s, so the expected value is truncated the same way.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(block.Stamp.ToUnixTimeSeconds()), back.Stamp);

            var lua = new LuaBlock(9, CommandType.ReadU16) { Address = 0x7E0010, Value = 513, Block = new byte[] { 1, 2 }, Domain = "WRAM" };
            var luaBack = JsonConvert.DeserializeObject<LuaBlock>(JsonConvert.SerializeObject(lua));
            Assert.Equal((9u, CommandType.ReadU16, 0x7E0010ul, 513ul, "WRAM"), (luaBack.ID, luaBack.Type, luaBack.Address, luaBack.Value, luaBack.Domain));
            Assert.Equal(lua.Block, luaBack.Block);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(lua.Stamp.ToUnixTimeSeconds()), luaBack.Stamp);
        }

        private static string LoopbackUrl()
        {
            // Port 0 lets the system pick a free port; stopping the listener at once frees it for
            // the websocket peer to bind, or, in the disconnect test, leaves nothing listening
            // there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"ws://127.0.0.1:{port}";
        }

        [Fact]
        public void WebsocketConnector_WritesAndReadsBackFieldsOfTheGame()
        {
            var url = LoopbackUrl();
            var game = WebsocketPeer.Program.Start(url);
            try
            {
                using var connector = new WebsocketConnector(url);
                // Before KeepAlive both calls return false instead of throwing.
                Assert.False(connector.WriteValue("lives", (byte)3));
                Assert.False(connector.SendMessage("too early"));

                var statuses = new List<ConnectionStatus>();
                connector.ConnectionStatusChanged += (_, e) => statuses.Add(e.Item1);
                // KeepAlive finishes connecting before it returns: exactly one Connected status
                // has been raised by the next line.
                connector.KeepAlive();
                Assert.Equal(new[] { ConnectionStatus.Connected }, statuses);

                Assert.True(connector.WriteValue("lives", (ushort)513));
                Assert.True(connector.WriteValue("name", "Link"));
                // 513 needs both bytes of the ushort, so it shows the whole value went through,
                // not just the low byte.
                Assert.Equal(513, connector.ReadValue<ushort>("lives"));
                Assert.Equal("Link", connector.ReadValue<string>("name"));
                // A field never written reads as default(int), with no error.
                Assert.Equal(0, connector.ReadValue<int>("never written"));
                Assert.Throws<ArgumentException>(() => connector.WriteValue("speed", 1.5f));
            }
            finally
            {
                game.Stop();
            }
        }

        [Fact]
        public void WebsocketConnector_KeepAliveWithNoGameReportsDisconnectedWithTheReason()
        {
            using var connector = new WebsocketConnector(LoopbackUrl());
            var reported = new List<(ConnectionStatus status, string reason)>();
            connector.ConnectionStatusChanged += (_, e) => reported.Add(e);

            // No peer listens on the fresh port, so KeepAlive raises exactly one Disconnected
            // status, whose reason is not empty.
            connector.KeepAlive();

            var (status, reason) = Assert.Single(reported);
            Assert.Equal(ConnectionStatus.Disconnected, status);
            Assert.NotEmpty(reason);
        }

        [Fact]
        public void GeckoProvider_ConnectsAndReadsBackWhatItWrote()
        {
            var logger = new RecordingLogger();
            Log.Logger = logger;
            // Another handle holds the cable until the provider is being listened to.
            var other = new FTDI();
            Assert.Equal(FTDI.FT_STATUS.FT_OK, other.OpenBySerialNumber("GECKUSB0"));
            var gecko = new FTDIGeckoProvider();
            // Statuses may arrive on another thread, so a BlockingCollection lets the test wait
            // with TryTake and a 5000 ms timeout.
            var statuses = new BlockingCollection<ConnectionStatus>();
            gecko.ConnectionStatusChanged += (_, e) =>
            {
                // A listener writes as soon as it hears Connected.
                if (e.status == ConnectionStatus.Connected) gecko.TryWrite(new byte[] { 1, 2, 3 });
                statuses.Add(e.status);
            };
            other.Close();

            Assert.True(statuses.TryTake(out var status, 5000));
            Assert.Equal(ConnectionStatus.Connected, status);

            var data = new byte[3];
            // TryRead returns the three bytes the handler wrote on hearing Connected.
            Assert.True(gecko.TryRead(data));
            Assert.Equal(new byte[] { 1, 2, 3 }, data);
            // The RX line is logged asynchronously, so the test polls the recorder for up to 5000
            // ms.
            Assert.True(SpinWait.SpinUntil(() => logger.Lines.Any(line => line.Contains("got an RX signal")), 5000));

            Assert.True(gecko.TryWrite(new byte[] { 4, 5 }));
            // Asking for 4 bytes when only 2 were written returns false but still reports the 2
            // received through count.
            Assert.False(gecko.TryRead(new byte[4], out uint count));
            Assert.Equal(2u, count);
            Assert.True(gecko.TryWrite(new byte[] { 6 }));
            // With the extra true argument, a short read of 1 out of 4 bytes counts as success.
            Assert.True(gecko.TryRead(new byte[4], true, out count));
            Assert.Equal(1u, count);

            gecko.Dispose();
            Log.Logger = null;
            // Dispose raises a final Disconnected status, which this TryTake waits for.
            Assert.True(statuses.TryTake(out status, 5000));
            Assert.Equal(ConnectionStatus.Disconnected, status);
        }

        [Fact]
        public void Put_ReplacesTheValueAndDisposesTheOldOne()
        {
            var streams = new Dictionary<string, Stream>();
            var first = new MemoryStream();
            var second = new MemoryStream();

            streams.Put("log", first);
            streams.Put("log", second);

            Assert.Same(second, streams["log"]);
            // The second Put closed the first stream, as CanRead false shows, while the new value
            // stays open.
            Assert.False(first.CanRead);
            Assert.True(second.CanRead);
        }

        [Fact]
        public void Checksums_AppendTheByteSumModulo256()
        {
            byte[] data = { 0x10, 0xF5 };

            // 0x10 + 0xF5 = 0x105, and modulo 256 that leaves 0x05, appended after the data; the
            // array and IEnumerable overloads must agree.
            Assert.Equal(new byte[] { 0x10, 0xF5, 0x05 }, data.AppendChecksum());
            Assert.Equal(new byte[] { 0x10, 0xF5, 0x05 }, ((IEnumerable<byte>)data).AppendChecksum());
        }

        [Fact]
        public void ByteOrderHelpers_SwapAndSplitValues()
        {
            // SwapBytes reverses the byte order at each width, so 0x1234 becomes 0x3412.
            Assert.Equal((ushort)0x3412, ((ushort)0x1234).SwapBytes());
            Assert.Equal(0x44332211u, 0x11223344u.SwapBytes());
            Assert.Equal(0x8877665544332211ul, 0x1122334455667788ul.SwapBytes());
            // GetBytes gives the least significant byte first, and ToHexString writes uppercase
            // pairs separated by spaces.
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11 }, 0x11223344u.GetBytes());
            Assert.Equal("0A FF", new byte[] { 0x0A, 0xFF }.ToHexString());
        }
    }
}
