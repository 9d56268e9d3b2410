using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using RenraZo.Usb.WindowAdapters;

namespace RenraZo.Usb
{
    /// <summary>
    /// The HID devices of the system and their arrival and removal, as the window registered
    /// through RegisterDeviceNotification receives them.
    /// </summary>
    public static class Hid
    {
        private static readonly Regex IdsRegex = new Regex(@"vid_([0-9a-f]{4}).*pid_([0-9a-f]{4})", RegexOptions.IgnoreCase);
        private static Guid? _hidGuid;
        private static IntPtr _notificationHandle;

        public static event EventHandler<HidEventArgs> DeviceArrived;

        public static event EventHandler<HidEventArgs> DeviceRemoveComplete;

        /// <summary>
        /// Interface class of the HID devices; read on first use.
        /// </summary>
        public static Guid HidGuid
        {
            get
            {
                if (!_hidGuid.HasValue)
                {
                    NativeMethods.HidD_GetHidGuid(out Guid guid);
                    _hidGuid = guid;
                }
                return _hidGuid.Value;
            }
        }

        /// <summary>
        /// Paths of every HID device present.
        /// </summary>
        public static String[] GetDevicePaths()
        {
            var paths = new List<String>();
            var guid = HidGuid;
            var infoSet = NativeMethods.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero,
                NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE);
            if (infoSet == NativeMethods.INVALID_HANDLE_VALUE)
            {
                return paths.ToArray();
            }

            try
            {
                var data = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
                data.cbSize = Marshal.SizeOf(data);
                for (UInt32 i = 0; NativeMethods.SetupDiEnumDeviceInterfaces(infoSet, IntPtr.Zero, ref guid, i, ref data); i++)
                {
                    // The first call only tells the size of the detail data.
                    NativeMethods.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, IntPtr.Zero, 0, out UInt32 size, IntPtr.Zero);
                    if (size == 0)
                    {
                        continue;
                    }

                    var detail = Marshal.AllocHGlobal((Int32)size);
                    try
                    {
                        // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_W: 8 on 64-bit, 6 on 32-bit.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                        if (NativeMethods.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, detail, size, out size, IntPtr.Zero))
                        {
                            paths.Add(Marshal.PtrToStringUni(detail + 4));
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                NativeMethods.SetupDiDestroyDeviceInfoList(infoSet);
            }

            return paths.ToArray();
        }

        /// <summary>
        /// Vendor and product IDs written in a device path, as "vid_266e&amp;pid_e30e".
        /// </summary>
        public static Boolean TryGetIds(String path, out UInt16 vid, out UInt16 pid)
        {
            vid = 0;
            pid = 0;
            var match = IdsRegex.Match(path ?? "");
            if (!match.Success)
            {
                return false;
            }

            vid = UInt16.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
            pid = UInt16.Parse(match.Groups[2].Value, NumberStyles.HexNumber);
            return true;
        }

        /// <summary>
        /// Asks for the HID arrival and removal messages of the form's window, now or once the
        /// window exists.
        /// </summary>
        public static void RegisterDeviceNotification(System.Windows.Forms.Form form)
        {
            IWindow window = new FormAdapter(form);
            window.HandleCreated += (s, e) => Register(window.Handle);
            window.HandleDestroyed += (s, e) => Unregister();
            if (window.IsHandleCreated)
            {
                Register(window.Handle);
            }
        }

        private static void Register(IntPtr hwnd)
        {
            Unregister();
            var filter = new NativeMethods.DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = NativeMethods.DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = HidGuid;
            var buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                _notificationHandle = NativeMethods.RegisterDeviceNotification(hwnd, buffer, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static void Unregister()
        {
            if (_notificationHandle != IntPtr.Zero)
            {
                NativeMethods.UnregisterDeviceNotification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Raises DeviceArrived or DeviceRemoveComplete for a HID device message; every other
        /// message is left alone.
        /// </summary>
        public static void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg != NativeMethods.WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
            {
                return;
            }

            var kind = m.WParam.ToInt64();
            if (kind != NativeMethods.DBT_DEVICEARRIVAL && kind != NativeMethods.DBT_DEVICEREMOVECOMPLETE)
            {
                return;
            }

            if (Marshal.ReadInt32(m.LParam, 4) != NativeMethods.DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }

            var args = new HidEventArgs(Marshal.PtrToStringUni(m.LParam + 28));
            var handler = kind == NativeMethods.DBT_DEVICEARRIVAL ? DeviceArrived : DeviceRemoveComplete;
            handler?.Invoke(null, args);
        }
    }
}
