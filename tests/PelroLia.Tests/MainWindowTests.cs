using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelroLia.Devices;
using PelroLia.Discovery;
using PelroLia.ViewModels;
using PipeProtocol;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    public sealed class MainWindowFixture : IDisposable
    {
        // On the LAN before the window's first scan; the second is a blank unit.
        public readonly StandIn Device = new StandIn(StandIn.Spec(new Enbc(), "w1", 7001, 0x75, "10.77.0.75"),
            StandIn.Spec(new Enip2M(), "blank", 0, 0x76, "10.77.0.76"));
        public readonly StandIn Server = StandIn.FirmwareServer();
        public readonly MainForm Form;
        public readonly FDD AutoDownloaded;

        public MainWindowFixture()
        {
            // The server folder for FDD is frm_fdd; the file's name is the local name the
            // background-download test waits for.
            var dir = Path.Combine(Server.StateDir, "frm_fdd");
            Directory.CreateDirectory(dir);
            // The background-download test watches this instance's Firmwares, so it must be the
            // one the window works with.
            AutoDownloaded = DeviceList.GetAll().OfType<FDD>().Single();
            Mhx.Write(Path.Combine(dir, "frm_fdd_2_0.mhx"), AutoDownloaded.ID, 0x02000000, new System.Collections.Generic.Dictionary<uint, byte[]> { [64 * 1024] = new byte[] { 1, 2, 3 } }, 512, 64);
            // Ticked for download in the options (J9).
            AutoDownloaded.AutoUpdateFirmwareEnabled = true;
            // As Main does before the window is made.
            BindingNotifications.Register();
            Form = new MainForm();
            // Show runs no message loop; Pump runs messages until the window reports Visible or 5
            // seconds pass.
            Form.Show();
            Pump(() => Form.Visible, 5000);
        }

        /// <summary>
        /// Runs the window's messages, as its message loop does, until done or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> done, int ms)
        {
            // Sleeps 10 ms between DoEvents calls and checks done once more after the loop, so a
            // timeout returns false; Pump(() => false, ms) just runs messages for ms milliseconds.
            var timer = Stopwatch.StartNew();
            while (!done() && timer.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>
        /// A control of the main window by name; the discovery panel's own controls are left out.
        /// </summary>
        public T Find<T>(string name) where T : Control
        {
            // Controls.Find with true searches every nested control; matches inside discoveryPanel
            // are dropped, the panel itself is kept, and Single throws unless exactly one remains.
            // Controls inside the panel are reached through its own Controls.Find, as the tests
            // below do.
            var discovery = Form.Controls.Find("discoveryPanel", true).Single();
            return (T)Form.Controls.Find(name, true).Single(x => x == discovery || !discovery.Contains(x));
        }

        /// <summary>
        /// Looks only at second-level menu entries, the drop-down items of each top-level item, and
        /// needs exactly one with the name.
        /// </summary>
        public ToolStripMenuItem Menu(string name) =>
            Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(x => x.DropDownItems.OfType<ToolStripMenuItem>()).Single(x => x.Name == name);

        public void Dispose()
        {
            // The window is closed before the units and the server are stopped.
            Form.Close();
            Form.Dispose();
            Server.Dispose();
            Device.Dispose();
        }
    }

    /// <summary>
    /// The main window under Xvfb: choosing a model (J1), the views (J18), the discovery panel's
    /// tree and panes (J19, J24), setting a serial number (J16), the firmware warning on Update
    /// (J11), a file handed over the pipe (J7), the options (J25) and the background download (J9);
    /// the second start (J7) and remembering the state (J28).
    /// </summary>
    [Collection("program")]
    public class MainWindowTests : IClassFixture<MainWindowFixture>
    {
        readonly MainWindowFixture _f;

        public MainWindowTests(MainWindowFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public void WindowListsSeriesModelsAndTheirInterfaces()
        {
            var series = _f.Find<ComboBox>("seriesComboBox");
            var devices = _f.Find<ComboBox>("devicesComboBox");
            var interfaces = _f.Find<ComboBox>("interfacesComboBox");
            // One combo entry per series from DeviceList.GetSeries.
            Assert.Equal(DeviceList.GetSeries().Count, series.Items.Count);

            // The series is chosen by its key's position, then the Enmv3 instance of that series
            // in the models combo; DoEvents lets the selection fill the interfaces combo.
            series.SelectedIndex = DeviceList.GetSeries().Keys.ToList().IndexOf(Locale.Devices.EnmvGroup);
            var enmv3 = DeviceList.GetSeries()[Locale.Devices.EnmvGroup].OfType<Enmv3>().Single();
            devices.SelectedIndex = devices.Items.IndexOf(enmv3);
            Application.DoEvents();

            // Enmv3 offers USB then Ethernet, so index 1 picks Ethernet and must swap the USB
            // panel for the Ethernet one.
            Assert.Equal(new[] { "USB", "Ethernet" }, interfaces.Items.Cast<object>().Select(x => x.ToString()));
            interfaces.SelectedIndex = 1;
            Application.DoEvents();
            Assert.True(_f.Find<Control>("ethPanel").Visible);
            Assert.False(_f.Find<Control>("usbPanel").Visible);
        }

        [Fact]
        public void ViewsShowTheirPanels()
        {
            // Each view shows its own panels: discovery hides the buttons table, extended shows
            // connectButton, simple hides it and shows autoButton.
            _f.Menu("discoveryViewMenuItem").PerformClick();
            Application.DoEvents();
            Assert.True(_f.Find<Control>("discoveryPanel").Visible);
            Assert.False(_f.Find<Control>("buttonsTablePanel").Visible);

            _f.Menu("extendedViewMenuItem").PerformClick();
            Application.DoEvents();
            Assert.False(_f.Find<Control>("discoveryPanel").Visible);
            Assert.True(_f.Find<Control>("connectButton").Visible);

            _f.Menu("simpleViewMenuItem").PerformClick();
            Application.DoEvents();
            Assert.False(_f.Find<Control>("connectButton").Visible);
            Assert.True(_f.Find<Control>("autoButton").Visible);
        }

        /// <summary>
        /// The stand-in device's node in the discovery panel, in the view of the given menu item.
        /// </summary>
        DiscoveryDeviceNode DeviceNode(string view)
        {
            // The node for serial 7001 is looked for among the children of each top-level node for
            // up to 10 seconds, since it appears only once discovery has found the unit.
            _f.Menu(view).PerformClick();
            var tree = (TreeView)_f.Find<Control>("discoveryPanel").Controls.Find("discoveryTreeView", true).Single();
            DiscoveryDeviceNode node = null;
            Assert.True(MainWindowFixture.Pump(() => (node = tree.Nodes.Cast<TreeNode>().SelectMany(x => x.Nodes.OfType<DiscoveryDeviceNode>())
                .FirstOrDefault(x => x.Item.Value.EthDevice?.SerialNumber == 7001)) != null, 10000));
            // A further 300 ms of messages run before the node is returned and Click reads its
            // Bounds.
            MainWindowFixture.Pump(() => false, 300);
            return node;
        }

        /// <summary>
        /// A press and release of the left button at a point of the node's row, as the window
        /// hands them to the tree.
        /// </summary>
        static void Click(TreeNode node, int x)
        {
            // The point lies x pixels right of the node's left edge, halfway down its row;
            // OnMouseDown and OnMouseUp are protected on Control, so reflection calls them on the
            // tree, and 300 ms of messages follow so the click's effects show.
            var args = new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + x, node.Bounds.Y + node.Bounds.Height / 2, 0);
            foreach (var name in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node.TreeView, new object[] { args });
            MainWindowFixture.Pump(() => false, 300);
        }

        [Fact]
        public void ClickedDeviceNodeShowsItsSettingsPane()
        {
            // With x = 40 the click selects the node, and the pane then shows the Enbc unit's
            // address.
            Click(DeviceNode("discoveryViewMenuItem"), 40);

            // deviceView lies inside discoveryPanel, which Find leaves out, so it is looked up
            // through the panel.
            var pane = _f.Find<Control>("discoveryPanel").Controls.Find("deviceView", true).Single();
            Assert.True(pane.Visible);
            Assert.Equal("10.77.0.75", pane.Controls.Find("ipAddressTextBox", true).Single().Text);
            _f.Menu("simpleViewMenuItem").PerformClick();
        }

        [Fact]
        public void ClickOnANodesCheckboxTicksItForTheBulkUpdate()
        {
            // In the program view, 8 pixels in is the node's checkbox; the second click unticks it
            // so the shared window is left as found.
            var node = DeviceNode("discoveryProgramViewMenuItem");
            Click(node, 8);

            Assert.True(node.Item.ReadyForUpdate);
            Click(node, 8);
            _f.Menu("simpleViewMenuItem").PerformClick();
        }

        /// <summary>
        /// Clicks a button of the window once the running operation lets it be clicked.
        /// </summary>
        void Press(string button)
        {
            // Waits up to 10 seconds for the button to be enabled, as a running operation disables
            // it, then clicks it.
            var control = _f.Find<Button>(button);
            Assert.True(MainWindowFixture.Pump(() => control.Enabled, 10000));
            control.PerformClick();
        }

        /// <summary>
        /// Chooses the ENIP-2 model and its Ethernet link in the window.
        /// </summary>
        void SelectEnip2MOnEthernet()
        {
            var model = DeviceList.GetAll().OfType<Enip2M>().Single();
            // The series is chosen by the model's GroupName and the interface by its text, not by
            // a fixed index.
            _f.Find<ComboBox>("seriesComboBox").SelectedIndex = DeviceList.GetSeries().Keys.ToList().IndexOf(model.GroupName);
            var devices = _f.Find<ComboBox>("devicesComboBox");
            devices.SelectedIndex = devices.Items.IndexOf(model);
            var interfaces = _f.Find<ComboBox>("interfacesComboBox");
            interfaces.SelectedIndex = interfaces.Items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf("Ethernet");
        }

        [Fact]
        public void SerialIsSetOnceOnABlankUnit()
        {
            SelectEnip2MOnEthernet();
            // An emptied host takes the first unit that the refreshed list finds: the blank one.
            var host = _f.Find<ComboBox>("hostComboBox");
            host.Text = "";
            Press("updateEthButton");
            // Waits up to 10 seconds for the refresh to put the blank unit's address in the host
            // box.
            Assert.True(MainWindowFixture.Pump(() => host.Text == "10.77.0.76", 10000));
            _f.Menu("extendedViewMenuItem").PerformClick();
            var set = _f.Find<Button>("setSerialButton");

            // Connecting to the blank unit in the extended view makes setSerialButton visible.
            Press("connectButton");
            Assert.True(MainWindowFixture.Pump(() => set.Visible, 10000));
            // Drawn and clicked on the window's own thread.
            Assert.False(set.InvokeRequired);
            // 777 is written to the unit and read back from the StandIn state under serial.
            _f.Find<NumericUpDown>("setSerialNumericUpDown").Value = 777;
            set.PerformClick();
            Assert.True(MainWindowFixture.Pump(() => _f.Device.State("blank")["serial"] == "777", 10000));

            // After reset and a second connect the unit has a serial, so the button stays hidden
            // while the numeric box still shows 777; the last reset and the wait on connectButton
            // let the operation end before the view is put back.
            Press("resetButton");
            Press("connectButton");
            var reset = _f.Find<Button>("resetButton");
            Assert.True(MainWindowFixture.Pump(() => reset.Enabled, 10000));
            Assert.False(set.Visible);
            Assert.Equal(777, _f.Find<NumericUpDown>("setSerialNumericUpDown").Value);
            Press("resetButton");
            Assert.True(MainWindowFixture.Pump(() => _f.Find<Button>("connectButton").Enabled, 10000));
            _f.Menu("simpleViewMenuItem").PerformClick();
        }

        [Fact]
        public void KeyDialogsPasteFollowsTheClipboardAndStoresTheKey()
        {
            SelectEnip2MOnEthernet();
            _f.Find<ComboBox>("hostComboBox").Text = "10.77.0.76";
            // The test expects paste enabled for these 32 hex digits and disabled for the 30 left
            // after dropping two; the clipboard starts as no key, so only a key copied while the
            // dialog is open can enable it.
            const string key = "00112233445566778899AABBCCDDEEFF";
            bool enabled = false, disabled = false;
            var selected = -1;
            // The timer ticks inside the dialog's modal loop; Pump there runs the dialog's
            // messages while the paste button's state is watched for up to 5 seconds each time.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<EnterKeyForm>().FirstOrDefault();
                if (dialog == null) return;
                timer.Stop();
                var paste = (Button)dialog.Controls.Find("pasteButton", true).Single();
                // Copied while the dialog is open, as from another program.
                Clipboard.SetText(key);
                enabled = MainWindowFixture.Pump(() => paste.Enabled, 5000);
                paste.PerformClick();
                // The coloured key is not left selected, where the next key would replace it.
                selected = ((RichTextBox)dialog.Controls.Find("keyTextBox", true).Single()).SelectionLength;
                Clipboard.SetText(key.Substring(2));
                disabled = MainWindowFixture.Pump(() => !paste.Enabled, 5000);
                var ok = (Button)dialog.Controls.Find("okButton", true).Single();
                // If OK is not enabled the dialog is just closed, so the test still ends and the
                // stored-key assert reports the failure.
                if (ok.Enabled) ok.PerformClick(); else dialog.Close();
            };
            Clipboard.SetText("no key");
            timer.Start();

            Press("enterActivationKeyButton");

            // The timer stops only once the dialog was seen, and the button is enabled again once
            // the key operation ends.
            Assert.True(MainWindowFixture.Pump(() => !timer.Enabled && _f.Find<Button>("enterActivationKeyButton").Enabled, 10000));
            Assert.True(enabled);
            Assert.Equal(0, selected);
            Assert.True(disabled);
            // The pasted key reached the blank unit, read from its StandIn state under key.
            Assert.Equal(key, _f.Device.State("blank")["key"]);
        }

        [Fact]
        public void WarningFileBesideTheFirmwareIsShownOnUpdate()
        {
            var model = DeviceList.GetAll().OfType<Enkm3>().Single();
            var dir = Mhx.TempDir();
            var path = Mhx.Write(Path.Combine(dir, "warned.mhx"), model.ID, 0x01000000, new System.Collections.Generic.Dictionary<uint, byte[]>(), 512, 64);
            // The warning is read from the file named after the firmware with _warning.txt; of
            // these four lines the test expects only the two after the blank line, with the
            // asterisks removed and each line ended by \n.
            File.WriteAllLines(Path.Combine(dir, "warned_warning.txt"), new[] { "Только для ревизии B.", "", "For revision B boards only.", "Read *notes.pdf* first." });
            // PipeWorker.Send hands the path to the running window, which selects the file's
            // model.
            Assert.True(PipeWorker.Send(path));
            Assert.True(MainWindowFixture.Pump(() => _f.Find<ComboBox>("devicesComboBox").SelectedItem == model, 5000));
            string shown = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var warning = Application.OpenForms.OfType<FirmwareWarningForm>().FirstOrDefault();
                if (warning == null) return;
                timer.Stop();
                // The text is read before Cancel closes the warning, after which Press returns.
                shown = warning.Controls.Find("warningBox", true).Single().Text;
                ((Button)warning.Controls.Find("cancelButton", true).Single()).PerformClick();
            };
            timer.Start();

            Press("autoButton");

            Assert.Equal("For revision B boards only.\nRead notes.pdf first.\n", shown);
        }

        [Fact]
        public void FileHandedOverDuringAnOperationIsDropped()
        {
            var model = DeviceList.GetAll().OfType<FDD>().Single();
            var path = Mhx.Write(Path.Combine(Mhx.TempDir(), "fdd.mhx"), model.ID, 0x01000000, new System.Collections.Generic.Dictionary<uint, byte[]>(), 512, 64);
            // Choosing Enip2M first means FDD is not selected, so an unchanged combo shows the
            // handed file was dropped.
            SelectEnip2MOnEthernet();
            // Nothing answers there, so connecting takes its time.
            _f.Find<ComboBox>("hostComboBox").Text = "10.77.0.99";
            _f.Menu("extendedViewMenuItem").PerformClick();
            // The connect attempt keeps BootloaderStatus.Wait set, which the next assert checks
            // straight away.
            Press("connectButton");

            Assert.True(BootloaderStatus.Wait);
            Assert.True(PipeWorker.Send(path));
            // Send itself succeeds during the operation; 500 ms of messages give the pipe time to
            // deliver before the combo is read.
            MainWindowFixture.Pump(() => false, 500);
            var during = _f.Find<ComboBox>("devicesComboBox").SelectedItem;
            Assert.True(MainWindowFixture.Pump(() => !BootloaderStatus.Wait, 20000));
            Assert.NotSame(model, during);

            // Once the operation has ended, the same file does select FDD.
            Assert.True(PipeWorker.Send(path));
            Assert.True(MainWindowFixture.Pump(() => _f.Find<ComboBox>("devicesComboBox").SelectedItem == model, 5000));
            _f.Menu("simpleViewMenuItem").PerformClick();
        }

        [Fact]
        public void SecondStartHandsItsFileToTheRunningWindow()
        {
            var model = DeviceList.GetAll().OfType<Enmv1W>().Single();
            var path = Mhx.Write(Path.Combine(Mhx.TempDir(), "enmv.mhx"), model.ID, 0x01000000, new System.Collections.Generic.Dictionary<uint, byte[]>(), 512, 64);

            // The program started again with the file, as a user does.
            var second = Process.Start(new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, $"\"{typeof(State).Assembly.Location}\" \"{path}\"") { UseShellExecute = false });
            // The running process's executable is started with the program assembly and the file
            // path as arguments, and must exit within 10 seconds after handing its file to this
            // window.
            Assert.True(second.WaitForExit(10000));

            Assert.True(MainWindowFixture.Pump(() => _f.Find<ComboBox>("devicesComboBox").SelectedItem == model, 5000));
            Assert.Equal(Locale.Devices.EnmvGroup, _f.Find<ComboBox>("seriesComboBox").Text);
            // The handed file is put first in the model's Firmwares.
            Assert.Equal(path, model.Firmwares.First());
        }

        [Fact]
        public void OptionsOkWritesTheSettings()
        {
            State.Current.SkipVerify = false;
            // The timer answers the options dialog inside its modal loop, ticking skipVerify and
            // pressing OK, so PerformClick on the menu item returns after the dialog closes and
            // the setting can be checked.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var options = Application.OpenForms.OfType<ParametersForm>().FirstOrDefault();
                if (options == null) return;
                timer.Stop();
                ((CheckBox)options.Controls.Find("skipVerify", true).Single()).Checked = true;
                ((Button)options.Controls.Find("okButton", true).Single()).PerformClick();
            };
            timer.Start();

            _f.Menu("parametersMenuItem").PerformClick();

            Assert.True(State.Current.SkipVerify);
            // Reset so later tests see the default again.
            State.Current.SkipVerify = false;
        }

        [Fact]
        public void TickedModelGetsItsNewestFirmwareInTheBackground()
        {
            // The fixture's FDD was ticked for download and the server holds frm_fdd_2_0.mhx, so
            // the window fetches it with no action; this waits up to 20 seconds.
            var expected = Path.Combine(PathManager.FirmwareDirectory, "frm_fdd_2_0.mhx");
            Assert.True(MainWindowFixture.Pump(() => _f.AutoDownloaded.Firmwares.Contains(expected), 20000));
            Assert.True(File.Exists(expected));
        }

        [Fact]
        public void StateIsKeptForTheNextStart()
        {
            // The first model seeds the window's lists before the state is restored.
            var model = DeviceList.GetAll().First();
            var path = Mhx.Write(Path.Combine(Mhx.TempDir(), "kept.mhx"), model.ID, 0x01000000, new System.Collections.Generic.Dictionary<uint, byte[]>(), model.HexSize, model.HexProtect);
            // A separate MainViewModel on a new Form, not the fixture's window, saves and reloads
            // the state.
            var form = new Form();
            var first = new MainViewModel(new RecordingStatus(), new Operation(), new ButtonsEnabledViewModel(form), form);
            // Opening the file selects the first model; the extended view is then set and
            // SaveState writes both.
            first.OpenMeter(path, true);
            first.UpdateViewState(ViewState.Extended);
            first.SaveState();

            var saved = State.Load();
            Assert.Equal((int)ViewState.Extended, saved.ViewId);
            // MetersList holds one path per line; splitting on CR and LF may give empty entries,
            // but the first entry is the saved path.
            Assert.Equal(path, saved.DevicesState[model.ID].MetersList.Split('\r', '\n').First());

            // A new start's model knows no files yet.
            model.Firmwares.Clear();
            // The new view model rebuilds from State: the same model instance is selected, the
            // saved path is its chosen file and the view is extended again.
            var next = new MainViewModel(new RecordingStatus(), new Operation(), new ButtonsEnabledViewModel(form), form);
            Assert.Same(model, next.Devices.SelectedItem);
            Assert.Equal(path, next.Firmwares.SelectedItem.FullPath);
            Assert.Equal(ViewState.Extended, next.ViewState);
        }
    }
}
