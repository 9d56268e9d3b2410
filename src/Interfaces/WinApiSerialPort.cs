/*
 * Drives a Windows serial port through Win32 calls on a raw file handle. Open creates the handle
 * and applies the queues, timeouts and line settings taken from the public fields. Those fields
 * must be set before Open and take effect again only on reopening. Write and Read then transfer
 * data synchronously. Close or Dispose cancel pending I/O, release the handle and mark the port
 * offline.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

using static PelroLia.LocaleBase;

namespace PelroLia.Interfaces
{
	public class WinApiSerialPort : IDisposable
	{
		private IntPtr _handle;
		private bool _online;
		public bool Online => _online && CheckOnline();

		public int ReadTimeout { get; set; } = 500;
		public string PortName;
		public int BaudRate = 115200;
		public Parity Parity;
		public StopBits StopBits;
		public byte DataBits = 8;
		public int SendTimeoutMultiplier = 100;
		public int SendTimeoutConstant  = 200;
		public int RxQueue = 10000;
		public int TxQueue = 10000;
		public bool CheckAllSends = true;

		public WinApiSerialPort()
		{

		}

		public WinApiSerialPort(string portName, int baudRate = 115200)
		{
			PortName = portName;
			BaudRate = baudRate;
		}

		public bool Open(int firstByteTime = 100)
		{
			if (_online)
				return false;

			// The device-namespace prefix lets port names above COM9 open as well as the lower
			// ones.
			_handle = Win32Com.CreateFile("\\\\.\\" + PortName, Win32Com.GENERIC_READ | Win32Com.GENERIC_WRITE,
				Win32Com.FILE_SHARE_NONE, IntPtr.Zero, Win32Com.OPEN_EXISTING, 0x00000080, IntPtr.Zero);
			if (_handle.ToInt32() == -1)
			{
				// This single error code is reported as false; any other failure throws
				// IOException.
				if(Marshal.GetLastWin32Error() == 0x00000005)
				{
					return false;
				}
				else
				{
					throw new IOException(Locale.BaseDevice.PortOpenFailure);
				}
			}

			_online = true;

			Win32Com.SetCommMask(_handle, Win32Com.CommMask.RXCHAR);
			Win32Com.SetupComm(_handle, 10000, 10000);
			Win32Com.PurgeComm(_handle, Win32Com.PURGE_TXABORT | Win32Com.PURGE_RXABORT | Win32Com.PURGE_TXCLEAR | Win32Com.PURGE_RXCLEAR);
			COMMTIMEOUTS timeouts;
			Win32Com.GetCommTimeouts(_handle, out timeouts);
			// Integer division makes the baud term 0 at 115200, giving a 500 ms gap between bytes
			// and 4 ms per requested byte. At 9600 the term is 3, giving 503 and 7.
			timeouts.ReadIntervalTimeout = (33000 / BaudRate) + 500;
			// ReadTimeout is replaced by the per-byte multiplier, so Read stops after ReadTimeout
			// + 10 ms with no new data.
			ReadTimeout = (int)(timeouts.ReadTotalTimeoutMultiplier = 4 + (33000 / BaudRate));
			timeouts.ReadTotalTimeoutConstant = firstByteTime;
			timeouts.WriteTotalTimeoutMultiplier = SendTimeoutMultiplier;
			timeouts.WriteTotalTimeoutConstant = SendTimeoutConstant;
			Win32Com.SetCommTimeouts(_handle, ref timeouts);

			Win32Com.SetCommMask(_handle, Win32Com.CommMask.RXCHAR | Win32Com.CommMask.TXEMPTY);
			DCB state = new DCB();
			Win32Com.GetCommState(_handle, ref state);
			state.BaudRate = BaudRate; // Baudrate setting	
			state.ByteSize = DataBits; // Byte Size Setting
			state.Parity = (byte)Parity; // Parity Setting
			state.StopBits = (byte)StopBits; // Stopbits Setting
			Win32Com.SetCommState(_handle, ref state);

			return true;
		}

		public void Close()
		{
			if (_online)
			{
				InternalClose();
			}
		}

		public void Write(byte[] toSend)
		{
			uint nBytesWritten;
			// Under Win32 write timeouts a write may block for up to SendTimeoutMultiplier per
			// byte plus SendTimeoutConstant. With the defaults, 10 bytes allow 1200 ms.
			Win32Com.WriteFile(_handle, toSend, (uint)toSend.Length, out nBytesWritten, IntPtr.Zero);
		}

		public int Read(byte[] res, int offset, int count)
		{
			var buffer = new byte[count];
			uint nBytesReceived;
			Stopwatch timer = new Stopwatch();
			timer.Start();
			int totalReceived = 0;
			var timeout = this.ReadTimeout + 10;
			// Any exception ends the loop, and the bytes copied so far are returned.
			try
			{
				// The timer restarts whenever bytes arrive, so the limit bounds silence, not total
				// time. Asking for 10 bytes and receiving 4 then 6 brings count to 0 and returns
				// 10.
				while (count > 0 && timer.ElapsedMilliseconds < timeout)
				{
					Win32Com.ReadFile(_handle, buffer, (uint)count, out nBytesReceived, IntPtr.Zero);
					count -= (int)nBytesReceived;
					Array.Copy(buffer, 0, res, offset + totalReceived, (int)nBytesReceived);
					totalReceived += (int)nBytesReceived;
					if (nBytesReceived > 0)
						timer.Restart();
					if (count > 0)
						Thread.Sleep(5);
				}
			}
			catch { }
			timer.Stop();
			return totalReceived;
		}

		public void Clear()
		{
			uint temp;
			COMSTAT stat;
			Win32Com.ClearCommError(_handle, out temp, out stat);
		}

		private bool CheckOnline()
		{
			uint flags;

			if (_online && Win32Com.GetHandleInformation(_handle, out flags))
			{
				return true;
			}

			return false;
		}

		public void Dispose()
		{
			Close();
		}

		private void InternalClose()
		{
			Win32Com.CancelIo(_handle);
			Win32Com.CloseHandle(_handle);
			// Clearing the flag makes later Close calls do nothing.
			_online = false;
		}
	}
}
