/*
 * Represents one row of the firmware list: either a real file path, or one of two placeholder rows
 * (download and null) recognised from the path text. For real files, Update loads the image
 * through the owning device to fill VersionText and Failed. Placeholders return before touching
 * the device, so they can be built with a null device.
 */
using System.ComponentModel;
using System.IO;
using PelroLia.Devices;
using PelroLia.Devices.Base;

namespace PelroLia.ViewModels
{
    public class FirmwareItemViewModel : ViewModelBase
    {
        #region Fields

        private readonly BaseDevice _dev;

        private string _versionText;
        private bool _failed;
        private string _displayName;

        #endregion
        #region Properties

        public bool IsDownloadItem { get; }

        public bool IsNullItem { get; }

        public string DisplayName
        {
            get => _displayName;
            private set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        /// <summary>
        /// Null for download and null placeholder rows; holds the given path only for real files.
        /// </summary>
        public string FullPath { get; }

        public string VersionText
        {
            get => _versionText;
            private set
            {
                if (_versionText != value)
                {
                    _versionText = value;
                    OnPropertyChanged(nameof(VersionText));
                }
            }
        }

        public bool Failed
        {
            private set
            {
                if (_failed != value)
                {
                    _failed = value;
                    OnPropertyChanged(nameof(Failed));
                }
            }
            get => _failed;
        }

        #endregion //Properties
        #region Constructors

        /// <summary>
        /// Calls Update at once, so a real file is checked on disk and its image loaded as soon as
        /// the row is created.
        /// </summary>
        public FirmwareItemViewModel(string path, BaseDevice dev, ISynchronizeInvoke sync) : base(sync)
        {
            _dev = dev;
            DisplayName = path;
            IsDownloadItem = path.IsDownloadFirmwareItem();
            IsNullItem = path.IsNullFirmwareItem();
            if (!IsDownloadItem && !IsNullItem)
                FullPath = path;
            Update();
        }

        #endregion //Constructors
        #region Methods

        public void Update()
        {
            if (IsDownloadItem || IsNullItem)
                return;

            // A missing file sets Failed and a text of the form "name - <not found text>." without
            // calling the device.
            if (!File.Exists(FullPath))
            {
                VersionText = Path.GetFileName(FullPath) + " - " + LocaleBase.Locale.BaseDevice.FileNotFound + ".";
                Failed = true;
                return;
            }

            // The version text is still built after a failed image load, so it may show stale or
            // empty device data. Failed marks it for red display, and is cleared once it loads.
            Failed = !_dev.CreateMemoryImage(FullPath);
            VersionText = _dev.FullName + " - " + _dev.FirmwareVersion;
        }
        #endregion //Methods
    }
}
