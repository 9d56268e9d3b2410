/*
 * Keeps a static list of connected HID devices whose vendor id equals EsVendorId and whose product
 * id was registered through AddProductId, and raises DevicesUpdated when the list is rebuilt or
 * when a device arrives or leaves. The static constructor builds the list and hooks the Hid
 * arrival and removal events, marking each event Handled when its path belongs to one of these
 * devices. Devices is an array snapshot that is replaced under _syncRoot, so readers never see the
 * list while it is being edited. WaitRearrival attaches temporary handlers to the same Hid events
 * to follow a device through a disconnect and reconnect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading;
using PelroLia;

namespace RenraZo.Usb
{
    public static class UsbDeviceDetector
    {
        private const Int32 EsVendorId = 0x266E;
        /// <summary>
        /// Guards EsProductIds and _devices, which are changed both by callers and by Hid event
        /// callbacks.
        /// </summary>
        private static readonly Object _syncRoot;
        private static readonly HashSet<UInt16> EsProductIds;
        /// <summary>
        /// Working list edited under the lock; Devices exposes a copy of it.
        /// </summary>
        private static readonly List<UsbDeviceInfo> _devices;

        static UsbDeviceDetector()
        {
            _syncRoot = new Object();
            EsProductIds = new HashSet<UInt16>();
            _devices = new List<UsbDeviceInfo>();
            // The product-id set is still empty at this point, so the list stays empty until
            // UpdateDevices runs again after AddProductId.
            UpdateDevices();
            // The result of AddDevice or RemoveDevice is stored in e.Handled. WaitArrival and
            // WaitRemoval ignore events that are not Handled, so waiters react only to paths this
            // class accepted.
            Hid.DeviceArrived += (sender, e) => e.Handled = AddDevice(e.Path);
            Hid.DeviceRemoveComplete += (sender, e) => e.Handled = RemoveDevice(e.Path);
        }

        public static IList<UsbDeviceInfo> Devices { get; private set; }

        public static event EventHandler<UsbDeviceEventArgs> DevicesUpdated;

        /// <summary>
        /// Waits for the device at path to disappear and then reappear, using one shared budget.
        /// For example, with timeout 1000, if removal takes 300 ms then the arrival wait gets 700
        /// ms. After that it pauses 100 ms. If the device is present, it watches 400 ms for a
        /// second drop and returns true if none comes. Otherwise it pauses 100 ms again and returns
        /// true if the device is back, or else waits for arrival for the remaining budget or at
        /// least 400 ms.
        /// </summary>
        public static Boolean WaitRearrival(String path, Int32 timeout)
        {
            var timer = new Stopwatch();
            timer.Start();
            // Returns false when the device never left within the timeout, so a device that did
            // not disconnect counts as a failed rearrival.
            if (!WaitRemoval(path, timeout))
            {
                timer.Stop();
                timeout -= (Int32)timer.ElapsedMilliseconds;
                return false;
            }
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            timer.Reset();

            timer.Start();
            if (!WaitArrival(path, timeout))
            {
                timer.Stop();
                timeout -= (Int32)timer.ElapsedMilliseconds;
                return false;
            }
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            timer.Reset();

            timer.Start();
            Thread.Sleep(100);
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            timer.Reset();

            timer.Start();
            // IsPresent reads the Devices snapshot, which the constructor's arrival handler has
            // already updated by the time WaitArrival wakes.
            if (IsPresent(path))
            {
                if (!WaitRemoval(path, 400))
                {
                    timer.Stop();
                    timeout -= (Int32)timer.ElapsedMilliseconds;
                    return true;
                }
            }
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            timer.Reset();

            timer.Start();
            Thread.Sleep(100);
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            if (IsPresent(path))
            {
                return true;
            }

            timer.Reset();
            timer.Start();
            // Math.Max keeps this final wait at no less than 400 ms, even when the budget is used
            // up or negative.
            if (!WaitArrival(path, Math.Max(400, timeout)))
            {
                timer.Stop();
                timeout -= (Int32)timer.ElapsedMilliseconds;
                return false;
            }
            timer.Stop();
            timeout -= (Int32)timer.ElapsedMilliseconds;
            return true;
        }

        /// <summary>
        /// Only arrivals raised after the handler is attached count; an earlier arrival has to be
        /// found through IsPresent. Paths are compared ignoring case.
        /// </summary>
        private static Boolean WaitArrival(String path, Int32 timeout)
        {
            var result = false;
            var waitHandle = new ManualResetEvent(false);
            EventHandler<HidEventArgs> onArrival = (s, e) =>
            {
                if (!e.Handled)
                {
                    return;
                }
                if (String.Compare(e.Path, path, true) != 0)
                {
                    return;
                }
                try
                {
                    waitHandle.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            };

            Hid.DeviceArrived += onArrival;
            try
            {
                result = waitHandle.WaitOne(timeout, false);
            }
            finally
            {
                Hid.DeviceArrived -= onArrival;
                waitHandle.Close();
            }

            return result;
        }

        /// <summary>
        /// Mirrors WaitArrival, but listens to DeviceRemoveComplete.
        /// </summary>
        private static Boolean WaitRemoval(String path, Int32 timeout)
        {
            var result = false;
            var waitHandle = new ManualResetEvent(false);
            EventHandler<HidEventArgs> onRemove = (s, e) =>
            {
                if (!e.Handled)
                {
                    return;
                }
                if (String.Compare(e.Path, path, true) != 0)
                {
                    return;
                }
                try
                {
                    waitHandle.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            };

            Hid.DeviceRemoveComplete += onRemove;
            try
            {
                result = waitHandle.WaitOne(timeout, false);
            }
            finally
            {
                Hid.DeviceRemoveComplete -= onRemove;
                waitHandle.Close();
            }

            return result;
        }

        private static Boolean IsPresent(String path)
        {
            return Devices.Any(x => UsbDeviceInfo.PathsAreEqual(x.Path, path));
        }

        /// <summary>
        /// Locked because IsBrameniaDevice reads this set from Hid event callbacks.
        /// </summary>
        public static void AddProductId(UInt16 id)
        {
            lock (_syncRoot)
            {
                EsProductIds.Add(id);
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch, opening each matching path to read its state. It raises
        /// an Update event with a null path once the lock has been released.
        /// </summary>
        public static void UpdateDevices()
        {
            lock (_syncRoot)
            {
                _devices.Clear();
                var paths = GetDevicePaths().Where(IsBrameniaDevice);
                foreach (var p in paths)
                {
                    ReadAndAddDevice(p);
                }
                Devices = _devices.ToArray();
            }

            OnUpdated(new UsbDeviceEventArgs(UsbDeviceEventType.Update, null));
        }

        /// <summary>
        /// A SecurityException yields no paths, so an update then clears Devices.
        /// </summary>
        private static String[] GetDevicePaths()
        {
            try
            {
                return Hid.GetDevicePaths();
            }
            catch (SecurityException)
            {
                return new String[] { };
            }
        }

        /// <summary>
        /// Lists a device only when it opened (Ready) or could not be opened because it is in use
        /// (Occupied); NotAvailable devices are left out.
        /// </summary>
        private static Boolean ReadAndAddDevice(String path)
        {
            var state = ReadDevice(path, out var serialNumber);
            if (state == DeviceState.Ready || state == DeviceState.Occupied)
            {
                var device = new UsbDeviceInfo
                {
                    Path = path,
                    SerialNumber = serialNumber,
                    IsOccupied = state == DeviceState.Occupied
                };
                _devices.Add(device);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception from Open is treated as Occupied, with serial number 0. The using block
        /// closes the device again, so the detector does not keep it open.
        /// </summary>
        private static DeviceState ReadDevice(String path, out UInt64 serialNumber)
        {
            var state = DeviceState.None;
            using (var device = new UsbDevice(path))
            {
                try
                {
                    device.Open();
                    state = device.IsOpen ? DeviceState.Ready : DeviceState.NotAvailable;
                    serialNumber = device.SerialNumber;
                }
                catch (Exception)
                {
                    state = DeviceState.Occupied;
                    serialNumber = 0;
                }
            }
            return state;
        }

        /// <summary>
        /// Returns whether the device was listed; the constructor stores this in the event's
        /// Handled flag.
        /// </summary>
        private static Boolean AddDevice(String path)
        {
            if (!IsBrameniaDevice(path))
            {
                return false;
            }

            lock (_syncRoot)
            {
                if (!ReadAndAddDevice(path))
                {
                    return false;
                }

                Devices = _devices.ToArray();
            }

            OnUpdated(new UsbDeviceEventArgs(UsbDeviceEventType.Arrival, path));
            return true;
        }

        private static Boolean RemoveDevice(String path)
        {
            if (!IsBrameniaDevice(path))
            {
                return false;
            }

            lock (_syncRoot)
            {
                // Only the first entry matching the path, ignoring case, is removed.
                var index = _devices.FindIndex(x => UsbDeviceInfo.PathsAreEqual(path, x.Path));
                if (index == -1)
                {
                    return false;
                }

                _devices.RemoveAt(index);
                Devices = _devices.ToArray();
            }

            OnUpdated(new UsbDeviceEventArgs(UsbDeviceEventType.Removal, path));
            return true;
        }

        /// <summary>
        /// Matches only the fixed vendor id and a nonzero product id registered through
        /// AddProductId; paths whose ids cannot be parsed are rejected.
        /// </summary>
        private static Boolean IsBrameniaDevice(String path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            if (!Hid.TryGetIds(path, out UInt16 vid, out UInt16 pid))
            {
                return false;
            }
            lock (_syncRoot)
            {
                return vid == EsVendorId && pid != 0 && EsProductIds.Contains(pid);
            }
        }

        /// <summary>
        /// Always called after the lock has been released, so handlers do not run while _syncRoot
        /// is held.
        /// </summary>
        private static void OnUpdated(UsbDeviceEventArgs e)
        {
            DevicesUpdated?.Invoke(null, e);
        }

        private enum DeviceState
        {
            None = 0,
            NotAvailable = 1,
            Ready = 2,
            Occupied = 3
        }
    }
}
