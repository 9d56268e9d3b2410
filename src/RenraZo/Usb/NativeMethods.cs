/*
 * Declares the Win32 constants, structures and entry points used to enumerate device interfaces,
 * query HID capabilities and serial strings, do overlapped file I/O with events, and receive
 * device-change notifications. UsbDevice pairs CreateFile with CloseHandle, HidD_GetPreparsedData
 * with HidD_FreePreparsedData, and CreateEvent with CloseHandle. Its timed read relies on the
 * handle being opened with FILE_FLAG_OVERLAPPED.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraZo.Usb
{
    /// <summary>
    /// Windows calls of the HID layer and the controls. The HID, setup and notification calls
    /// take UTF-16 strings explicitly.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Flags for SetupDiGetClassDevs: list only devices present now, and treat the GUID as a
        /// device interface class, such as the one HidD_GetHidGuid gives.
        /// </summary>
        internal const UInt32 DIGCF_PRESENT = 0x02;
        internal const UInt32 DIGCF_DEVICEINTERFACE = 0x10;
        /// <summary>
        /// Access rights for CreateFile; UsbDevice asks for both, so one handle serves both ReadRAW
        /// and WriteRAW.
        /// </summary>
        internal const UInt32 GENERIC_READ = 0x80000000;
        internal const UInt32 GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// FILE_SHARE_READ combined with FILE_SHARE_WRITE, so other handles to the same device may
        /// still read and write.
        /// </summary>
        internal const UInt32 FILE_SHARE_READ_WRITE = 0x03;
        internal const UInt32 OPEN_EXISTING = 3;
        /// <summary>
        /// Opens the handle for asynchronous I/O, so ReadFile can return at once with
        /// ERROR_IO_PENDING and later signal completion through the OVERLAPPED event.
        /// </summary>
        internal const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
        /// <summary>
        /// UsbDevice.Open turns these two CreateFile errors into a HidException; any other error
        /// makes it return false.
        /// </summary>
        internal const Int32 ERROR_ACCESS_DENIED = 5;
        internal const Int32 ERROR_SHARING_VIOLATION = 32;
        internal const Int32 ERROR_INSUFFICIENT_BUFFER = 122;
        internal const Int32 ERROR_IO_PENDING = 997;
        internal const UInt32 WAIT_OBJECT_0 = 0;
        internal const Int32 WM_DEVICECHANGE = 0x0219;
        internal const Int32 DBT_DEVICEARRIVAL = 0x8000;
        internal const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;
        internal const Int32 DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// HidP_GetCaps returns this on success; ReadCapabilities keeps the report lengths
        /// unchanged for any other result.
        /// </summary>
        internal const Int32 HIDP_STATUS_SUCCESS = 0x00110000;
        /// <summary>
        /// CreateFile returns this on failure; UsbDevice also uses it as the marker for a closed
        /// device behind IsOpen.
        /// </summary>
        internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Set cbSize to the structure's marshalled size before SetupDiEnumDeviceInterfaces fills
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            public Int32 cbSize;
            public Guid InterfaceClassGuid;
            public Int32 Flags;
            public IntPtr Reserved;
        }

        /// <summary>
        /// dbcc_name holds only the first UTF-16 character of the interface path, which continues
        /// in memory past the end of the structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public Int32 dbcc_size;
            public Int32 dbcc_devicetype;
            public Int32 dbcc_reserved;
            public Guid dbcc_classguid;
            public Int16 dbcc_name;
        }

        /// <summary>
        /// ReadRAW copies this block into unmanaged memory so its address stays fixed while the
        /// read is pending; hEvent is the event signalled on completion.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct OVERLAPPED
        {
            public IntPtr Internal;
            public IntPtr InternalHigh;
            public Int32 Offset;
            public Int32 OffsetHigh;
            public IntPtr hEvent;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, String lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

        /// <summary>
        /// The returned handle is later given to UnregisterDeviceNotification.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, UInt32 flags);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern Boolean UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// The returned set is freed with SetupDiDestroyDeviceInfoList; failure gives
        /// INVALID_HANDLE_VALUE.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, UInt32 flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern Boolean SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
            UInt32 memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        /// <summary>
        /// Called with a zero-size buffer, this fails with ERROR_INSUFFICIENT_BUFFER and sets
        /// requiredSize to the size a second call needs.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", SetLastError = true)]
        internal static extern Boolean SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
            IntPtr deviceInterfaceDetailData, UInt32 deviceInterfaceDetailDataSize, out UInt32 requiredSize, IntPtr deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern Boolean SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("hid.dll")]
        internal static extern void HidD_GetHidGuid(out Guid hidGuid);

        [DllImport("hid.dll")]
        internal static extern Boolean HidD_GetSerialNumberString(IntPtr hidDeviceObject, Byte[] buffer, UInt32 bufferLength);

        [DllImport("hid.dll")]
        internal static extern Boolean HidD_GetPreparsedData(IntPtr hidDeviceObject, out IntPtr preparsedData);

        [DllImport("hid.dll")]
        internal static extern Int32 HidP_GetCaps(IntPtr preparsedData, out HidCapabilitites capabilities);

        [DllImport("hid.dll")]
        internal static extern Boolean HidD_FreePreparsedData(IntPtr preparsedData);

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateFile(String fileName, UInt32 desiredAccess, UInt32 shareMode, IntPtr securityAttributes,
            UInt32 creationDisposition, UInt32 flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean WriteFile(IntPtr file, Byte[] buffer, UInt32 numberOfBytesToWrite, out UInt32 numberOfBytesWritten, IntPtr overlapped);

        /// <summary>
        /// The buffer is a pointer so that it can refer to unmanaged memory that does not move
        /// during an overlapped read. The byte count comes later from GetOverlappedResult.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean ReadFile(IntPtr file, IntPtr buffer, UInt32 numberOfBytesToRead, IntPtr numberOfBytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateEvent(IntPtr eventAttributes, Boolean manualReset, Boolean initialState, String name);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern UInt32 WaitForSingleObject(IntPtr handle, UInt32 milliseconds);

        /// <summary>
        /// With wait false, this returns the byte count without blocking; ReadRAW calls it only
        /// after the event is signalled.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean GetOverlappedResult(IntPtr file, IntPtr overlapped, out UInt32 numberOfBytesTransferred, Boolean wait);

        /// <summary>
        /// Cancels the pending I/O that the calling thread issued on the handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean CancelIo(IntPtr file);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean CloseHandle(IntPtr handle);
    }
}
