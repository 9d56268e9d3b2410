/*
 * Opens one HID device by its interface path and exchanges raw reports with it. Open first takes a
 * named mutex for the path without waiting, then opens the path for overlapped read and write, and
 * finally reads the report lengths and the serial number. Those lengths size every later report;
 * when they stay 0, WriteRAW uses 64 payload bytes and ReadRAW reads 65 bytes. Close cancels
 * pending I/O, closes the handle and releases the mutex, and it can be called more than once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace RenraZo.Usb
{
    /// <summary>
    /// One HID device opened for raw reports. A named mutex per device path keeps a second user
    /// out while it is open.
    /// </summary>
    public class UsbDevice : IDisposable
    {
        public const Int32 DefaultReadTimeout = 1000;

        /// <summary>
        /// Holds INVALID_HANDLE_VALUE whenever no device is open, which is exactly what IsOpen
        /// tests.
        /// </summary>
        private IntPtr _handle = NativeMethods.INVALID_HANDLE_VALUE;
        /// <summary>
        /// Held from a successful wait in Open until ReleaseMutex; null otherwise.
        /// </summary>
        private Mutex _mutex;

        public UsbDevice(String path)
        {
            Path = path;
            ReadTimeout = DefaultReadTimeout;
        }

        public String Path { get; private set; }

        public Boolean IsOpen => _handle != NativeMethods.INVALID_HANDLE_VALUE;

        /// <summary>
        /// Serial number from the device's serial string; 0xFFFFFFFF when it has none.
        /// </summary>
        public UInt64 SerialNumber { get; private set; }

        public Int32 InputReportLength { get; private set; }

        public Int32 OutputReportLength { get; private set; }

        /// <summary>
        /// How long ReadRAW waits for a report, ms.
        /// </summary>
        public Int32 ReadTimeout { get; set; }

        /// <summary>
        /// True when the device is open; false when it is gone. Throws when another user holds it.
        /// </summary>
        public Boolean Open()
        {
            if (IsOpen)
            {
                return true;
            }

            // The name is the path with backslashes turned into underscores and lowercased, in the
            // Global namespace so that processes in other sessions see the same mutex.
            var mutex = new Mutex(false, "Global\\ESUSB_" + Path.Replace('\\', '_').ToLowerInvariant());
            // An AbandonedMutexException means the previous owner ended without releasing, yet
            // this thread now holds the mutex, so the normal path continues. Any other failure
            // disposes the mutex before rethrowing.
            try
            {
                // A zero timeout never blocks, so a holder elsewhere makes Open throw at once.
                if (!mutex.WaitOne(0))
                {
                    throw new UsbDeviceMutexException(Path);
                }
            }
            catch (AbandonedMutexException)
            {
            }
            catch
            {
                mutex.Dispose();
                throw;
            }
            _mutex = mutex;

            // Overlapped mode is what lets ReadRAW wait on an event with a timeout.
            _handle = NativeMethods.CreateFile(Path, NativeMethods.GENERIC_READ | NativeMethods.GENERIC_WRITE, NativeMethods.FILE_SHARE_READ_WRITE,
                IntPtr.Zero, NativeMethods.OPEN_EXISTING, NativeMethods.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            if (!IsOpen)
            {
                // The error is read before ReleaseMutex so that the mutex calls cannot overwrite
                // it.
                var error = Marshal.GetLastWin32Error();
                ReleaseMutex();
                if (error == NativeMethods.ERROR_ACCESS_DENIED || error == NativeMethods.ERROR_SHARING_VIOLATION)
                {
                    throw new HidException(Path);
                }
                // Any other error, such as a path that no longer exists, is taken to mean the
                // device is gone.
                return false;
            }

            ReadCapabilities();
            ReadSerialNumber();
            return true;
        }

        private void ReadCapabilities()
        {
            // On failure the report lengths stay as they were, which is 0 on a new instance, and
            // the I/O methods use their fallbacks.
            if (!NativeMethods.HidD_GetPreparsedData(_handle, out IntPtr data))
            {
                return;
            }
            try
            {
                if (NativeMethods.HidP_GetCaps(data, out HidCapabilitites caps) == NativeMethods.HIDP_STATUS_SUCCESS)
                {
                    InputReportLength = caps.InputReportByteLength;
                    OutputReportLength = caps.OutputReportByteLength;
                }
            }
            finally
            {
                NativeMethods.HidD_FreePreparsedData(data);
            }
        }

        private void ReadSerialNumber()
        {
            // HidD_GetSerialNumberString writes UTF-16, so 256 bytes hold up to 128 characters.
            var buffer = new Byte[256];
            SerialNumber = 0xFFFFFFFF;
            if (NativeMethods.HidD_GetSerialNumberString(_handle, buffer, (UInt32)buffer.Length))
            {
                // Decodes the whole buffer and drops the trailing NULs. For example, "12345" gives
                // 12345, while "0" or text with letters keeps 0xFFFFFFFF.
                var text = System.Text.Encoding.Unicode.GetString(buffer).TrimEnd('\0');
                if (UInt64.TryParse(text, out UInt64 serial) && serial != 0)
                {
                    SerialNumber = serial;
                }
            }
        }

        /// <summary>
        /// Sends length bytes of data as output reports: report ID 0, then the bytes, the last
        /// report padded with zeros.
        /// </summary>
        public void WriteRAW(Byte[] data, Int32 length)
        {
            if (!IsOpen)
            {
                throw new HidException(Path);
            }

            // Payload is the output report length minus its ID byte. With OutputReportLength 65
            // the payload is 64, so a length of 100 goes out as two 65-byte reports, the second
            // holding 36 data bytes and 28 zeros.
            var payload = OutputReportLength > 1 ? OutputReportLength - 1 : 64;
            // The offset == 0 term sends one all-zero report when length is 0. A length beyond
            // data.Length makes Array.Copy throw.
            for (var offset = 0; offset < length || offset == 0; offset += payload)
            {
                var report = new Byte[payload + 1];
                Array.Copy(data, offset, report, 1, Math.Min(payload, length - offset));
                // A failed call or a short write throws with the Win32 error; reports already sent
                // are not undone.
                if (!NativeMethods.WriteFile(_handle, report, (UInt32)report.Length, out UInt32 written, IntPtr.Zero) || written != report.Length)
                {
                    throw new HidException(Path, new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
        }

        /// <summary>
        /// One input report without its ID; null when none came within ReadTimeout.
        /// </summary>
        public Byte[] ReadRAW()
        {
            if (!IsOpen)
            {
                return null;
            }

            // Room for the report ID byte plus the payload; 65 when the capabilities were not
            // read.
            var length = InputReportLength > 1 ? InputReportLength : 65;
            var buffer = Marshal.AllocHGlobal(length);
            var overlapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.OVERLAPPED)));
            // Manual-reset and initially unsignalled, so the event becomes signalled only when
            // this read completes.
            var waitEvent = NativeMethods.CreateEvent(IntPtr.Zero, true, false, null);
            try
            {
                var ov = new NativeMethods.OVERLAPPED { hEvent = waitEvent };
                Marshal.StructureToPtr(ov, overlapped, false);
                // A false return with ERROR_IO_PENDING means the read was queued; any other
                // failure gives null.
                if (!NativeMethods.ReadFile(_handle, buffer, (UInt32)length, IntPtr.Zero, overlapped)
                    && Marshal.GetLastWin32Error() != NativeMethods.ERROR_IO_PENDING)
                {
                    return null;
                }

                // A timeout or a failed wait cancels the read and gives null.
                if (NativeMethods.WaitForSingleObject(waitEvent, (UInt32)ReadTimeout) != NativeMethods.WAIT_OBJECT_0)
                {
                    NativeMethods.CancelIo(_handle);
                    return null;
                }

                if (!NativeMethods.GetOverlappedResult(_handle, overlapped, out UInt32 read, false) || read < 1)
                {
                    return null;
                }

                // Drops byte 0, the report ID, so 65 bytes read give a 64-byte report.
                var report = new Byte[read - 1];
                Marshal.Copy(buffer + 1, report, 0, report.Length);
                return report;
            }
            finally
            {
                NativeMethods.CloseHandle(waitEvent);
                Marshal.FreeHGlobal(overlapped);
                Marshal.FreeHGlobal(buffer);
            }
        }

        public void ResetReadTimeout()
        {
            ReadTimeout = DefaultReadTimeout;
        }

        public void Close()
        {
            if (IsOpen)
            {
                // Stops any pending overlapped read on the handle before closing it.
                NativeMethods.CancelIo(_handle);
                NativeMethods.CloseHandle(_handle);
                _handle = NativeMethods.INVALID_HANDLE_VALUE;
            }
            // ReleaseMutex returns early when no mutex is held, which is what makes repeated Close
            // and Dispose calls harmless.
            ReleaseMutex();
        }

        private void ReleaseMutex()
        {
            if (_mutex == null)
            {
                return;
            }
            try
            {
                _mutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
                // Released on another thread than the one that took it.
            }
            // Disposed even when the release threw ApplicationException, so the named mutex handle
            // is closed here.
            _mutex.Dispose();
            _mutex = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
