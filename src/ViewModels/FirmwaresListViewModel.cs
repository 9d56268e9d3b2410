/*
 * Keeps the firmware file list for the current device in step with that device's Firmwares paths
 * and FirmwareIndex: rows are built from the device, and SaveDevice writes list edits and the
 * selection back. A null placeholder fills an empty list, and a trailing download row appears when
 * the device names a firmware server. Choosing the download row starts a background download whose
 * result goes through OpenMeter, which identifies the file's device by its ID before adding it at
 * the top. The _changeDevice and _update flags mute SaveList and FirmwaresUpdated while the list
 * is being switched or rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SolvoZa.Update;
using PelroLia.Devices;
using PelroLia.Devices.Base;
using PelroLia.Devices.Firmwares;
#pragma warning disable 4014

namespace PelroLia.ViewModels
{
    public class FirmwaresListViewModel : ListSelectorViewModelBase<FirmwareItemViewModel>, IFirmwareSelector
    {
        #region Fields

        private string _versionText;
        private Color _versionColor;
        /// <summary>
        /// Last selected row that was not the download row; a failed download or an unidentified
        /// file returns the selection to it.
        /// </summary>
        private int _lastMeterId;
        private FirmwareItemViewModel _nulltem;
        private BaseDevice _device;
        private VersionInfo _availiableVersion;
        /// <summary>
        /// IsEnabled value saved before a download disables the list, and restored when the
        /// download thread ends.
        /// </summary>
        private bool _oldEnabled = false;
        private readonly IStatus _status;
        /// <summary>
        /// _changeDevice and _update act as guards: while either is set, list and device change
        /// events are ignored.
        /// </summary>
        private bool _changeDevice = false;
        private bool _update = false;
        private readonly IOperation _operation;

        #endregion 
        #region Properties

        public IStatus Status => _status;

        public IOperation Operation => _operation;

        public BaseDevice Device
        {
            get => _device;
            // Order matters. The handler is removed first, so saving the outgoing device does not
            // refresh this list. SaveDevice runs while _device is still the old device, so that
            // device keeps its own list and selection. Only then is the new device loaded and
            // subscribed.
            set
            {
                if(_device != value)
                {
                    _changeDevice = true;
                    if(_device != null)
                        _device.FirmwaresUpdated -= FirmwaresUpdated;
                    SaveDevice();
                    _device = value;
                    SetDevice();
                    if(_device != null)
                        _device.FirmwaresUpdated += FirmwaresUpdated;
                    OnPropertyChanged(nameof(Device));
                    _changeDevice = false;
                }   
            }
        }

        public Color VersionColor
        {
            get => _versionColor;
            private set
            {
                if(_versionColor != value)
                {
                    _versionColor = value;
                    OnPropertyChanged(nameof(VersionColor));
                }
            }
        }

        public string VersionText
        {
            get => _versionText;
            private set
            {
                if( _versionText != value)
                {
                    _versionText = value;
                    OnPropertyChanged(nameof(VersionText));
                }
            }
        }

        /// <summary>
        /// With the null placeholder selected this gives its display text, and with a real file its
        /// full path. The download row (FullPath null) or no selection gives an empty string.
        /// </summary>
        public string FirmwarePath => ((SelectedItem?.IsNullItem ?? false) ? SelectedItem?.DisplayName : SelectedItem?.FullPath) ?? string.Empty;

        #endregion 
        #region Constructeors

        public FirmwaresListViewModel(IStatus status, IOperation operation, ISynchronizeInvoke sync) : base(sync)
        {
            _status = status; 
            _operation = operation;
            CanUpdate = true;
            // Every list change is written to the device unless a guard flag is set.
            List.ListChanged += SaveList;
        }

        #endregion //Constructeors
        #region Methods

        /// <summary>
        /// Runs when the device's firmware list changes; rebuilds the rows unless this object is
        /// itself switching device or refreshing.
        /// </summary>
        void FirmwaresUpdated(object sender, EventArgs e)
        {
            if (_changeDevice || _update)
                return;
            Update();
        }

        void SaveList(object sender, ListChangedEventArgs e)
        {
            if (_changeDevice || _update)
                return;
            // Keeps _lastMeterId, since this change comes from list editing rather than a device
            // switch.
            SaveDevice(resetSavedSelectedIndex:false);
        }

        protected override void InitItems()
        {
            // The null placeholder is one shared row, reused by FillItems, CheckUpdate and
            // OpenMeter, and is created before the base initialisation.
            _nulltem = new FirmwareItemViewModel(LocaleBase.Locale.Default.NullMeterItem, null, InvokeSynchronizer); 
            base.InitItems();
        }

        private FirmwareItemViewModel CreateDownloadItem() => new FirmwareItemViewModel(GetDownloadItemDisplayName(), null, InvokeSynchronizer);
        
        void SetDevice()
        {
            if(_device == null)
            {
                DisplayName = LocaleBase.Locale.MainForm.Meter;
                return;
            }
            DisplayName = LocaleBase.Locale.MainForm.Meter + " " + _device.FullName;
            _status.MessageSuffix = _device.FullName;
            Update();
        }

        /// <summary>
        /// Reports whether the rows differ from the device's paths. Example: paths [a, b] with a
        /// server name and rows [a, b, download] give curLen 2 and newLen 3-1=2 with equal names,
        /// so there is no rebuild unless the download row's text no longer matches the current
        /// server.
        /// </summary>
        protected override bool CheckUpdate()
        {
            if (_device == null)
                return base.CheckUpdate();
            
            var curMeters = List.Select(x => x.DisplayName).ToList();
            var newMeters = new List<string>(_device.Firmwares);

            // An empty device list is compared as the single null placeholder row, matching what
            // FillItems builds.
            if (newMeters.Count < 1)
                newMeters.Add(_nulltem.DisplayName);
            
            var curLen = newMeters.Count;
            var newLen = curMeters.Count;
            if(!string.IsNullOrWhiteSpace(_device.FirmwareServerName))
                newLen -= 1;
            if (curLen != newLen)
                return true;

            for (int i = 0; i < curLen; i++)
            {
                if (curMeters[i] != newMeters[i])
                    return true;
            }

            // The download row's text embeds the server name, so a changed server setting forces a
            // rebuild even when the paths are equal.
            var last = List.LastOrDefault() ?? _nulltem;

            if (last.IsDownloadItem && last.DisplayName != GetDownloadItemDisplayName())
                return true;
            return false;
        }

        protected override void FillItems()
        {
            // Without a device only the null placeholder is shown; this branch adds it to List and
            // resets the bindings itself.
            if (_device == null)
            {
                List.Add(_nulltem);
                List.ResetBindings();
                return;
            }

            foreach (var firmware in _device.Firmwares)
            {
                Items.Add(new FirmwareItemViewModel(firmware, _device, InvokeSynchronizer));
            }
            
            if (Items.Count < 1)
                Items.Add(_nulltem);

            if (!string.IsNullOrWhiteSpace(_device.FirmwareServerName))
                Items.Add(CreateDownloadItem());
        }

        public override void Update()
        {
            // Mutes SaveList and FirmwaresUpdated while the base rebuild runs, so rebuilding does
            // not write the list back to the device.
            _update = true;
            base.Update();
            if (_device != null)
            {
                var item = List.ElementAtOrDefault(_device.FirmwareIndex);
                // Read as (item?.IsDownloadItem ?? true) ? 0 : index. A saved index that is out of
                // range or lands on the download row selects row 0; for example, FirmwareIndex 5
                // with three rows gives row 0.
                SelectedIndex = item?.IsDownloadItem ?? true ? 0 : _device.FirmwareIndex;
            }
            VersionText = SelectedItem?.VersionText;
            _update = false;
        }

        public void SaveDevice(bool resetSavedSelectedIndex = true)
        {
            if (_device == null)
                return;
            // Placeholders are never stored, so the device keeps only real file paths. The saved
            // index may still point at the download row, which Update maps to 0.
            _device.Firmwares.Clear();
            foreach (var firmwareItem in List)
            {
                if (!firmwareItem.IsDownloadItem && !firmwareItem.IsNullItem)
                    _device.Firmwares.Add(firmwareItem.FullPath);
            }
            _device.FirmwareIndex = SelectedIndex;
            if (resetSavedSelectedIndex)
                ResetSavedSelectedIndex();
            _device.OnFirmwaresUpdated();
        }

        static string GetDownloadItemDisplayName() => LocaleBase.Locale.Update.DownloadFirmwareItem + " (" + GetFirmwareServerName() + ")";

        /// <summary>
        /// The regex drops "http" or "https" and any ':' and '/' after it, returning the rest (host
        /// and path). When the setting contains no "http", the match fails and the group's Value is
        /// empty.
        /// </summary>
        static string GetFirmwareServerName()
            => Regex.Match(State.Current.FirmwaresServer, @"(?<schema>https?[:\/]*)(?<server>.*)").Groups["server"]?.Value ?? "";
        
        void SaveSelectedIndex()
        {
            // Runs before each selection change, so choosing the download row leaves _lastMeterId
            // on the previous real row. Out-of-range indexes are skipped as well.
            if (List.ElementAtOrDefault(SelectedIndex)?.IsDownloadItem ?? true)
                return;
            _lastMeterId = SelectedIndex;
        }

        void ResetSavedSelectedIndex()
        {
            _lastMeterId = 0;
        }

        void RestoreSelectedIndex()
        {
            if (List.ElementAtOrDefault(_lastMeterId).IsDownloadItem)
                _lastMeterId = 0;
            SelectedIndex = _lastMeterId;
        }

        protected override void OnBeforeSelectedIndexChanged()
        {
            SaveSelectedIndex();
        }
        protected override void OnAfterSelectedIndexChanged()
        {
            VersionText = "";
            VersionColor = Color.Black;

            var item = List.ElementAtOrDefault(SelectedIndex);
            var nullItem = item?.IsNullItem ?? true;
            var isDownload = item?.IsDownloadItem ?? false;
            // The null placeholder, or an index outside the list, leaves the text cleared and the
            // colour black.
            if (nullItem)
                return;
            // Before the thread starts, the list is disabled and the bootloader status gets Wait
            // and ProgressVisible, which turns off erase, program, verify, open and change
            // firmware in ButtonsEnabledViewModel. TryDownloadFirmware undoes all of it.
            if (isDownload)
            {
                _oldEnabled = IsEnabled;
                IsEnabled = false;
                _status.SetMessage(string.Format(LocaleBase.Locale.Update.Downloading, GetFirmwareServerName()), true);
                _operation.Start();
                BootloaderStatus.UpdateStatus(add: BootloaderStatusType.Wait | BootloaderStatusType.ProgressVisible);
                var th = new Thread(TryDownloadFirmware);
                th.Start();
                return;
            }
            // For a real file, reloads from disk so a changed or deleted file shows current text,
            // in red when Failed.
            item.Update();
            VersionText = item.VersionText;
            VersionColor = item.Failed ? Color.Red : Color.Black;
        }

        void TryDownloadFirmware()
        {
            try
            {
                DownloadFirmware();
            }
            finally
            {
                // Undoes every setting the download branch made, even if the download throws.
                _operation.Cancel();
                BootloaderStatus.UpdateStatus(remove: BootloaderStatusType.Wait | BootloaderStatusType.ProgressVisible);
                IsEnabled = _oldEnabled;
            }
        }

        void DownloadFirmware()
        {
            var maxVerPath = string.Empty;

            // With DownloadFirmwareAlways no local version is passed and maxVerPath stays empty.
            // Otherwise the newest version among the listed real files is passed, and its path is
            // kept.
            var maxver = State.Current.DownloadFirmwareAlways ? null : _device.GetMaxVersion(out maxVerPath, List.Select(x => x.FullPath).Where(x => !string.IsNullOrEmpty(x)).ToArray(), true);

            using (var manager = new UpdateFirmwareManager(_operation.Handler))
            {
                manager.StateChanged += UpdateStateChanged;
                manager.DownloadProgressChanged += DownloadProgressChanged;
                manager.CheckUpdate(_device, maxver);
                bool fail = false;
                // UpdateAvailable downloads the file and opens it on the UI thread.
                // UpdateNotNeeded selects the newest local row, or opens that file when it is not
                // listed. Any other state, or an empty download path, counts as a failure.
                if (manager.State == UpdateServiceState.UpdateAvailable)
                {
                    var path = manager.DownloadUpdate(_device);
                    if (string.IsNullOrEmpty(path))
                        fail = true;
                    else
                        Invoke(new Action(() => OpenMeter(path)));
                }
                else if (manager.State == UpdateServiceState.UpdateNotNeeded)
                {
                    var item = List.FirstOrDefault(x => x.FullPath == maxVerPath);
                    var idx = Items.IndexOf(item);
                    if (idx >= 0)
                        SelectedIndex = idx;
                    else
                        Invoke(new Action(() => OpenMeter(maxVerPath)));
                    _status.SetMessage(LocaleBase.Locale.Update.UpdateNotNeeded, true);
                }
                else
                {
                    fail = true;
                }
                // On failure the selection returns to the row that was selected before the
                // download row.
                if (fail)
                    SelectedIndex = _lastMeterId;
            }
        }

        /// <summary>
        /// Identifies the device a firmware file belongs to and returns it. A match gives the
        /// current device; an ID from another device gives that device, with an error if
        /// otherDeviceSetError. When no device matches or the version can't be read, the current
        /// device is returned unchanged. Only a matching file is added to the list and selected.
        /// </summary>
        public BaseDevice OpenMeter(string path, bool otherDeviceSetError = true)
        {
            FirmwareReader reader = _device?.GetFirmwareReader();
            uint readId = 0;
            var success = reader?.TryGetDeviceId(path, out readId) ?? false;
            // The current device's reader is tried first; other devices with a
            // UniqueFirmwareReader are tried only if it fails or no device is set.
            if (!success)
            {
                var dels = DeviceList.GetAll().Where(x => x.UniqueFirmwareReader && (x != _device));
                foreach (var device in dels)
                {
                    success = device.GetFirmwareReader().TryGetDeviceId(path, out readId);
                    if (success)
                        break;
                }
            }
            if (!success || (readId != _device?.IdFirmware))
            {
                var dev = DeviceList.GetAll().FirstOrDefault(x => x.IdFirmware == readId);
                if(dev == null)
                {
                    _status.SetError(LocaleBase.Locale.BaseDevice.MeterIdentificatorNotFount);
                    RestoreSelectedIndex();
                    return Device;
                }
                if(otherDeviceSetError)
                    _status.SetError(LocaleBase.Locale.BaseDevice.OtherDeviceMeter + " " + dev.FullName);
                return dev;
            }
            var vers = _device?.GetMeterVersion(path);
            if(vers == null)
                return Device;

            var item = List.FirstOrDefault(x => x.FullPath == path) ?? new FirmwareItemViewModel(path, _device, InvokeSynchronizer);
            _update = true;
            // _update suppresses SaveList while a new row is inserted at the top and the null
            // placeholder removed; SaveDevice below writes the result once.
            if (!List.Any(x => x.FullPath == path))
                Invoke(new Action(() => {
                    List.Insert(0, item);
                    List.Remove(_nulltem);
                }));

            // Keeps at most ten file rows, plus the download row when it is last. Example: ten
            // files and the download row make 11 rows; inserting a file gives 12, more than 11, so
            // row 9 is removed.
            var count = List.LastOrDefault()?.IsDownloadItem ?? false ? 11 : 10;
            if (Items.Count > count)
                Items.RemoveAt(9);

            var idx = Items.IndexOf(item);
            if (idx < 0) idx = 0;
            SelectedIndex = idx;
            // Passing false keeps _lastMeterId, so a later failure can still return to it.
            SaveDevice(false);
            _update = false;
            return Device;
        }

        public void OpenMeter()
        {
            // Without a device file format the dialog filters on .mhx, giving the filter
            // "*.mhx|*.mhx". The returned device is not used, so a file from another device only
            // reports an error.
            var ext = _device.FirmwareFileFormat ?? ".mhx";
            var filter = $"*{ext}|*{ext}";

            using (var ofd = new OpenFileDialog() { Filter = filter })
            {
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;
                var fileName = Path.GetFullPath(ofd.FileName);

                OpenMeter(fileName);
            }
        }

        /// <summary>
        /// Asks the firmware server whether the selected file is outdated, then offers either the
        /// newest local file or a download. Nothing happens when the selected version needs no
        /// update; a null version counts as needing one.
        /// </summary>
        public void CheckLastVersion()
        {
            // A row without a path counts as being in the default firmware directory.
            var isDefaultDir = SelectedItem.FullPath?.StartsWith(PathManager.FirmwareDirectory) ?? true;
            var version = _device.GetMeterVersion(SelectedItem.FullPath);
            using (var manager = new UpdateFirmwareManager(_operation.Handler))
            {
                _availiableVersion = manager.GetAvailiableVersion(_device);
                var canDownload = manager.State == UpdateServiceState.UpdateAvailable;

                // Handlers are attached after the version query, so only state changes from the
                // download below reach the status line.
                manager.StateChanged += UpdateStateChanged;
                manager.DownloadProgressChanged += DownloadProgressChanged;

                var cur = version?.IsUpdateNeeded(_availiableVersion) ?? true;
                var maxver = _device.GetMaxVersion(out string verPath, List.Select(x => x.FullPath).Where(x=> !string.IsNullOrEmpty(x)).ToList(), true);
                var max = maxver?.IsUpdateNeeded(_availiableVersion) ?? true;
                var defDir = isDefaultDir && (version?.IsUpdateNeeded(maxver) ?? true);

                if (!cur)
                    return;

                // If a local file already matches the server and the selected file is in the
                // default directory, the newer local file is offered instead of downloading. When
                // the answer is Yes, that file is opened.
                if (!max && defDir)
                {
                    _availiableVersion = maxver;
                    var sel = (bool)Invoke(new BoolDelgate(SelectMaxVersionFirmwareQuestion));
                    if(sel)
                        OpenMeter(verPath);
                    return;
                }

                // The question is skipped when DownloadFirmwareBeforeAuto is set; the operation
                // starts only after the download completes.
                if (canDownload && (bool)Invoke(new BoolDelgate(UpdateFirmwareQuestion)))
                {
                    manager.DownloadUpdate(_device);
                    if (manager.State != UpdateServiceState.DownloadComplete)
                        return;
                    _operation.Start();
                }
            }
        }

        bool SelectMaxVersionFirmwareQuestion()
        {
            return MessageBox.Show(
                    string.Format(LocaleBase.Locale.Update.UpdateAvailableLocalQuestionFormat, _device, _availiableVersion),
                    LocaleBase.Locale.MainForm.Title,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        bool UpdateFirmwareQuestion()
        {
            if (State.Current.DownloadFirmwareBeforeAuto)
                return true;
            var uri = new Uri(State.Current.FirmwaresServer);
            return MessageBox.Show(
                    string.Format(LocaleBase.Locale.Update.UpdateAvailableQuestionFormat, uri.Host, _device, _availiableVersion),
                    LocaleBase.Locale.MainForm.Title,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        /// <summary>
        /// Maps the manager's state to the status line: progress states become messages and server
        /// failures become errors, while states not listed clear the message. A failed download is
        /// not reported while BootloaderStatus.Cancel is set.
        /// </summary>
        private void UpdateStateChanged(object sender, UpdateServiceStatusEventArgs e)
        {
            UpdateFirmwareManager manager = (UpdateFirmwareManager)sender;
            var message = "";
            var warning = "";
            switch (manager.State)
            {
                case UpdateServiceState.UpdateNotAvailiable:
                    warning = GetFirmwareServerName() + " - " + LocaleBase.Locale.Update.UpdateNotAvailiable;
                    break;
                case UpdateServiceState.Server404Error:
                    warning = string.Format(LocaleBase.Locale.Update.Server404Error, GetFirmwareServerName());
                    break;
                case UpdateServiceState.ServerError:
                    warning = string.Format(LocaleBase.Locale.Update.ServerError, GetFirmwareServerName());
                    break;
                case UpdateServiceState.DownloadComplete:
                    message = string.Format(LocaleBase.Locale.Update.DownloadComplete, GetFirmwareServerName());
                    break;
                case UpdateServiceState.DownloadFailed:
                    if(!BootloaderStatus.Cancel)
                        warning = string.Format(LocaleBase.Locale.Update.DownloadFailed, GetFirmwareServerName());
                    break;
                case UpdateServiceState.Downloading:
                    message = string.Format(LocaleBase.Locale.Update.Downloading, GetFirmwareServerName());
                    break;
                case UpdateServiceState.UpdateNotNeeded:
                    message = LocaleBase.Locale.Update.UpdateNotNeeded;
                    break;
            }
            _status.SetMessage(message, true);
            if (!string.IsNullOrWhiteSpace(warning))
                _status.SetError(warning);
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // When Progress is null, the percentage is dropped.
            _status.Progress?.Set(e.ProgressPercentage);
        }

        /// <summary>
        /// True only when a real file row is selected and its file exists on disk; placeholders and
        /// no selection give false.
        /// </summary>
        public bool CheckFirmwarePath()
        {
            var isDownload = SelectedItem?.IsDownloadItem ?? false;
            var isNullItem = SelectedItem?.IsNullItem ?? false;
            var isNotSelectedItem = SelectedItem == null;
            if (isDownload || isNullItem || isNotSelectedItem)
                return false;
            return File.Exists(FirmwarePath);
        }

        #endregion //Methods
    }
}
