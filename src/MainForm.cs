/*
 * Builds the main window, creates the shared status, operation and button-state objects and the
 * view models, and binds every control's list, selection, text, enabled and visible state to those
 * view models. Button and menu clicks are forwarded to the view models. The bindings then reflect
 * the resulting state back into the controls. File paths reach MainViewModel.OpenMeter from two
 * sources: a pipe notification and a shell drag-and-drop. Both are gated by the static
 * BootloaderStatus flags. Window messages go to Hid for device notifications, and a parameters
 * dialog reads and writes State.Current, restarting the application when the language changes.
 */
namespace PelroLia
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Security.Cryptography;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using RenraZo.Usb;
	using PelroLia.Devices;
	using PipeProtocol;
	using PelroLia.ViewModels;
	using PelroLia.Interfaces;
	using PelroLia.Common;
	using PelroLia.Discovery;
	using PelroLia.Forms;

	/// <summary>
	/// Owns no device logic itself; every command goes through MainViewModel or one of the
	/// interface view models it exposes, and control state comes back only through data bindings.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Single status object shared with StaticStatus, BootInterfaceBase and MainViewModel; its
		/// Message, ErrorMessage and Progress drive the status strip.
		/// </summary>
		private readonly StatusViewModel _status;
		private readonly MainViewModel _mainVM;

		private readonly SeriesListViewModel _seriesList;
		private readonly DeviceListViewModel _deviceList;
		private readonly InterfaceListViewModel _interfaceList;
		private readonly UsbInterfaceViewModel _usbInterfaceVM;
		private readonly EthInterfaceViewModel _ethInterfaceVM;
		private readonly ComInterfaceViewModel _comInterfaceVM;
		private readonly PasswordViewModel _passwordVM;
		private readonly FirmwaresListViewModel _firmwares;
		private readonly SetSerialViewModel _setSerial;
		private readonly ButtonsEnabledViewModel _buttonsEnabled;

		/// <summary>
		/// One Operation instance handed to StaticStatus, BootInterfaceBase and MainViewModel, so
		/// they all observe the same running operation.
		/// </summary>
		private readonly Operation _operation;

		private IContainer components;
		private ComboBox interfacesComboBox;
		private Label interfaceLabel;
		private ComboBox devicesComboBox;
		private Label deviceLabel;
		private TableLayoutPanel usbPanel;
		private SolvoZa.Forms.FlatButton updateUsbButton;
		private TableLayoutPanel comPanel;
		private TableLayoutPanel ethPanel;
		private ComboBox usbDevicesComboBox;
		private Label usbDeviceLabel;
		private Button connectButton;
		private SolvoZa.Forms.FlatButton openFirmwareButton;
		private Label firmwareLabel;
		private ComboBox firmwareComboBox;
		private Button eraseButton;
		private Button resetButton;
		private Button cancelButton;
		private Button verifyButton;
		private Button programButton;
		private Button autoButton;
		private SolvoZa.Forms.FlatButton updateEthButton;
		private HostComboBox hostComboBox;
		private Label hostLabel;
		private TableLayoutPanel devicesManagerPanel;
		private MenuStrip mainMenuStrip;
		private ToolStripMenuItem fileMenuItem;
		private CheckBox blockUsbCheckBox;
		private Label ethSnLabel;
		private SolvoZa.Forms.NumericUpDown ethSnNumericUpDown;
		private CheckBox ethSnConnectionCheckBox;
		private ToolStripMenuItem viewMenuItem;
		private BindableToolStripMenuItem simpleViewMenuItem;
		private BindableToolStripMenuItem extendedViewMenuItem;
		private BindableToolStripMenuItem helpMenuItem;
		private ToolStripMenuItem aboutMenuItem;
		private TableLayoutPanel setSerialPanel;
		private Button setSerialButton;
		private SolvoZa.Forms.NumericUpDown setSerialNumericUpDown;
		private Label setSerialNameLabel;
		private Panel statusPanel;
		private ProgressBar progressBar;
		private Label statusLabel;
		private TableLayoutPanel firmwarePanel;
		private ComboBox serialPortComboBox;
		private Label serialPortNameLabel;
		private BindingSource localeSource;
		private Label serialBaudrateLabel;
		private ComboBox serialBaudrateComboBox;
		private SolvoZa.Forms.FlatButton updateComButton;
		private Label serialAddressLabel;
		private SolvoZa.Forms.NumericUpDown serialAddressNumbericUpDown;
		private ComboBox seriesComboBox;
		private Label seriesLabel;
		private Label exceptionLabel;
		private TableLayoutPanel passwordPanel;
		private Label passwordLabel;
		private Button resetCfgButton;
		private TableLayoutPanel buttonsTablePanel;
		private BindableToolStripMenuItem openMenuItem;
		private ToolStripMenuItem exitMenuItem;
		private BindableToolStripMenuItem toolsMenuItem;
		private BindableToolStripMenuItem resetCfgMenuItem;
		private BindableToolStripMenuItem enterActivationKeyMenuItem;
		private BindableToolStripMenuItem getMeterMenuItem;
		private BindableToolStripMenuItem parametersMenuItem;
		private Label firmwareStatusLabel;
		private Panel hostPanel;
		private Button enterActivationKeyButton;
		private BindableToolStripMenuItem discoveryViewMenuItem;
		private DiscoveryPanelView discoveryPanel;
		private PasswordTextBox passwordBox;
		private ToolStripSeparator toolStripSeparator1;
		private Panel connectionPanel;
		private BindableToolStripMenuItem discoveryProgramViewMenuItem;

		/// <summary>
		/// Order matters: the shared objects must exist before StaticStatus.Init and
		/// BootInterfaceBase.InitStaticInterfaces receive them, and the view models must exist
		/// before FillBindings and the click handlers refer to them.
		/// </summary>
		public MainForm()
		{
			_operation = new Operation();
			_status = new StatusViewModel(this);
			_buttonsEnabled = new ButtonsEnabledViewModel(this);
			
			Common.StaticStatus.Init(_status, _operation, _buttonsEnabled);
			
			InitializeComponent();

			mainMenuStrip.Renderer = new MenuRenderer();

			// At run time the designer images are replaced by DPI-dependent ones; in the designer
			// the images set in InitializeComponent stay.
			if (!DesignMode)
			{
				var sync_alt = SolvoZa.Forms.Dpi.GetImage(Properties.Resources.sync_alt, Properties.Resources.sync_alt_large);
				updateComButton.Image = sync_alt;
				updateEthButton.Image = sync_alt;
				updateUsbButton.Image = sync_alt;
				openFirmwareButton.Image = SolvoZa.Forms.Dpi.GetImage(Properties.Resources.folder_open, Properties.Resources.folder_open_large);
			}

			// The USB, Ethernet and COM panels sit inside connectionPanel, so only the tallest is
			// counted; the buttons panel is counted twice. Example: menu 24, devices 90,
			// connection max(60, 80, 90) = 90, password 30, firmware 50, serial 30, buttons 2*35 =
			// 70, status 25 gives 409.
			int minHeight = mainMenuStrip.Height + devicesManagerPanel.Height +
							Math.Max(Math.Max(usbPanel.Height, ethPanel.Height), comPanel.Height) +
							passwordPanel.Height + firmwarePanel.Height + setSerialPanel.Height + (buttonsTablePanel.Height * 2) + statusPanel.Height;

			// The current width becomes the minimum width, so the window can only grow sideways,
			// while its height starts at the computed minimum.
			MinimumSize = new Size(Width, minHeight);
			Height = minHeight;

			// The discovery panel is told the minimum size and the combined height of the status
			// strip and menu, which are outside its own area.
			discoveryPanel.Init(MinimumSize, statusPanel.Height + mainMenuStrip.Height);

			BootInterfaceBase.InitStaticInterfaces(_status, _operation);

			_mainVM = new MainViewModel(_status, _operation, _buttonsEnabled, this);

			// These references are cached so that the bindings and click handlers below need not
			// reach through _mainVM each time.
			_seriesList = _mainVM.Series;
			_deviceList = _mainVM.Devices;
			_interfaceList = _mainVM.Interfaces;

			_usbInterfaceVM = _interfaceList.UsbInterface;
			_ethInterfaceVM = _interfaceList.EthInterface;
			_comInterfaceVM = _interfaceList.ComInterface;

			_passwordVM = _mainVM.Password;

			_firmwares = _mainVM.Firmwares;

			_setSerial = _mainVM.SetSerialSelector;

			// InitializeComponent set the data source to the locale type only so the designer
			// bindings resolve; assigning the actual locale object here makes every bound label
			// and button show its text.
			localeSource.DataSource = LocaleBase.Locale.MainForm;
			
			// The four view menu items switch MainViewModel's view state; their Checked marks
			// follow from the bindings in FillViewBindings.
			simpleViewMenuItem.Click += (s, e) => _mainVM.UpdateViewState(ViewState.Simple);
			extendedViewMenuItem.Click += (s, e) => _mainVM.UpdateViewState(ViewState.Extended);
			discoveryViewMenuItem.Click += (s, e) => _mainVM.UpdateViewState(ViewState.Discovery);
			discoveryProgramViewMenuItem.Click += (s, e) => _mainVM.UpdateViewState(ViewState.DiscoveryProgram);

			parametersMenuItem.Click += ChangeParameters;
			openMenuItem.Click += (s, e) => _firmwares.OpenMeter();
			exitMenuItem.Click += (s, e) => Close();
			autoButton.Click += (s, e) => _mainVM.Auto();
			resetCfgButton.Click += (s, e) => _mainVM.ResetCfg();
			resetCfgMenuItem.Click += (s, e) => _mainVM.ResetCfg();
			enterActivationKeyMenuItem.Click += (s, e) => _mainVM.EnterActivationKeyAuto();
			enterActivationKeyButton.Click += (s, e) => _mainVM.EnterActivationKeyAuto();
			cancelButton.Click += (s, e) => _mainVM.Cancel();
			connectButton.Click += (s, e) => _mainVM.Connect();
			resetButton.Click += (s, e) => _mainVM.Reset();
			eraseButton.Click += (s, e) => _mainVM.Erase();
			programButton.Click += (s, e) => _mainVM.Programm();
			verifyButton.Click += (s, e) => _mainVM.Verify();	
			setSerialButton.Click += (s, e) => _mainVM.SetSerial();
			getMeterMenuItem.Click += (s, e) => _mainVM.GetMeter();
			updateUsbButton.Click += (s, e) => _usbInterfaceVM.UpdateDevices();
			updateEthButton.Click += (s, e) => _ethInterfaceVM.UpdateDeviceList(false);
			updateComButton.Click += (s, e) => _comInterfaceVM.UpdatePorts();

			// Menu items are not bound to localeSource, so their texts are set directly.
			SetLocale();

			// Registers the window for device notifications, which later arrive in WndProc and are
			// passed to Hid.WndProc.
			Hid.RegisterDeviceNotification(this);
			discoveryPanel.Init(_mainVM.Discovery);
			// The handler is attached before FillEnableButtonsBindings binds
			// connectionPanel.Enabled, so changes driven by that binding reach it.
			connectionPanel.EnabledChanged += ConnectionPanelEnabledChanged;
			FillBindings();
			FillEnableButtonsBindings();
			FillViewBindings();
		}

		/// <summary>
		/// When the connect command becomes available again, all three interface view models are
		/// re-enabled; when it becomes unavailable, nothing here is changed.
		/// </summary>
		private void ConnectionPanelEnabledChanged(object sender, EventArgs e)
		{
			if (_buttonsEnabled.ConnectButtonEnabled)
			{
				_usbInterfaceVM.IsEnabled = true;
				_ethInterfaceVM.IsEnabled = true;
				_comInterfaceVM.IsEnabled = true;
			}
		}

		/// <summary>
		/// Binds selectors and inputs to their view models: each combo box gets its list as
		/// DataSource plus a selected-index binding, and panels get visible or enabled bindings
		/// from the view model that owns them.
		/// </summary>
		private void FillBindings()
		{
			seriesComboBox.DataSource = _seriesList.List;
			seriesComboBox.AddBinding(_seriesList.CreateSelectedIndexBinding());
			seriesComboBox.DisplayMember = "Name";
		
			devicesComboBox.DataSource = _deviceList.List;
			devicesComboBox.AddBinding(_deviceList.CreateSelectedIndexBinding());
			devicesComboBox.AddBinding(_deviceList.CreateVisibleBinding(true));
			deviceLabel.AddBinding(_deviceList.CreateVisibleBinding(true));
			devicesComboBox.DisplayMember = "Name";

			interfacesComboBox.DataSource = _interfaceList.List;
			interfacesComboBox.AddBinding(_interfaceList.CreateSelectedIndexBinding());
			interfacesComboBox.DisplayMember = "Name";
		
			hostComboBox.DataSource = _ethInterfaceVM.List;
			// The host box is bound by Text rather than selected index, so a host typed by the
			// user is stored as well as one picked from the list.
			hostComboBox.AddBinding(_ethInterfaceVM.CreateTextBinding("Host"));
			ethPanel.AddBinding(_ethInterfaceVM.CreateVisibleBinding(true));
			ethPanel.AddBinding(_ethInterfaceVM.CreateEnabledBinding(true));
			ethSnConnectionCheckBox.AddBinding(_ethInterfaceVM.CreateBinding("Checked", "ConnectionFromSN"));
			ethSnNumericUpDown.AddBinding(_ethInterfaceVM.CreateBinding("Value", "SerialNumber"));
			ethSnNumericUpDown.AddBinding(_ethInterfaceVM.CreateEnabledBinding("SerialNumberEnabled", true));
		
			usbDevicesComboBox.DataSource = _usbInterfaceVM.List;
			usbDevicesComboBox.AddBinding(_usbInterfaceVM.CreateSelectedIndexBinding());
			usbPanel.AddBinding(_usbInterfaceVM.CreateEnabledBinding(true));
			usbPanel.AddBinding(_usbInterfaceVM.CreateVisibleBinding(true));

			blockUsbCheckBox.AddBinding(_usbInterfaceVM.CreateBinding("Checked", "BlockUsb")); 

			serialPortComboBox.DataSource = _comInterfaceVM.Port.List;
			serialPortComboBox.AddBinding(_comInterfaceVM.Port.CreateSelectedIndexBinding());
			serialBaudrateComboBox.DataSource = _comInterfaceVM.BaudRate.List;
			serialBaudrateComboBox.AddBinding(_comInterfaceVM.BaudRate.CreateSelectedIndexBinding());
			serialAddressNumbericUpDown.AddBinding(_comInterfaceVM.CreateBinding("Value", "Address"));
			comPanel.AddBinding(_comInterfaceVM.CreateVisibleBinding(true));

			passwordBox.AddBinding(_passwordVM.CreateTextBinding("Password"));
			passwordPanel.AddBinding(_passwordVM.CreateVisibleBinding(true));

			// The error label shows only while ErrorMessageVisible is true; clicking it asks the
			// status model to hide the message.
			exceptionLabel.AddBinding(_status.CreateVisibleBinding("ErrorMessageVisible", true));
			exceptionLabel.AddBinding(_status.CreateTextBinding("ErrorMessage"));

			statusLabel.AddBinding(_status.CreateTextBinding("Message"));

			exceptionLabel.Click += (s, e) => _status.HideExceptionMessage();

			// Progress lives in a separate object, so it gets its own BindingSource instead of
			// binding through _status.
			var progressBindingSource = new BindingSource { DataSource = _status.Progress };
			progressBar.AddBinding(progressBindingSource.CreateBinding("Value", "ProgressValue", true, null, false));

			firmwarePanel.AddBinding(_firmwares.CreateVisibleBinding(true));

			firmwareComboBox.DataSource = _firmwares.List;
			firmwareComboBox.AddBinding(_firmwares.CreateSelectedIndexBinding());
			firmwareComboBox.DisplayMember = "DisplayName";

			firmwareStatusLabel.AddBinding(_firmwares.CreateTextBinding("VersionText"));
			firmwareStatusLabel.AddBinding(_firmwares.CreateBinding("ForeColor", "VersionColor"));

			openFirmwareButton.Click += (s, e) => _firmwares.OpenMeter();
			
			setSerialNumericUpDown.AddBinding(_setSerial.CreateBinding("Value", "SerialNumber"));
		}

		/// <summary>
		/// Enabled state of every command comes from ButtonsEnabledViewModel; some controls also
		/// get a Visible binding in FillViewBindings, so both must allow a control to appear.
		/// </summary>
		private void FillEnableButtonsBindings()
		{
			autoButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("AutoButtonEnabled", true));
			connectButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("ConnectButtonEnabled", true));
			simpleViewMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("ChangeViewEnabled", true));
			extendedViewMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("ChangeViewEnabled", true));
			discoveryViewMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("ChangeViewEnabled", true));
			discoveryProgramViewMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("ChangeViewEnabled", true));
			passwordPanel.AddBinding(_buttonsEnabled.CreateEnabledBinding("PasswordEnabled", true));
			resetButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("ResetButtonEnabled", true));
			eraseButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("EraseButtonEnabled", true));
			programButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("ProgramButtonEnabled", true));
			verifyButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("VerifyButtonEnabled", true));
			getMeterMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("GetMeterEnabled", true));
			enterActivationKeyMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("EnterActivationKeyEnabled", true));
			enterActivationKeyButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("EnterActivationKeyEnabled", true));
			resetCfgButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("ResetCfgEnabled", true));
			resetCfgMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("ResetCfgEnabled", true));
			cancelButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("CancelButtonEnabled", true));
			openFirmwareButton.AddBinding(_buttonsEnabled.CreateEnabledBinding("OpenFirmwareEnabled", true));
			openMenuItem.AddBinding(_buttonsEnabled.CreateEnabledBinding("OpenFirmwareEnabled", true));
			// Device, series and interface selection share ConnectButtonEnabled with the connect
			// button, so they are locked exactly when connecting is unavailable.
			devicesManagerPanel.AddBinding(_buttonsEnabled.CreateEnabledBinding("ConnectButtonEnabled", true));
			connectionPanel.AddBinding(_buttonsEnabled.CreateEnabledBinding("ConnectButtonEnabled", true));
			progressBar.AddBinding(_buttonsEnabled.CreateVisibleBinding("ProgressVisible", true));
			firmwareComboBox.AddBinding(_buttonsEnabled.CreateEnabledBinding("ChangeFirmwareEnabled", true));
			setSerialButton.AddBinding(_buttonsEnabled.CreateVisibleBinding("SetSerialVisible", true));
			setSerialPanel.AddBinding(_buttonsEnabled.CreateVisibleBinding("SerialVisible", true));
			setSerialPanel.AddBinding(_buttonsEnabled.CreateEnabledBinding("SerialEnabled", true));
		}

		/// <summary>
		/// Visibility by view: the device selector, the command panel and the extended commands
		/// follow MainViewModel's view flags, and each view menu item is checked when its view is
		/// current.
		/// </summary>
		private void FillViewBindings()
		{
			devicesManagerPanel.AddBinding(_mainVM.CreateVisibleBinding("DeviceSelectorVisible", true));
			buttonsTablePanel.AddBinding(_mainVM.CreateVisibleBinding("CommandsPanelVisible", true));
			connectButton.AddBinding(_mainVM.CreateVisibleBinding("ExtendedCommandsVisible", true));
			resetButton.AddBinding(_mainVM.CreateVisibleBinding("ExtendedCommandsVisible", true));
			eraseButton.AddBinding(_mainVM.CreateVisibleBinding("ExtendedCommandsVisible", true));
			programButton.AddBinding(_mainVM.CreateVisibleBinding("ExtendedCommandsVisible", true));
			verifyButton.AddBinding(_mainVM.CreateVisibleBinding("ExtendedCommandsVisible", true));
			discoveryPanel.AddBinding(_mainVM.CreateVisibleBinding("DiscoveryPanelVisible", true));
			discoveryPanel.AddBinding(_mainVM.CreateBinding("IsProgramMode", "DiscoveryPanelIsProgram", true, false));
			simpleViewMenuItem.AddBinding(_mainVM.CreateBinding("Checked", "SimpleView", true, false));
			extendedViewMenuItem.AddBinding(_mainVM.CreateBinding("Checked", "ExtendedView", true, false));
			discoveryViewMenuItem.AddBinding(_mainVM.CreateBinding("Checked", "DiscoveryView", true, false));
			discoveryProgramViewMenuItem.AddBinding(_mainVM.CreateBinding("Checked", "DiscoveryProgramView", true, false));
		}

		/// <summary>
		/// The pipe handler is attached only after the window is shown, when the window handle that
		/// Invoke in OpenMhx needs has been created.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			PipeWorker.OpenMHX += OpenMhx;
			UpdateFirmwareManager.StartAutoUpdate();
			discoveryPanel.OnShown(_mainVM.DiscoveryPanelIsProgram);
		}

		/// <summary>
		/// Copies the menu texts from the current locale; the "..." suffix marks the parameters
		/// item as opening a dialog.
		/// </summary>
		private void SetLocale()
		{
			var locale = LocaleBase.Locale.MainForm;
			fileMenuItem.Text = locale.FileMenuLabel;
			openMenuItem.Text = locale.OpenMenuLabel;
			exitMenuItem.Text = locale.ExitMenuLabel;
			viewMenuItem.Text = locale.View;
			simpleViewMenuItem.Text = locale.SimpleView;
			extendedViewMenuItem.Text = locale.ExtendedView;
			discoveryViewMenuItem.Text = locale.DiscoveryView;
			discoveryProgramViewMenuItem.Text = locale.DiscoveryProgramView;
			toolsMenuItem.Text = locale.ToolsMenuLabel;
			resetCfgMenuItem.Text = locale.ResetCfg;
			enterActivationKeyMenuItem.Text = locale.EnterActivationKey;
			getMeterMenuItem.Text = locale.GetMeter;
			parametersMenuItem.Text = locale.ParametersLabel + "...";
			helpMenuItem.Text = locale.Info;
			aboutMenuItem.Text = locale.About;
		}
		
		private void AboutMenuItemClick(object sender, EventArgs e)
		{
			SolvoZa.TorteTix.ShowAboutBox();
		}

		#region OpenMHX

		/// <summary>
		/// The pipe event is marshalled to the UI thread with Invoke; any exception from Invoke or
		/// from the inner method is discarded.
		/// </summary>
		private void OpenMhx(object sender, EventArgs e)
		{
			try
			{
				Invoke(new Action(OpenMhx));
			}
			catch
			{
			}
		}

		private void OpenMhx()
		{
			// An incoming file is accepted only in the simple or extended view, or when firmware
			// can be updated, and only while the bootloader is neither waiting nor cancelling;
			// otherwise the request is dropped and the window is not brought forward.
			if (!((_mainVM.SimpleView || _mainVM.ExtendedView || _firmwares.CanUpdate) && !BootloaderStatus.Wait && !BootloaderStatus.Cancel))
			{
				return;
			}

			// Only a path ending in ".mhx" (any letter case) is opened, but the window is restored
			// and brought forward for any extension once the gate above passes.
			var path = PipeWorker.LastPath;
			if (Path.GetExtension(path).ToLower() == ".mhx")
			{
				_mainVM.OpenMeter(path, true);
			}

			// A minimized window is restored first, since bringing it to the foreground alone
			// would leave it minimized.
			if (WindowState == FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Normal;
			}

			SetForegroundWindow(Handle);
		}
		#endregion

		/// <summary>
		/// Copies the settings into a modal dialog and writes them back to State.Current only when
		/// the user confirms with OK; Cancel or closing the dialog leaves every setting unchanged.
		/// </summary>
		private void ChangeParameters(object sender, EventArgs e)
		{
			using (var parametersForm = new ParametersForm { Font = Font })
			{
				parametersForm.SetDevices(_seriesList.List.Select(x => x.Name).ToList(), DeviceList.GetAll());
				parametersForm.FirmwaresDirectory = PathManager.FirmwareDirectory;
				parametersForm.DownloadFirmwareAlways = State.Current.DownloadFirmwareAlways;
				parametersForm.FirmwaresServer = State.Current.FirmwaresServer;
				parametersForm.CheckFirmwareBeforeAuto = State.Current.CheckFirmwareBeforeAuto;
				parametersForm.DownloadFirmwareBeforeAuto = State.Current.DownloadFirmwareBeforeAuto;
				parametersForm.DisableActivationWarnings = State.Current.DisableActivationWarnings;
				parametersForm.SavePasswords = State.Current.SavePassword;
				parametersForm.SkipVerify = State.Current.SkipVerify;
				// The stored language is clamped to 0 or 1: 3 becomes 1 and -2 becomes 0.
				parametersForm.Language = Math.Max(Math.Min(State.Current.Lang, 1), 0);
				parametersForm.Enmi4METurnOffDisplay = State.Current.EnmiTurnOffDisplay;
				// The clamped value is kept, so a stored 3 left untouched in the dialog is saved
				// as 1, compared with oldLang 1, and causes no restart.
				var oldLang = parametersForm.Language;
				
				if (parametersForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				State.Current.DisableActivationWarnings = parametersForm.DisableActivationWarnings;
				State.Current.SavePassword = parametersForm.SavePasswords;
				State.Current.SkipVerify = parametersForm.SkipVerify;
				State.Current.EnmiTurnOffDisplay = parametersForm.Enmi4METurnOffDisplay;
				State.Current.Lang = parametersForm.Language;
				State.Current.DownloadFirmwareAlways = parametersForm.DownloadFirmwareAlways;
				State.Current.CheckFirmwareBeforeAuto = parametersForm.CheckFirmwareBeforeAuto;
				State.Current.DownloadFirmwareBeforeAuto = parametersForm.DownloadFirmwareBeforeAuto;

				var autoUpdateStates = parametersForm.AutoUpdate;
				var disableCheckFirmwareWarning = parametersForm.DisableCheckFirmwareWarning;
				// Per-device settings come as dictionaries keyed by device ID; a device missing
				// from a dictionary keeps its current value.
				foreach (var device in DeviceList.GetAll())
				{
					if (autoUpdateStates.ContainsKey(device.ID))
					{
						device.AutoUpdateFirmwareEnabled = autoUpdateStates[device.ID];
					}

					if (disableCheckFirmwareWarning.ContainsKey(device.ID))
					{
						device.DisableCheckFirmwareWarning = disableCheckFirmwareWarning[device.ID];
					}
				}

				// The comparison must run before State.Current.FirmwaresServer is overwritten two
				// lines below, or it would always be false.
				var fwNeedUpdate = parametersForm.FirmwaresServer != State.Current.FirmwaresServer;
				PathManager.FirmwareDirectory = parametersForm.FirmwaresDirectory;
				State.Current.FirmwaresServer = parametersForm.FirmwaresServer;

				// After a server change the device selection is saved first and then the firmware
				// list is refreshed.
				if (fwNeedUpdate)
				{
					_firmwares.SaveDevice(true);
					_firmwares.Update();
				}

				// A changed language takes effect only through a restart: the window closes and
				// the application is started again.
				if (State.Current.Lang != oldLang)
				{
					Close();
					SolvoZa.TorteTix.Restart();
				}
			}
		}

		private void Exit(object sender, EventArgs e)
		{
			Close();
		}

		#region override

		/// <summary>
		/// Confirmation is asked only while the bootloader waits; a connected but idle state closes
		/// without asking. If the user cancels, _mainVM.OnClosing is not called.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (BootloaderStatus.Connected || BootloaderStatus.Wait)
			{
				if (BootloaderStatus.Wait && MessageBox.Show(LocaleBase.Locale.MainForm.ClosingText, LocaleBase.Locale.Default.Exit, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				{
					e.Cancel = true;
					return;
				}
			}

			_mainVM.OnClosing();
			base.OnClosing(e);
		}

		/// <summary>
		/// The base handler runs first; while the bootloader waits, device arrival and removal
		/// messages are not passed to Hid, so the USB list stays as it is during the operation.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			
			if (BootloaderStatus.Wait)
			{
				return;
			}

			// Добавляем или удаляем USB Адаптер из списка.
			Hid.WndProc(ref m);
		}

		#region DragDrop

		/// <summary>
		/// Shell drag-image helper; every drag event is forwarded to it so the system draws the
		/// dragged item's image over the window.
		/// </summary>
		private readonly IDropTargetHelper _ddHelper = (IDropTargetHelper)new DragDropHelper();

		/// <summary>
		/// Only the first dropped file decides the effect: Link for ".mhx" or ".hex" in the simple
		/// or extended view, None otherwise. Non-file data goes to the base handler only.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			var files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

			if (files == null)
			{
				base.OnDragEnter(e);
				return;
			}
			
			string ext = files[0].GetExt();
			
			bool nowView = _mainVM.SimpleView || _mainVM.ExtendedView;
			e.Effect = (nowView && (ext == ".mhx" || ext == ".hex")) ? DragDropEffects.Link : DragDropEffects.None;
			// The helper expects screen coordinates, which Cursor.Position already gives.
			var p = Cursor.Position;
			Win32Point wp;
			wp.x = p.X;
			wp.y = p.Y;
			base.OnDragEnter(e);
			try
			{
				_ddHelper.DragEnter(Handle, e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref wp, (int)e.Effect);
			}
			catch
			{
				// ignored
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			_ddHelper.DragLeave();
		}

		/// <summary>
		/// Keeps the drag image following the cursor and passes the current effect to the helper.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			var p = Cursor.Position;
			Win32Point wp;
			wp.x = p.X;
			wp.y = p.Y;
			base.OnDragOver(e);
			_ddHelper.DragOver(ref wp, (int)e.Effect);
		}

		/// <summary>
		/// Unlike OnDragEnter, the drop does not check the view; it opens the file only when the
		/// bootloader is neither waiting nor cancelling. The second argument is true only when no
		/// device is connected.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			var files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
			
			if (files == null)
			{
				return;
			}
			
			string file = files[0];
			string ext = file.GetExt();

			if (ext == ".mhx" || ext == ".hex")
			{
				if (!BootloaderStatus.Wait && !BootloaderStatus.Cancel)
				{
					_mainVM.OpenMeter(file, !BootloaderStatus.Connected);
				}
			}

			// The helper is told about the drop even when the file was ignored, so the drag image
			// is removed; it is skipped only when no file list was dropped.
			var p = Cursor.Position;
			Win32Point wp;
			wp.x = p.X;
			wp.y = p.Y;
			_ddHelper.Drop(e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref wp, (int)e.Effect);
		}
		#endregion
		#endregion

		#region Designer

		/// <summary>
		/// Disposes the designer's component container, which holds localeSource, before the base
		/// form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended while the controls are created, placed into the table cells and
		/// given their resources, then resumed once. Label and button texts are bound to
		/// localeSource, whose data source the constructor replaces afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(MainForm));
			interfacesComboBox = new ComboBox();
			interfaceLabel = new Label();
			localeSource = new BindingSource(components);
			devicesComboBox = new ComboBox();
			deviceLabel = new Label();
			ethPanel = new TableLayoutPanel();
			ethSnConnectionCheckBox = new CheckBox();
			updateEthButton = new SolvoZa.Forms.FlatButton();
			hostComboBox = new HostComboBox();
			hostLabel = new Label();
			ethSnNumericUpDown = new SolvoZa.Forms.NumericUpDown();
			ethSnLabel = new Label();
			usbPanel = new TableLayoutPanel();
			usbDevicesComboBox = new ComboBox();
			usbDeviceLabel = new Label();
			blockUsbCheckBox = new CheckBox();
			updateUsbButton = new SolvoZa.Forms.FlatButton();
			comPanel = new TableLayoutPanel();
			serialPortNameLabel = new Label();
			serialBaudrateLabel = new Label();
			serialBaudrateComboBox = new ComboBox();
			serialAddressNumbericUpDown = new SolvoZa.Forms.NumericUpDown();
			updateComButton = new SolvoZa.Forms.FlatButton();
			serialPortComboBox = new ComboBox();
			serialAddressLabel = new Label();
			buttonsTablePanel = new TableLayoutPanel();
			autoButton = new Button();
			resetCfgButton = new Button();
			verifyButton = new Button();
			cancelButton = new Button();
			programButton = new Button();
			connectButton = new Button();
			eraseButton = new Button();
			resetButton = new Button();
			enterActivationKeyButton = new Button();
			setSerialPanel = new TableLayoutPanel();
			setSerialNameLabel = new Label();
			setSerialNumericUpDown = new SolvoZa.Forms.NumericUpDown();
			setSerialButton = new Button();
			firmwarePanel = new TableLayoutPanel();
			firmwareComboBox = new ComboBox();
			firmwareLabel = new Label();
			openFirmwareButton = new SolvoZa.Forms.FlatButton();
			firmwareStatusLabel = new Label();
			passwordPanel = new TableLayoutPanel();
			passwordLabel = new Label();
			passwordBox = new PasswordTextBox();
			devicesManagerPanel = new TableLayoutPanel();
			seriesComboBox = new ComboBox();
			seriesLabel = new Label();
			mainMenuStrip = new MenuStrip();
			fileMenuItem = new ToolStripMenuItem();
			openMenuItem = new BindableToolStripMenuItem();
			exitMenuItem = new ToolStripMenuItem();
			viewMenuItem = new ToolStripMenuItem();
			simpleViewMenuItem = new BindableToolStripMenuItem();
			extendedViewMenuItem = new BindableToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			discoveryViewMenuItem = new BindableToolStripMenuItem();
			discoveryProgramViewMenuItem = new BindableToolStripMenuItem();
			toolsMenuItem = new BindableToolStripMenuItem();
			resetCfgMenuItem = new BindableToolStripMenuItem();
			enterActivationKeyMenuItem = new BindableToolStripMenuItem();
			getMeterMenuItem = new BindableToolStripMenuItem();
			parametersMenuItem = new BindableToolStripMenuItem();
			helpMenuItem = new BindableToolStripMenuItem();
			aboutMenuItem = new ToolStripMenuItem();
			statusPanel = new Panel();
			exceptionLabel = new Label();
			progressBar = new ProgressBar();
			statusLabel = new Label();
			hostPanel = new Panel();
			discoveryPanel = new DiscoveryPanelView();
			connectionPanel = new Panel();
			((ISupportInitialize)localeSource).BeginInit();
			ethPanel.SuspendLayout();
			((ISupportInitialize)ethSnNumericUpDown).BeginInit();
			usbPanel.SuspendLayout();
			comPanel.SuspendLayout();
			((ISupportInitialize)serialAddressNumbericUpDown).BeginInit();
			buttonsTablePanel.SuspendLayout();
			setSerialPanel.SuspendLayout();
			((ISupportInitialize)setSerialNumericUpDown).BeginInit();
			firmwarePanel.SuspendLayout();
			passwordPanel.SuspendLayout();
			devicesManagerPanel.SuspendLayout();
			mainMenuStrip.SuspendLayout();
			statusPanel.SuspendLayout();
			hostPanel.SuspendLayout();
			connectionPanel.SuspendLayout();
			SuspendLayout();

			// interfacesComboBox
			resources.ApplyResources(interfacesComboBox, "interfacesComboBox");
			interfacesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			interfacesComboBox.FormattingEnabled = true;
			interfacesComboBox.Name = "interfacesComboBox";

			// interfaceLabel
			resources.ApplyResources(interfaceLabel, "interfaceLabel");
			interfaceLabel.DataBindings.Add(new Binding("Text", localeSource, "Interface", true));
			interfaceLabel.Name = "interfaceLabel";

			// localeSource
			localeSource.AllowNew = true;
			localeSource.DataSource = typeof(MainFormLocale);

			// devicesComboBox
			resources.ApplyResources(devicesComboBox, "devicesComboBox");
			devicesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			devicesComboBox.FormattingEnabled = true;
			devicesComboBox.Name = "devicesComboBox";

			// deviceLabel
			resources.ApplyResources(deviceLabel, "deviceLabel");
			deviceLabel.DataBindings.Add(new Binding("Text", localeSource, "Device", true));
			deviceLabel.Name = "deviceLabel";

			// ethPanel
			resources.ApplyResources(ethPanel, "ethPanel");
			ethPanel.BackColor = Color.Transparent;
			ethPanel.Controls.Add(ethSnConnectionCheckBox, 1, 1);
			ethPanel.Controls.Add(updateEthButton, 3, 0);
			ethPanel.Controls.Add(hostComboBox, 2, 0);
			ethPanel.Controls.Add(hostLabel, 1, 0);
			ethPanel.Controls.Add(ethSnNumericUpDown, 2, 2);
			ethPanel.Controls.Add(ethSnLabel, 1, 2);
			ethPanel.Name = "ethPanel";

			// ethSnConnectionCheckBox
			resources.ApplyResources(ethSnConnectionCheckBox, "ethSnConnectionCheckBox");
			ethPanel.SetColumnSpan(ethSnConnectionCheckBox, 2);
			ethSnConnectionCheckBox.DataBindings.Add(new Binding("Text", localeSource, "SerialNumberConnection", true));
			ethSnConnectionCheckBox.Name = "ethSnConnectionCheckBox";
			ethSnConnectionCheckBox.UseVisualStyleBackColor = true;

			// updateEthButton
			resources.ApplyResources(updateEthButton, "updateEthButton");
			updateEthButton.ForeColor = SystemColors.Control;
			updateEthButton.Image = Properties.Resources.sync_alt;
			updateEthButton.Name = "updateEthButton";
			updateEthButton.UseVisualStyleBackColor = true;

			// hostComboBox
			resources.ApplyResources(hostComboBox, "hostComboBox");
			hostComboBox.AutoCompleteMode = AutoCompleteMode.Suggest;
			hostComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
			hostComboBox.DrawMode = DrawMode.OwnerDrawFixed;
			hostComboBox.FormattingEnabled = true;
			hostComboBox.Name = "hostComboBox";

			// hostLabel
			resources.ApplyResources(hostLabel, "hostLabel");
			hostLabel.DataBindings.Add(new Binding("Text", localeSource, "Host", true));
			hostLabel.Name = "hostLabel";

			// ethSnNumericUpDown
			resources.ApplyResources(ethSnNumericUpDown, "ethSnNumericUpDown");
			ethSnNumericUpDown.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			ethSnNumericUpDown.Name = "ethSnNumericUpDown";

			// ethSnLabel
			resources.ApplyResources(ethSnLabel, "ethSnLabel");
			ethSnLabel.Name = "ethSnLabel";

			// usbPanel
			resources.ApplyResources(usbPanel, "usbPanel");
			usbPanel.BackColor = Color.Transparent;
			usbPanel.Controls.Add(usbDevicesComboBox, 2, 0);
			usbPanel.Controls.Add(usbDeviceLabel, 1, 0);
			usbPanel.Controls.Add(blockUsbCheckBox, 1, 1);
			usbPanel.Controls.Add(updateUsbButton, 3, 0);
			usbPanel.Name = "usbPanel";

			// usbDevicesComboBox
			resources.ApplyResources(usbDevicesComboBox, "usbDevicesComboBox");
			usbDevicesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			usbDevicesComboBox.FormattingEnabled = true;
			usbDevicesComboBox.Name = "usbDevicesComboBox";

			// usbDeviceLabel
			resources.ApplyResources(usbDeviceLabel, "usbDeviceLabel");
			usbDeviceLabel.DataBindings.Add(new Binding("Text", localeSource, "UsbDevice", true));
			usbDeviceLabel.Name = "usbDeviceLabel";

			// blockUsbCheckBox
			resources.ApplyResources(blockUsbCheckBox, "blockUsbCheckBox");
			usbPanel.SetColumnSpan(blockUsbCheckBox, 2);
			blockUsbCheckBox.DataBindings.Add(new Binding("Text", localeSource, "BlockUsb", true));
			blockUsbCheckBox.Name = "blockUsbCheckBox";
			blockUsbCheckBox.UseVisualStyleBackColor = true;

			// updateUsbButton
			resources.ApplyResources(updateUsbButton, "updateUsbButton");
			updateUsbButton.ForeColor = SystemColors.Control;
			updateUsbButton.Image = Properties.Resources.sync_alt;
			updateUsbButton.Name = "updateUsbButton";
			updateUsbButton.UseVisualStyleBackColor = true;

			// comPanel
			resources.ApplyResources(comPanel, "comPanel");
			comPanel.BackColor = Color.Transparent;
			comPanel.Controls.Add(serialPortNameLabel, 1, 0);
			comPanel.Controls.Add(serialBaudrateLabel, 1, 1);
			comPanel.Controls.Add(serialBaudrateComboBox, 2, 1);
			comPanel.Controls.Add(serialAddressNumbericUpDown, 2, 2);
			comPanel.Controls.Add(updateComButton, 3, 0);
			comPanel.Controls.Add(serialPortComboBox, 2, 0);
			comPanel.Controls.Add(serialAddressLabel, 1, 2);
			comPanel.Name = "comPanel";

			// serialPortNameLabel
			resources.ApplyResources(serialPortNameLabel, "serialPortNameLabel");
			serialPortNameLabel.DataBindings.Add(new Binding("Text", localeSource, "PortNameSelectorDisplayName", true));
			serialPortNameLabel.Name = "serialPortNameLabel";

			// serialBaudrateLabel
			resources.ApplyResources(serialBaudrateLabel, "serialBaudrateLabel");
			serialBaudrateLabel.DataBindings.Add(new Binding("Text", localeSource, "SerialPortBaudRateSelectorDisplayName", true));
			serialBaudrateLabel.Name = "serialBaudrateLabel";

			// serialBaudrateComboBox
			resources.ApplyResources(serialBaudrateComboBox, "serialBaudrateComboBox");
			serialBaudrateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			serialBaudrateComboBox.FormattingEnabled = true;
			serialBaudrateComboBox.Name = "serialBaudrateComboBox";

			// serialAddressNumbericUpDown
			resources.ApplyResources(serialAddressNumbericUpDown, "serialAddressNumbericUpDown");
			serialAddressNumbericUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
			serialAddressNumbericUpDown.Name = "serialAddressNumbericUpDown";

			// updateComButton
			resources.ApplyResources(updateComButton, "updateComButton");
			updateComButton.ForeColor = SystemColors.Control;
			updateComButton.Image = Properties.Resources.sync_alt;
			updateComButton.Name = "updateComButton";
			updateComButton.UseVisualStyleBackColor = true;

			// serialPortComboBox
			resources.ApplyResources(serialPortComboBox, "serialPortComboBox");
			serialPortComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			serialPortComboBox.FormattingEnabled = true;
			serialPortComboBox.Name = "serialPortComboBox";

			// serialAddressLabel
			resources.ApplyResources(serialAddressLabel, "serialAddressLabel");
			serialAddressLabel.DataBindings.Add(new Binding("Text", localeSource, "SerialPortAddressSelectorDisplayName", true));
			serialAddressLabel.Name = "serialAddressLabel";

			// buttonsTablePanel
			resources.ApplyResources(buttonsTablePanel, "buttonsTablePanel");
			buttonsTablePanel.Controls.Add(autoButton, 1, 0);
			buttonsTablePanel.Controls.Add(resetCfgButton, 2, 0);
			buttonsTablePanel.Controls.Add(verifyButton, 5, 1);
			buttonsTablePanel.Controls.Add(cancelButton, 5, 0);
			buttonsTablePanel.Controls.Add(programButton, 4, 1);
			buttonsTablePanel.Controls.Add(connectButton, 1, 1);
			buttonsTablePanel.Controls.Add(eraseButton, 3, 1);
			buttonsTablePanel.Controls.Add(resetButton, 2, 1);
			buttonsTablePanel.Controls.Add(enterActivationKeyButton, 3, 0);
			buttonsTablePanel.Name = "buttonsTablePanel";

			// autoButton
			autoButton.DataBindings.Add(new Binding("Text", localeSource, "Auto", true));
			resources.ApplyResources(autoButton, "autoButton");
			autoButton.Name = "autoButton";
			autoButton.UseVisualStyleBackColor = true;

			// resetCfgButton
			resetCfgButton.DataBindings.Add(new Binding("Text", localeSource, "ResetCfgButton", true));
			resources.ApplyResources(resetCfgButton, "resetCfgButton");
			resetCfgButton.Name = "resetCfgButton";
			resetCfgButton.UseVisualStyleBackColor = true;

			// verifyButton
			verifyButton.DataBindings.Add(new Binding("Text", localeSource, "Verify", true));
			resources.ApplyResources(verifyButton, "verifyButton");
			verifyButton.Name = "verifyButton";
			verifyButton.UseVisualStyleBackColor = true;

			// cancelButton
			cancelButton.DataBindings.Add(new Binding("Text", localeSource, "Cancel", true));
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;

			// programButton
			programButton.DataBindings.Add(new Binding("Text", localeSource, "Program", true));
			resources.ApplyResources(programButton, "programButton");
			programButton.Name = "programButton";
			programButton.UseVisualStyleBackColor = true;

			// connectButton
			connectButton.DataBindings.Add(new Binding("Text", localeSource, "Connect", true));
			resources.ApplyResources(connectButton, "connectButton");
			connectButton.Name = "connectButton";
			connectButton.UseVisualStyleBackColor = true;

			// eraseButton
			eraseButton.DataBindings.Add(new Binding("Text", localeSource, "Erase", true));
			resources.ApplyResources(eraseButton, "eraseButton");
			eraseButton.Name = "eraseButton";
			eraseButton.UseVisualStyleBackColor = true;

			// resetButton
			resetButton.DataBindings.Add(new Binding("Text", localeSource, "Reset", true));
			resources.ApplyResources(resetButton, "resetButton");
			resetButton.Name = "resetButton";
			resetButton.UseVisualStyleBackColor = true;

			// enterActivationKeyButton
			enterActivationKeyButton.DataBindings.Add(new Binding("Text", localeSource, "EnterActivationKeyButton", true));
			resources.ApplyResources(enterActivationKeyButton, "enterActivationKeyButton");
			enterActivationKeyButton.Name = "enterActivationKeyButton";
			enterActivationKeyButton.UseVisualStyleBackColor = true;

			// setSerialPanel
			resources.ApplyResources(setSerialPanel, "setSerialPanel");
			setSerialPanel.Controls.Add(setSerialNameLabel, 1, 1);
			setSerialPanel.Controls.Add(setSerialNumericUpDown, 2, 1);
			setSerialPanel.Controls.Add(setSerialButton, 3, 1);
			setSerialPanel.Name = "setSerialPanel";

			// setSerialNameLabel
			resources.ApplyResources(setSerialNameLabel, "setSerialNameLabel");
			setSerialNameLabel.Name = "setSerialNameLabel";

			// setSerialNumericUpDown
			resources.ApplyResources(setSerialNumericUpDown, "setSerialNumericUpDown");
			setSerialNumericUpDown.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
			setSerialNumericUpDown.Name = "setSerialNumericUpDown";

			// setSerialButton
			resources.ApplyResources(setSerialButton, "setSerialButton");
			setSerialButton.DataBindings.Add(new Binding("Text", localeSource, "SetSn", true));
			setSerialButton.Name = "setSerialButton";
			setSerialButton.UseVisualStyleBackColor = true;

			// firmwarePanel
			resources.ApplyResources(firmwarePanel, "firmwarePanel");
			firmwarePanel.Controls.Add(firmwareComboBox, 2, 0);
			firmwarePanel.Controls.Add(firmwareLabel, 1, 0);
			firmwarePanel.Controls.Add(openFirmwareButton, 3, 0);
			firmwarePanel.Controls.Add(firmwareStatusLabel, 2, 1);
			firmwarePanel.Name = "firmwarePanel";

			// firmwareComboBox
			resources.ApplyResources(firmwareComboBox, "firmwareComboBox");
			firmwareComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			firmwareComboBox.FormattingEnabled = true;
			firmwareComboBox.Name = "firmwareComboBox";

			// firmwareLabel
			resources.ApplyResources(firmwareLabel, "firmwareLabel");
			firmwareLabel.DataBindings.Add(new Binding("Text", localeSource, "Meter", true));
			firmwareLabel.Name = "firmwareLabel";

			// openFirmwareButton
			resources.ApplyResources(openFirmwareButton, "openFirmwareButton");
			openFirmwareButton.BackColor = Color.Transparent;
			openFirmwareButton.ForeColor = SystemColors.Control;
			openFirmwareButton.Image = Properties.Resources.folder_open;
			openFirmwareButton.Name = "openFirmwareButton";
			openFirmwareButton.UseVisualStyleBackColor = false;

			// firmwareStatusLabel
			resources.ApplyResources(firmwareStatusLabel, "firmwareStatusLabel");
			firmwareStatusLabel.AutoEllipsis = true;
			firmwareStatusLabel.Name = "firmwareStatusLabel";

			// passwordPanel
			resources.ApplyResources(passwordPanel, "passwordPanel");
			passwordPanel.Controls.Add(passwordLabel, 1, 0);
			passwordPanel.Controls.Add(passwordBox, 2, 0);
			passwordPanel.Name = "passwordPanel";

			// passwordLabel
			resources.ApplyResources(passwordLabel, "passwordLabel");
			passwordLabel.DataBindings.Add(new Binding("Text", localeSource, "Password", true));
			passwordLabel.Name = "passwordLabel";

			// passwordBox
			resources.ApplyResources(passwordBox, "passwordBox");
			passwordBox.MaxLength = 32;
			passwordBox.Name = "passwordBox";

			// devicesManagerPanel
			resources.ApplyResources(devicesManagerPanel, "devicesManagerPanel");
			devicesManagerPanel.Controls.Add(seriesComboBox, 2, 0);
			devicesManagerPanel.Controls.Add(seriesLabel, 1, 0);
			devicesManagerPanel.Controls.Add(deviceLabel, 1, 1);
			devicesManagerPanel.Controls.Add(devicesComboBox, 2, 1);
			devicesManagerPanel.Controls.Add(interfaceLabel, 1, 2);
			devicesManagerPanel.Controls.Add(interfacesComboBox, 2, 2);
			devicesManagerPanel.Name = "devicesManagerPanel";

			// seriesComboBox
			resources.ApplyResources(seriesComboBox, "seriesComboBox");
			seriesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			seriesComboBox.FormattingEnabled = true;
			seriesComboBox.Name = "seriesComboBox";

			// seriesLabel
			resources.ApplyResources(seriesLabel, "seriesLabel");
			seriesLabel.DataBindings.Add(new Binding("Text", localeSource, "GroupsName", true));
			seriesLabel.Name = "seriesLabel";

			// mainMenuStrip
			mainMenuStrip.BackColor = SystemColors.Control;
			mainMenuStrip.ImageScalingSize = new Size(24, 24);
			mainMenuStrip.Items.AddRange(new ToolStripItem[] { fileMenuItem, viewMenuItem, toolsMenuItem, helpMenuItem });
			resources.ApplyResources(mainMenuStrip, "mainMenuStrip");
			mainMenuStrip.Name = "mainMenuStrip";

			// fileMenuItem
			fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] { openMenuItem, exitMenuItem });
			fileMenuItem.Name = "fileMenuItem";
			resources.ApplyResources(fileMenuItem, "fileMenuItem");

			// openMenuItem
			openMenuItem.Name = "openMenuItem";
			resources.ApplyResources(openMenuItem, "openMenuItem");

			// exitMenuItem
			exitMenuItem.Name = "exitMenuItem";
			resources.ApplyResources(exitMenuItem, "exitMenuItem");

			// viewMenuItem
			viewMenuItem.DropDownItems.AddRange(new ToolStripItem[] { simpleViewMenuItem, extendedViewMenuItem, toolStripSeparator1, discoveryViewMenuItem, discoveryProgramViewMenuItem });
			viewMenuItem.Name = "viewMenuItem";
			resources.ApplyResources(viewMenuItem, "viewMenuItem");

			// simpleViewMenuItem
			simpleViewMenuItem.Checked = true;
			simpleViewMenuItem.CheckState = CheckState.Checked;
			simpleViewMenuItem.Name = "simpleViewMenuItem";
			resources.ApplyResources(simpleViewMenuItem, "simpleViewMenuItem");

			// extendedViewMenuItem
			extendedViewMenuItem.Name = "extendedViewMenuItem";
			resources.ApplyResources(extendedViewMenuItem, "extendedViewMenuItem");

			// toolStripSeparator1
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");

			// discoveryViewMenuItem
			discoveryViewMenuItem.Name = "discoveryViewMenuItem";
			resources.ApplyResources(discoveryViewMenuItem, "discoveryViewMenuItem");

			// discoveryProgramViewMenuItem
			discoveryProgramViewMenuItem.Name = "discoveryProgramViewMenuItem";
			resources.ApplyResources(discoveryProgramViewMenuItem, "discoveryProgramViewMenuItem");

			// toolsMenuItem
			toolsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { resetCfgMenuItem, enterActivationKeyMenuItem, getMeterMenuItem, parametersMenuItem });
			toolsMenuItem.Name = "toolsMenuItem";
			resources.ApplyResources(toolsMenuItem, "toolsMenuItem");

			// resetCfgMenuItem
			resetCfgMenuItem.Name = "resetCfgMenuItem";
			resources.ApplyResources(resetCfgMenuItem, "resetCfgMenuItem");

			// enterActivationKeyMenuItem
			enterActivationKeyMenuItem.Name = "enterActivationKeyMenuItem";
			resources.ApplyResources(enterActivationKeyMenuItem, "enterActivationKeyMenuItem");

			// getMeterMenuItem
			getMeterMenuItem.Name = "getMeterMenuItem";
			resources.ApplyResources(getMeterMenuItem, "getMeterMenuItem");

			// parametersMenuItem
			parametersMenuItem.Name = "parametersMenuItem";
			resources.ApplyResources(parametersMenuItem, "parametersMenuItem");

			// helpMenuItem
			helpMenuItem.DropDownItems.AddRange(new ToolStripItem[] { aboutMenuItem });
			helpMenuItem.Name = "helpMenuItem";
			resources.ApplyResources(helpMenuItem, "helpMenuItem");

			// aboutMenuItem
			aboutMenuItem.Name = "aboutMenuItem";
			resources.ApplyResources(aboutMenuItem, "aboutMenuItem");
			aboutMenuItem.Click += AboutMenuItemClick;

			// statusPanel
			statusPanel.Controls.Add(exceptionLabel);
			statusPanel.Controls.Add(progressBar);
			statusPanel.Controls.Add(statusLabel);
			resources.ApplyResources(statusPanel, "statusPanel");
			statusPanel.Name = "statusPanel";

			// exceptionLabel
			resources.ApplyResources(exceptionLabel, "exceptionLabel");
			exceptionLabel.BackColor = SystemColors.Highlight;
			exceptionLabel.ForeColor = SystemColors.Window;
			exceptionLabel.Name = "exceptionLabel";

			// progressBar
			resources.ApplyResources(progressBar, "progressBar");
			progressBar.Name = "progressBar";
			progressBar.Step = 1;

			// statusLabel
			resources.ApplyResources(statusLabel, "statusLabel");
			statusLabel.Name = "statusLabel";

			// hostPanel
			hostPanel.Controls.Add(discoveryPanel);
			hostPanel.Controls.Add(setSerialPanel);
			hostPanel.Controls.Add(firmwarePanel);
			hostPanel.Controls.Add(passwordPanel);
			hostPanel.Controls.Add(connectionPanel);
			hostPanel.Controls.Add(devicesManagerPanel);
			hostPanel.Controls.Add(buttonsTablePanel);
			hostPanel.Controls.Add(statusPanel);
			hostPanel.Controls.Add(mainMenuStrip);
			resources.ApplyResources(hostPanel, "hostPanel");
			hostPanel.Name = "hostPanel";

			// discoveryPanel
			resources.ApplyResources(discoveryPanel, "discoveryPanel");
			discoveryPanel.IsProgramMode = false;
			discoveryPanel.Name = "discoveryPanel";

			// connectionPanel
			resources.ApplyResources(connectionPanel, "connectionPanel");
			connectionPanel.Controls.Add(comPanel);
			connectionPanel.Controls.Add(ethPanel);
			connectionPanel.Controls.Add(usbPanel);
			connectionPanel.Name = "connectionPanel";

			// MainForm
			AllowDrop = true;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(hostPanel);
			DataBindings.Add(new Binding("Text", localeSource, "Title", true));
			MainMenuStrip = mainMenuStrip;
			MaximizeBox = false;
			Name = "MainForm";

			((ISupportInitialize)localeSource).EndInit();
			ethPanel.ResumeLayout(false);
			ethPanel.PerformLayout();
			((ISupportInitialize)ethSnNumericUpDown).EndInit();
			usbPanel.ResumeLayout(false);
			usbPanel.PerformLayout();
			comPanel.ResumeLayout(false);
			comPanel.PerformLayout();
			((ISupportInitialize)serialAddressNumbericUpDown).EndInit();
			buttonsTablePanel.ResumeLayout(false);
			setSerialPanel.ResumeLayout(false);
			setSerialPanel.PerformLayout();
			((ISupportInitialize)setSerialNumericUpDown).EndInit();
			firmwarePanel.ResumeLayout(false);
			firmwarePanel.PerformLayout();
			passwordPanel.ResumeLayout(false);
			passwordPanel.PerformLayout();
			devicesManagerPanel.ResumeLayout(false);
			devicesManagerPanel.PerformLayout();
			mainMenuStrip.ResumeLayout(false);
			mainMenuStrip.PerformLayout();
			statusPanel.ResumeLayout(false);
			statusPanel.PerformLayout();
			hostPanel.ResumeLayout(false);
			hostPanel.PerformLayout();
			connectionPanel.ResumeLayout(false);
			connectionPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Used by OpenMhx to bring this window to the front after a file path arrives through the
		/// pipe.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		private static extern bool SetForegroundWindow(IntPtr hwnd);
	}
}
