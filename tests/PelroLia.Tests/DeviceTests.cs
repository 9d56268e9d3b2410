/*
 * Runs the device jobs over Ethernet against three simulated devices kept by a fixture shared by
 * the class. The jobs covered are a full update, the manual connect, erase, program, verify and
 * reset steps, cancelling, configuration reset, key entry, reading the flash back to a file,
 * password checks and file checks. Each test puts a fresh model on the static Ethernet link with
 * its device's host and starts the Operation. It then checks the recorded messages and errors
 * together with the device's flash file and state keys. The flash and state of each device persist
 * across the class's tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PelroLia.Devices;
using PelroLia.Devices.Firmwares;
using PelroLia.Interfaces;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    public sealed class DeviceFixture : IDisposable
    {
        public readonly StandIn StandIn;

        public DeviceFixture()
        {
            // "bkv" keeps serial 0xFFFFFFFF, the unset value in SimDevice, which also gives it the
            // default NetBIOS name DEVFFFFFFFF checked after the configuration reset. "secure"
            // sets secure=1 with password s3cret.
            StandIn = new StandIn(
                StandIn.Spec(new Enip2M(), "enip", 4001, 0x41, "10.77.0.41", "password=1"),
                StandIn.Spec(new Enks2BKV(), "bkv", 0xFFFFFFFF, 0x45, "10.77.0.45", "password=2"),
                StandIn.Spec(new Enks3MV4_4(), "secure", 4006, 0x46, "10.77.0.46", "password=s3cret,secure=1"));
        }

        public void Dispose() => StandIn.Dispose();
    }

    /// <summary>
    /// The device jobs over Ethernet against the device stand-in (J11-J17 but J16), with the link the
    /// main window gives the device, and the checks made on the way.
    /// </summary>
    [Collection("program")]
    public class DeviceTests : IClassFixture<DeviceFixture>
    {
        readonly StandIn _standIn;
        readonly string _dir = Mhx.TempDir();
        readonly RecordingStatus _status = new RecordingStatus();
        readonly Operation _operation = new Operation();

        public DeviceTests(DeviceFixture fixture)
        {
            _standIn = fixture.StandIn;
            BootInterfaceBase.InitStaticInterfaces(_status, _operation);
        }

        /// <summary>
        /// The device on the main window's Ethernet link, the operation started as the view
        /// model does.
        /// </summary>
        T OnEthernet<T>(T device, string host) where T : BaseDevice
        {
            // Both values are set on the shared static link every time, so nothing an earlier test
            // left there carries over.
            BootInterfaceBase.Eth.Host = host;
            BootInterfaceBase.Eth.ConnectionFromSN = false;
            device.SetInterface(BootInterfaceBase.Eth);
            // Started after SetInterface, so the job begins with a running operation.
            _operation.Start();
            return device;
        }

        /// <summary>
        /// Builds a given number of consecutive 1 KiB blocks starting at page firstPage; block p
        /// holds (i*7+p) truncated to a byte, so the blocks differ. Image(70, 3) gives offsets
        /// 71680, 72704 and 73728.
        /// </summary>
        static Dictionary<uint, byte[]> Image(int firstPage, int pages)
        {
            var image = new Dictionary<uint, byte[]>();
            for (int p = 0; p < pages; p++)
                image[(uint)((firstPage + p) * 1024)] = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7 + p)).ToArray();
            return image;
        }

        /// <summary>
        /// Files of one test share _dir, so a second call with the same name overwrites the first
        /// file.
        /// </summary>
        string Firmware(BaseDevice device, Dictionary<uint, byte[]> image, string name = "fw.mhx")
        {
            return Mhx.Write(Path.Combine(_dir, name), device.ID, 0x01000000, image, device.HexSize, device.HexProtect);
        }

        /// <summary>
        /// Only the image's bytes are compared, because the rest of the flash may hold data from
        /// earlier tests.
        /// </summary>
        void AssertFlashHolds(string name, Dictionary<uint, byte[]> image)
        {
            var flash = File.ReadAllBytes(_standIn.FlashPath(name));
            foreach (var block in image)
                Assert.Equal(block.Value, flash.Skip((int)block.Key).Take(block.Value.Length).ToArray());
        }

        [Fact]
        public void UpdateWritesTheImageAndSaysSo()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var image = Image(70, 3);

            Assert.True(device.Auto(Firmware(device, image), false));

            AssertFlashHolds("enip", image);
            Assert.Equal(Locale.MainForm.SuccessAllOperations, _status.Messages.Last());
            Assert.Empty(_status.Errors);
            // bootloader=0 in state.txt shows the device was reset out of the bootloader after the
            // update; 4001 is the serial the fixture gave "enip".
            Assert.Equal("0", _standIn.State("enip")["bootloader"]);
            Assert.Equal(4001u, device.SerialNumber);
        }

        [Fact]
        public void ManualStepsRunInTurn()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var image = Image(100, 2);
            var path = Firmware(device, image);

            Assert.True(device.Connect());
            device.Erase();
            // After Erase every byte from 64 KiB to the end of the flash reads 0xFF. The lowest 64
            // KiB, the ProtectKb default, are not checked.
            Assert.True(File.ReadAllBytes(_standIn.FlashPath("enip")).Skip(64 * 1024).All(x => x == 0xFF));
            device.Program(path);
            AssertFlashHolds("enip", image);
            device.Verify(path);
            Assert.Equal(Locale.BaseDevice.VerifySuccess, _status.Messages.Last());
            // Reset ends the manual run, and the state check below shows the device has left the
            // bootloader.
            device.Reset();

            Assert.Empty(_status.Errors);
            Assert.Equal("0", _standIn.State("enip")["bootloader"]);
        }

        [Fact]
        public void CancelStopsTheRunButStillResets()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var path = Firmware(device, Image(64, 40));
            // Cancels from the progress callback once programming has reached 25, so the job stops
            // part way through the 40 pages from 64 to 103 KiB.
            _status.OnProgress = value =>
            {
                if (_status.Message == Locale.BaseDevice.Programming && value >= 25) _operation.Cancel();
            };

            Assert.False(device.Auto(path, false));

            Assert.DoesNotContain(Locale.MainForm.SuccessAllOperations, _status.Messages);
            // Even after a cancel, the last message is the reset and the device leaves the
            // bootloader.
            Assert.Equal(Locale.BaseDevice.Reset, _status.Messages.Last());
            Assert.Equal("0", _standIn.State("enip")["bootloader"]);
            var flash = File.ReadAllBytes(_standIn.FlashPath("enip"));
            // Page 100, near the end of the image, still holds 0xFF, so programming stopped before
            // reaching it.
            Assert.True(flash.Skip(100 * 1024).Take(1024).All(x => x == 0xFF));
        }

        [Fact]
        public void ResetConfigurationRestoresTheDefaults()
        {
            // The name is first changed through discovery with password 2 on the single adapter,
            // so the reset has something to undo.
            var adapter = Network.AvailableInterfaces.Single();
            var found = Network.Discover(adapter).Single(x => x.IPAddress.ToString() == "10.77.0.45");
            found.NetbiosName = "CHANGED";
            found.UseDefaultNetbiosName = false;
            Network.SetIP(adapter, found.MacAddress, found, "2", Encoding.ASCII);
            Assert.Equal("CHANGED", _standIn.State("bkv")["netbios"]);

            var device = OnEthernet(new Enks2BKV(), "10.77.0.45");
            Assert.True(device.ResetCfg());

            // The default name is back: DEV followed by the serial as eight hex digits.
            Assert.Equal("DEVFFFFFFFF", _standIn.State("bkv")["netbios"]);
            Assert.Equal(Locale.BaseDevice.ResetCfgSuccess, _status.Messages.Last());
        }

        [Fact]
        public void ActivationKeyIsStoredAndAWrongLengthRefused()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            // The 32-byte key runs 0x01 to 0x20. state.txt stores it as upper-case hex from
            // Convert.ToHexString, which the X2 concatenation rebuilds.
            var key = Enumerable.Range(1, 32).Select(x => (byte)x).ToArray();

            Assert.True(device.Connect());
            device.EnterKey(key);
            Assert.Equal(Locale.BaseDevice.OptionActivated, _status.Messages.Last());
            Assert.Equal(string.Concat(key.Select(x => x.ToString("X2"))), _standIn.State("enip")["key"]);

            _operation.Start();
            // An empty key is refused, with the invalid packet header text as the error.
            device.EnterKey(new byte[0]);
            Assert.Equal(Locale.BaseDevice.InvalidPacketHeader, _status.Errors.Last());
            device.Reset();
        }

        [Fact]
        public void GetMeterWritesAFileThatReadsBackToTheFlash()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var flash = File.ReadAllBytes(_standIn.FlashPath("enip"));
            // Writes the pattern i mod 251 into pages 200 and 201 of the flash file before
            // connecting. SimDevice reads flash from that file, so READ returns the pattern.
            for (int i = 0; i < 2048; i++) flash[200 * 1024 + i] = (byte)(i % 251);
            File.WriteAllBytes(_standIn.FlashPath("enip"), flash);
            var path = Path.Combine(_dir, "meter.mhx");

            Assert.True(device.Connect());
            device.GetMeter(path);
            device.Reset();

            // kBytes marks which 1 KiB pages the read file holds, and memory receives their bytes;
            // both are sized from HexSize in KiB.
            var kBytes = new bool[device.HexSize];
            var memory = new byte[device.HexSize * 1024];
            Assert.True(new FirmwareReader(device.IdFirmware, device.HexSize, device.HexProtect, false).TryCreateMemoryImage(path, kBytes, memory));
            // Above 64 KiB, each page the file holds must equal the flash, and each page it lacks
            // must be 0xFF in the flash. So the file may leave out only blank pages. For example,
            // byte 200*1024+3 must read 3.
            Assert.Equal(flash.Skip(64 * 1024), memory.Skip(64 * 1024).Select((x, i) => kBytes[64 + i / 1024] ? x : (byte)0xFF));
            Assert.StartsWith($"{Locale.BaseDevice.MeterSaveToFile} {path}", _status.Dialogs.Single());
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // The model with the wrong password is refused; a second model with the right one
            // connects and is reset afterwards.
            var device = OnEthernet(new Enks3MV4_4 { Password = "wrong" }, "10.77.0.46");
            Assert.False(device.Connect());
            Assert.Equal(Locale.BaseDevice.AuthorizeWrongPassword, _status.Errors.Last());

            device = OnEthernet(new Enks3MV4_4 { Password = "s3cret" }, "10.77.0.46");
            Assert.True(device.Connect());
            device.Reset();
        }

        [Fact]
        public void FilesThatMustNotBeWrittenAreRefusedBeforeErasing()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var image = Image(90, 1);
            // A first successful update puts page 90 in place, so the check at the end shows that
            // neither refused file touched the flash.
            Assert.True(device.Auto(Firmware(device, image), true));

            _operation.Start();
            var other = new Enbc();
            // A file made for Enbc's ID is refused as another device's.
            Assert.False(device.Auto(Mhx.Write(Path.Combine(_dir, "other.mhx"), other.ID, 1, Image(90, 1), 512, 64), false));
            Assert.Equal(Locale.BaseDevice.OtherDeviceMeter, _status.Errors.Last());

            _operation.Start();
            // This file has the right ID but a block at 10 KiB, below 64 KiB, with its protect
            // argument 0; it is refused with the file exception text.
            Assert.False(device.Auto(Mhx.Write(Path.Combine(_dir, "protected.mhx"), device.ID, 1, Image(10, 1), 512, 0), false));
            Assert.StartsWith(Locale.BaseDevice.ExceptionFile, _status.Errors.Last());

            AssertFlashHolds("enip", image);
            Assert.Equal("0", _standIn.State("enip")["bootloader"]);
        }

        [Fact]
        public void VerifyFindsAChangeMadeBehindTheToolsBack()
        {
            var device = OnEthernet(new Enip2M(), "10.77.0.41");
            var path = Firmware(device, Image(80, 2));
            Assert.True(device.Auto(path, true));

            var flash = File.ReadAllBytes(_standIn.FlashPath("enip"));
            // Flips the lowest bit of byte 5 of page 81 directly in the file. Verify must report
            // that address, 81*1024+5 = 0x00014405.
            flash[81 * 1024 + 5] ^= 0x01;
            File.WriteAllBytes(_standIn.FlashPath("enip"), flash);

            _operation.Start();
            Assert.True(device.Connect());
            device.Verify(path);
            device.Reset();

            Assert.Equal($"{Locale.BaseDevice.DataInAddressDifferent1} 0x{81 * 1024 + 5:X8} {Locale.BaseDevice.DataInAddressDifferent2}", _status.Errors.Last());
        }
    }
}
