/*
 * Checks fetching firmware from the firmware server, both from a device's firmware list and inside
 * Bootloader.Auto before an update. DownloadFixture serves one file per model, for FDD and Enip2M
 * only, each holding ServerImage at version 0x01020000. It also runs an Enip2M unit whose flash
 * the last test reads. Each test builds a FirmwaresListViewModel over the device, and either
 * selects its last item, the download entry, and polls BootloaderStatus.Wait, or calls
 * Bootloader.Auto directly. State.Current is shared by the program collection, so each flag a test
 * sets is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PelroLia.Devices;
using PelroLia.Interfaces;
using PelroLia.ViewModels;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    public sealed class DownloadFixture : IDisposable
    {
        public readonly StandIn Server = StandIn.FirmwareServer();
        public readonly StandIn Devices = new StandIn(StandIn.Spec(new Enip2M(), "enip", 7001, 0x71, "10.77.0.81"));

        /// <summary>
        /// One block at address 64 KiB of 2000 bytes, byte i being the low eight bits of i ^ 0x5A,
        /// so i = 1 gives 0x5B; the last test compares the flashed bytes with it.
        /// </summary>
        public static readonly Dictionary<uint, byte[]> ServerImage = new Dictionary<uint, byte[]>
        {
            [64 * 1024] = Enumerable.Range(0, 2000).Select(i => (byte)(i ^ 0x5A)).ToArray(),
        };

        public DownloadFixture()
        {
            foreach (var device in new BaseDevice[] { new FDD(), new Enip2M() })
            {
                // Each model's file goes in a folder named by its FirmwareServerName under the
                // server's StateDir; the first test expects the local copy under the lower-case
                // name frm_fdd_1_2.mhx.
                var dir = Path.Combine(Server.StateDir, device.FirmwareServerName);
                Directory.CreateDirectory(dir);
                Mhx.Write(Path.Combine(dir, $"{device.FirmwareServerName}_1_2.MHX"), device.ID, 0x01020000, ServerImage, device.HexSize, device.HexProtect);
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            Devices.Dispose();
        }
    }

    /// <summary>
    /// Downloading the newest firmware from the list (J8) and before an update (J10), against
    /// the firmware server stand-in.
    /// </summary>
    [Collection("program")]
    public class DownloadTests : IClassFixture<DownloadFixture>
    {
        readonly DownloadFixture _f;
        readonly RecordingStatus _status = new RecordingStatus();
        readonly Operation _operation = new Operation();

        public DownloadTests(DownloadFixture fixture)
        {
            _f = fixture;
            // xUnit builds a new class instance for each test, so this constructor resets the
            // shared flag and points the static interfaces at this test's RecordingStatus and
            // Operation, which is where the asserted messages come from.
            State.Current.DownloadFirmwareAlways = false;
            BootInterfaceBase.InitStaticInterfaces(_status, _operation);
        }

        FirmwaresListViewModel List(BaseDevice device) => new FirmwaresListViewModel(_status, _operation, new DirectInvoke()) { Device = device };

        /// <summary>
        /// Picks the download item, as the user does, and waits for the download to end.
        /// </summary>
        static void Download(FirmwaresListViewModel list)
        {
            // The download item is the list's last entry, as the first test asserts; setting the
            // index starts the download.
            list.SelectedIndex = list.Count - 1;
            // Polls BootloaderStatus.Wait every 20 ms for at most 20 seconds; the assert fails if
            // the download is still running then.
            var timer = Stopwatch.StartNew();
            while (BootloaderStatus.Wait && timer.ElapsedMilliseconds < 20000) Thread.Sleep(20);
            Assert.False(BootloaderStatus.Wait);
        }

        /// <summary>
        /// Writes a local file in PathManager.FirmwareDirectory with the server's image and only
        /// the version changed, and returns its path.
        /// </summary>
        string Local(BaseDevice device, uint version, string name)
        {
            return Mhx.Write(Path.Combine(PathManager.FirmwareDirectory, name), device.ID, version, DownloadFixture.ServerImage, device.HexSize, device.HexProtect);
        }

        [Fact]
        public void DownloadPutsTheServersFileFirstAndSelectsIt()
        {
            var device = new FDD();
            var list = List(device);
            Assert.True(list.List.Last().IsDownloadItem);

            Download(list);

            // After the download the file is both selected in the list and first in
            // device.Firmwares, and the status message names the server.
            var path = Path.Combine(PathManager.FirmwareDirectory, "frm_fdd_1_2.mhx");
            Assert.True(File.Exists(path));
            Assert.Equal(path, list.SelectedItem.FullPath);
            Assert.Equal(path, device.Firmwares.First());
            Assert.Contains(string.Format(Locale.Update.DownloadComplete, State.GetFirmwareServerName()), _status.Messages);
        }

        [Fact]
        public void NewerLocalFileOrUnknownModelDownloadsNothing()
        {
            var device = new FDD();
            var newer = Local(device, 0x01030000, "newer.mhx");
            device.Firmwares.Add(newer);
            var list = List(device);
            Download(list);
            Assert.Equal(Locale.Update.UpdateNotNeeded, _status.Messages.Last());
            Assert.Equal(newer, list.SelectedItem.FullPath);

            // The fixture wrote no folder for Enmi3, so the server answers 404 and the list falls
            // back to its null item with no file added.
            var unknown = new Enmi3();
            list = List(unknown);
            Download(list);
            Assert.Equal(string.Format(Locale.Update.Server404Error, State.GetFirmwareServerName()), _status.Errors.Last());
            Assert.True(list.SelectedItem.IsNullItem);
            Assert.Empty(unknown.Firmwares);
        }

        [Fact]
        public void UpdateTakesTheNewerLocalFileWhenTheUserSaysYes()
        {
            // Makes Auto compare the local files with the server's before updating.
            State.Current.CheckFirmwareBeforeAuto = true;
            try
            {
                var device = new Enip2M();
                device.Firmwares.Add(Local(device, 0x01000000, "older.mhx"));
                // The same version as the server's.
                var newer = Local(device, 0x01020000, "same.mhx");
                device.Firmwares.Add(newer);
                var list = List(device);
                // Auto connects over Ethernet to the Enip2M unit the fixture runs at this address.
                BootInterfaceBase.Eth.Host = "10.77.0.81";
                device.SetInterface(BootInterfaceBase.Eth);
                _operation.Start();
                // A WinForms timer ticks only while messages are pumped, here by the question's
                // modal loop inside Auto; it finds the message box by type name and clicks the
                // button whose text, with the & mnemonic mark stripped, is Yes.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var question = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(x => x.GetType().Name == "MessageBoxForm");
                    if (question == null) return;
                    timer.Stop();
                    question.Controls.OfType<System.Windows.Forms.Button>().Single(x => x.Text.Replace("&", "") == "Yes").PerformClick();
                };
                timer.Start();

                Bootloader.Auto(device, list);

                // A stopped timer proves the question was shown and answered.
                Assert.False(timer.Enabled);
                // The chosen file is same.mhx, the highest of the local versions, not older.mhx.
                Assert.Equal(newer, list.FirmwarePath);
                Assert.Equal(Locale.MainForm.SuccessAllOperations, _status.Messages.Last());
            }
            finally
            {
                State.Current.CheckFirmwareBeforeAuto = false;
            }
        }

        [Fact]
        public void UpdateFetchesTheNewerFirmwareFirstWhenAsked()
        {
            State.Current.CheckFirmwareBeforeAuto = true;
            // With both flags set Auto downloads the server's newer file instead of asking about
            // the local one.
            State.Current.DownloadFirmwareBeforeAuto = true;
            try
            {
                var device = new Enip2M();
                device.Firmwares.Add(Local(device, 0x01000000, "old.mhx"));
                var list = List(device);
                BootInterfaceBase.Eth.Host = "10.77.0.81";
                device.SetInterface(BootInterfaceBase.Eth);
                _operation.Start();

                Bootloader.Auto(device, list);

                Assert.Equal(Locale.MainForm.SuccessAllOperations, _status.Messages.Last());
                Assert.EndsWith("frm_enip2m_1_2.mhx", list.FirmwarePath);
                // The 2000 bytes at 64 KiB of the unit's flash must equal the server image,
                // showing the downloaded file was the one written.
                var flash = File.ReadAllBytes(_f.Devices.FlashPath("enip"));
                Assert.Equal(DownloadFixture.ServerImage[64 * 1024], flash.Skip(64 * 1024).Take(2000));
            }
            finally
            {
                State.Current.CheckFirmwareBeforeAuto = false;
                State.Current.DownloadFirmwareBeforeAuto = false;
            }
        }
    }
}
