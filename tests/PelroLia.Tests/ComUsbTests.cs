/*
 * Tests the USB device list, the COM port list, the USB reservation check and a firmware update
 * over USB and over COM, against three simulated devices that the fixture starts once for the
 * whole class. Each test builds a fresh device model, binds it to one of BootInterfaceBase's
 * static links and starts the Operation before running a job. The constructor re-initialises those
 * links with this test's status recorder and Operation. Results are checked in the recorded
 * messages and errors and in the flash file of the named device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelroLia.Devices;
using PelroLia.Interfaces;
using PelroLia.ViewModels;
using RenraZo.Usb;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    /// <summary>
    /// xUnit creates this once for the test class and disposes it afterwards, so the three devices
    /// and their flash files persist across tests.
    /// </summary>
    public sealed class ComUsbFixture : IDisposable
    {
        public readonly StandIn StandIn;

        public ComUsbFixture()
        {
            // The model is made first so its PID can go into the spec; the simulated USB device
            // then reports the same product ID that UsbList registers with the detector.
            var enmv = new Enmv1W();
            // "enmv" is on COM7 and USB, "at" is on USB only with product ID 0x100A, and "silent"
            // is on COM9 with mute=1, so per SimDevice it answers nothing on COM. None has an eth
            // link.
            StandIn = new StandIn(
                StandIn.Spec(enmv, "enmv", 5001, 0x51, "0.0.0.0", $"links=com|usb,com=7,pid=0x{enmv.PID:X4}"),
                StandIn.Spec(new AT(), "at", 5002, 0x52, "0.0.0.0", "links=usb,pid=0x100A"),
                StandIn.Spec(new FDD(), "silent", 5003, 0x53, "0.0.0.0", "links=com,com=9,mute=1"));
        }

        public void Dispose() => StandIn.Dispose();
    }

    /// <summary>
    /// The USB device list (J2), the COM port list (J4) and Update over USB and COM (J11)
    /// through the Windows DLL stand-ins.
    /// </summary>
    [Collection("program")]
    public class ComUsbTests : IClassFixture<ComUsbFixture>
    {
        readonly StandIn _standIn;
        /// <summary>
        /// xUnit builds a new test class instance per test, so every test starts with empty message
        /// and error records.
        /// </summary>
        readonly RecordingStatus _status = new RecordingStatus();
        readonly Operation _operation = new Operation();

        public ComUsbTests(ComUsbFixture fixture)
        {
            _standIn = fixture.StandIn;
            // The links are static, so they are re-initialised for every test; otherwise messages
            // would go to an earlier test's recorder and Operation.
            BootInterfaceBase.InitStaticInterfaces(_status, _operation);
        }

        /// <summary>
        /// One 1500-byte block at 70 KiB (71680), above the 64 KiB ProtectKb default of SimDevice;
        /// byte i holds i*3 truncated to a byte, so byte 100 is 300 mod 256 = 44.
        /// </summary>
        static Dictionary<uint, byte[]> Image() => new Dictionary<uint, byte[]>
        {
            [70 * 1024] = Enumerable.Range(0, 1500).Select(i => (byte)(i * 3)).ToArray(),
        };

        /// <summary>
        /// Uses the model's ID, HexSize and HexProtect, so the file matches the model it is flashed
        /// with.
        /// </summary>
        string Firmware(BaseDevice device) =>
            Mhx.Write(Path.Combine(Mhx.TempDir(), "fw.mhx"), device.ID, 0x01000000, Image(), device.HexSize, device.HexProtect);

        void AssertFlashHoldsImage(string name)
        {
            // Each image block is compared with the flash bytes at its offset; bytes outside the
            // blocks are not checked.
            var flash = File.ReadAllBytes(_standIn.FlashPath(name));
            foreach (var block in Image())
                Assert.Equal(block.Value, flash.Skip((int)block.Key).Take(block.Value.Length));
        }

        UsbInterfaceViewModel UsbList(BaseDevice device)
        {
            UsbDeviceDetector.AddProductId(device.PID);
            // A device reset by an earlier test is back on the bus within half a second.
            for (int i = 0; i < 10; i++)
            {
                // Polls up to ten times, 100 ms apart, and stops early once a device with the
                // model's PID is listed. If none appears, the view model is still built, which is
                // what the Enmv3 check relies on.
                UsbDeviceDetector.UpdateDevices();
                if (UsbDeviceDetector.Devices.Any(x => x.Type == device.PID)) break;
                System.Threading.Thread.Sleep(100);
            }
            return new UsbInterfaceViewModel(_status, new DirectInvoke()) { Device = device };
        }

        [Fact]
        public void UsbListHoldsTheModelsDeviceWithItsSerial()
        {
            // Exactly one entry is expected, showing serial 5001. For Enmv3 no device is expected
            // to match, so its list holds only the not-found text.
            var list = UsbList(new Enmv1W());

            Assert.Equal("S/N 5001", list.List.Single().ToString());
            Assert.Contains("pid_e101", list.List.Single().Path);
            // Building the list also makes its single entry the current path of the static Usb
            // link.
            Assert.Equal(list.List.Single().Path, BootInterfaceBase.Usb.CurrentPath);
            Assert.Equal(Locale.BaseDevice.DeviceNotFound, UsbList(new Enmv3()).List.Single().ToString());
        }

        [Fact]
        public void BlockUsbTakenByAnotherProgramIsReported()
        {
            var interfaces = new InterfaceListViewModel(_status, _operation, new DirectInvoke()) { Device = new Enmv1W(), IsVisible = true };
            // Another program holds the USB reservation.
            using (new System.Threading.Mutex(true, "ESGLOBALUSBMUTEX"))
            {
                interfaces.UsbInterface.BlockUsb = true;
            }

            // The request is refused: BlockUsb stays false and the blocked message is the only
            // error.
            Assert.False(interfaces.UsbInterface.BlockUsb);
            Assert.Equal(Locale.MainForm.UsbDeviceBlocked, _status.Errors.Single());
        }

        [Fact]
        public void ComPortListHoldsTheStandInsPorts()
        {
            var ports = new PortSelectorViewModel(new DirectInvoke());
            ports.Update();

            // Only the ports of "enmv" and "silent" are expected, since "at" has no COM link. The
            // first port is selected and its number parses as 7.
            Assert.Equal(new[] { "COM7", "COM9" }, ports.List);
            Assert.Equal(7, EsSerialPort.GetPortNumber(ports.SelectedItem));
        }

        [Fact]
        public void UpdateOverUsb()
        {
            var device = new Enmv1W();
            // Listing first gets the device detected and sets the Usb link's current path before
            // the update.
            UsbList(device);
            device.SetInterface(BootInterfaceBase.Usb);
            _operation.Start();

            Assert.True(device.Auto(Firmware(device), false));

            AssertFlashHoldsImage("enmv");
            Assert.Equal(Locale.MainForm.SuccessAllOperations, _status.Messages.Last());
        }

        [Fact]
        public void UpdateOverCom()
        {
            // On COM, the port name and speed on the model pick the link, so no listing is needed.
            // Both update tests write the same image to "enmv", so the flash check holds whichever
            // runs first.
            var device = new Enmv1W { ComPortName = "COM7", ComPortSpeed = 115200 };
            device.SetInterface(BootInterfaceBase.Com);
            _operation.Start();

            Assert.True(device.Auto(Firmware(device), false));

            AssertFlashHoldsImage("enmv");
            Assert.Equal(Locale.MainForm.SuccessAllOperations, _status.Messages.Last());
        }

        [Fact]
        public void ComPortThatNothingAnswersGivesTheConnectionError()
        {
            // COM9 is the muted device, so Connect gets no answer and fails by timeout.
            var device = new FDD { ComPortName = "COM9", ComPortSpeed = 115200 };
            device.SetInterface(BootInterfaceBase.Com);
            _operation.Start();

            Assert.False(device.Connect());

            // The error is the send error followed by the timeout text in brackets.
            Assert.Equal($"{Locale.BaseDevice.ComSendError} ({Locale.BaseDevice.TimeoutRequestException})", _status.Errors.Last());
            // The connecting message does not stand beside the error.
            Assert.Equal("", _status.Message);
            // A failed connect also ends the operation started at the top of the test.
            Assert.False(_operation.IsRunning());
        }
    }
}
