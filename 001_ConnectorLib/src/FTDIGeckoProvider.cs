using ConnectorLib.Common;
using FTD2XX_NET;
using System;
using System.Management;
using System.Threading;
using System.Threading.Tasks;

namespace ConnectorLib
{
	/// <summary>
	/// Opens the cable by serial "GECKUSB0", retrying every second, and reports connect and
	/// disconnect through ConnectionStatusChanged.
	/// </summary>
	public sealed class FTDIGeckoProvider : IGeckoProvider, IDisposable
	{
		// This gets changed in the dispose, so we need to account for that using asynchronous memory ordering.
		private volatile bool _quitting;

		private readonly FTDI _ftdi = new FTDI();

		private readonly EventWaitHandle _wait_modem = new EventWaitHandle(initialState: false, EventResetMode.AutoReset);

		private readonly EventWaitHandle _wait_rx = new EventWaitHandle(initialState: false, EventResetMode.AutoReset);

		private readonly Task _connect_loop;

		private readonly Task _read_loop;

		~FTDIGeckoProvider()
		{
			Dispose(disposing: false);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			Disconnect();
			_quitting = true;
			// _quitting must be set before these Sets, or a woken loop could wait again and never
			// exit.
			_wait_modem.Set();
			_wait_rx.Set();
			if (disposing)
			{
				_wait_modem.Dispose();
				_wait_rx.Dispose();
			}
		}

		public FTDIGeckoProvider()
		{
			_connect_loop = Task.Factory.StartNew(ConnectLoop, TaskCreationOptions.LongRunning);
			_read_loop = Task.Factory.StartNew(ReadLoop, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Initializes the cable.
		/// </summary>
		public bool GeckoInit()
		{
			Log.Message($"{nameof(FTDIGeckoProvider)} is initializing device GECKUSB0/*.");
			// Reset comes first, then RX and TX are purged. Any failure closes the device and
			// returns false.
			FTDI.FT_STATUS s = _ftdi.ResetDevice();

			if (s != FTDI.FT_STATUS.FT_OK)
			{
				Disconnect();
				return false;
			}

			Log.Message($"{nameof(FTDIGeckoProvider)} is purging the RX buffer for device GECKUSB0/*.");
			s = _ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_RX);
			if (s != FTDI.FT_STATUS.FT_OK)
			{
				Disconnect();
				return false;
			}

			Log.Message($"{nameof(FTDIGeckoProvider)} is purging the TX buffer for device GECKUSB0/*.");
			s = _ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_TX);
			if (s != FTDI.FT_STATUS.FT_OK)
			{
				Disconnect();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Disconnects from the device.
		/// </summary>
		private void Disconnect()
		{
			// Only a device that was open is reported, so a disconnect that was already reported
			// is not reported again.
			bool wasOpen = _ftdi.IsOpen;
			try
			{
				// Close can throw when the device is already gone. Swallowing it lets the
				// Disconnected event still fire.
				_ftdi.Close();
			}
			catch
			{
				//Already disconnected.
			}

			if (!wasOpen) return;
			this.ConnectionStatusChanged?.Invoke(this, (ConnectionStatus.Disconnected, string.Empty));
			Log.Message($"{nameof(FTDIGeckoProvider)} disconnected from device GECKUSB0/*.");
		}

		/// <summary>
		/// Gets a boolean indicating whether the provider is connected.
		/// </summary>
		public bool Connected => _ftdi.IsOpen;

		/// <summary>
		/// Occurs when the connection status has changed.
		/// </summary>
		public event EventHandler<(ConnectionStatus status, string details)> ConnectionStatusChanged;

		/// <summary>
		/// Attempts to open the device, and watches for USB events.
		/// </summary>
		private async Task ConnectLoop()
		{
			while (!_quitting)
			{
				try
				{
					Log.Debug($"{nameof(FTDIGeckoProvider)} is attempting to open device GECKUSB0/*.");
					FTDI.FT_STATUS s = _ftdi.OpenBySerialNumber("GECKUSB0");
					if (s != FTDI.FT_STATUS.FT_OK)
					{
						// Waiting one second before retrying keeps an absent cable from spinning
						// this thread.
						await Task.Delay(TimeSpan.FromSeconds(1.0));

						Log.Message($"{nameof(FTDIGeckoProvider)} failed to open device GECKUSB0/*.");
						continue;
					}

					if (!GeckoInit())
					{
						// GeckoInit has closed the device; wait as for an absent cable, then reopen.
						await Task.Delay(TimeSpan.FromSeconds(1.0));
						continue;
					}

					// The driver takes these settings only on an open device, so each open sets them.
					_ftdi.SetBaudRate(9600u);
					_ftdi.SetEventNotification(FTDI.FT_EVENTS.FT_EVENT_RXCHAR, _wait_rx);
					_ftdi.SetEventNotification(FTDI.FT_EVENTS.FT_EVENT_MODEM_STATUS, _wait_modem);

					// Reported once the buffers are purged, so what a listener sends on Connected is
					// not purged with them.
					this.ConnectionStatusChanged?.Invoke(this, (ConnectionStatus.Connected, string.Empty));
					Log.Message($"{nameof(FTDIGeckoProvider)} connected to device GECKUSB0/*.");

					// Dispose sets this handle after raising _quitting, so a blocked wait returns
					// and the loop ends instead of hanging, without reporting the disconnect again.
					while (!_quitting && _wait_modem.WaitOne() && !_quitting)
					{
						if (!_ftdi.IsOpen)
						{
							this.ConnectionStatusChanged?.Invoke(this, (ConnectionStatus.Disconnected, string.Empty));
							Log.Message($"{nameof(FTDIGeckoProvider)} disconnected from device GECKUSB0/*.");
							break;
						}

						Log.Message($"{nameof(FTDIGeckoProvider)} got a state change from device GECKUSB0/*.");
					}

					// Closing here lets the next pass reopen the device by serial number.
					Disconnect();
				}
				catch (Exception e)
				{
					// Any exception ends this pass, and the outer loop tries to open the device
					// again unless quitting.
					Log.Debug(e.ToString());
				}
			}
		}

		/// <summary>
		/// Read a 32-bit unsigned value from 4 consecutive bytes in the input byte array, big endian order.
		/// </summary>
		private uint WiiU32(byte[] bytes)
		{
			// Only bytes[0..3] are read, and shorter arrays throw. For example, {0x12, 0x34, 0x56,
			// 0x78} gives 0x12345678.
			uint address = bytes[3];
			address |= (uint)bytes[2] << 8;
			address |= (uint)bytes[1] << 16;
			address |= (uint)bytes[0] << 24;

			return address;
		}

		/// <summary>
		/// Watch for data coming from the FTDI.
		/// </summary>
		private void ReadLoop()
		{
			while (!_quitting && _wait_rx.WaitOne())
			{
				try
				{
					Log.Message($"{nameof(FTDIGeckoProvider)} got an RX signal from device GECKUSB0/*.");
				}
				catch (Exception e)
				{
					Log.Debug(e.ToString());
				}
			}
		}

		/// <summary>
		/// Attempts to send the request to the cable, and returns true if successful.
		/// </summary>
		public bool TryWrite(byte[] data)
		{
			return TryWrite(data, out _);
		}

		/// <summary>
		/// Attempts to send the request to the cable, and returns true if successful.
		/// </summary>
		public bool TryWrite(byte[] data, out uint bytesWritten)
		{
			// True can still mean a partial write, so check bytesWritten against data.Length.
			if (_ftdi.Write(data, data.Length, out bytesWritten) != FTDI.FT_STATUS.FT_OK)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Attempts to read 'length' bytes from the device, and returns true if successful.
		/// </summary>
		public bool TryRead(byte[] data, bool allowPartial = false)
		{
			return TryRead(data, allowPartial, out _);
		}

		/// <summary>
		/// Attempts to read 'length' bytes from the device, and returns true if successful, and returns how many bytes were actually read.
		/// </summary>
		public bool TryRead(byte[] data, out uint bytesRead)
		{
			return TryRead(data, false, out bytesRead);
		}

		/// <summary>
		/// Attempts to read 'length' bytes from the device, and returns true if the buffer was completely filled (or, with allowPartial, if the read succeeded), and returns how many bytes were actually read.
		/// </summary>
		public bool TryRead(byte[] data, bool allowPartial, out uint bytesRead)
		{
			// Without allowPartial, true only when the read succeeds and fills all of data. A
			// 4-byte buffer that gets 3 bytes returns false with bytesRead 3.
			return _ftdi.Read(data, checked((uint)data.Length), out bytesRead) == FTDI.FT_STATUS.FT_OK && (allowPartial || bytesRead == data.Length);
		}

		public event EventHandler<GeckoData> OnDataReceived;
	}
}
