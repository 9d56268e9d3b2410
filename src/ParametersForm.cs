/*
 * A settings dialog whose public properties copy values into and out of its controls, so the
 * caller sets them, shows the form and reads them back afterwards. SetDevices fills _data with one
 * DeviceUpdateInfo per device that has a firmware server, and binds it to the grid. Changing the
 * server selection recomputes each row's link and rebinds. AutoUpdate and
 * DisableCheckFirmwareWarning are built from _data, so SetDevices must run before they are read or
 * the server selection changes.
 */
using SolvoZa.Forms;
using PelroLia.Properties;
using System.Collections.Generic;
using System.Windows.Forms;
using PelroLia.Devices;

namespace PelroLia
{
    public partial class ParametersForm : Form
    {
        #region Static members
        /// <summary>
        /// Order matters: Language is an index into this list, so 0 is "Русский" and 1 is
        /// "English".
        /// </summary>
        private static readonly List<string> _languageItems;

        static ParametersForm()
        {
            _languageItems = new List<string>() { "Русский", "English" };
        }
        #endregion
        #region Public members

        /// <summary>
        /// Returns -1 when nothing is selected, and a set only works once the constructor has bound
        /// _languageItems.
        /// </summary>
        public int Language
        {
            get { return language.SelectedIndex; }
            set { language.SelectedIndex = value; }
        }

        public bool DisableActivationWarnings
        {
            get { return disableActivationWarnings.Checked; }
            set { disableActivationWarnings.Checked = value; }
        }

        public bool SavePasswords
        {
            get { return savePasswords.Checked; }
            set { savePasswords.Checked = value; }
        }

        public bool SkipVerify
        {
            get { return skipVerify.Checked; }
            set { skipVerify.Checked = value; }
        }

        #endregion
        #region Constructor
        public ParametersForm()
        {
            InitializeComponent();

            // Replaces the designer image with the one Dpi.GetImage picks from the normal and
            // large variants of the folder icon.
            if(!DesignMode)
            {
                changeDirectoryButton.Image = Dpi.GetImage(Resources.folder_open, Resources.folder_open_large);
            }

            SetLocale();

            // The box is set before the handler is attached, so this first assignment does not
            // toggle the file association.
            linkMhx.Checked = FileAssociation.IsAssociated;
            linkMhx.CheckedChanged += LinkMhx;

            language.DataSource = _languageItems;
            changeDirectoryButton.Click += ChangeFirmwaresDirectory;

            dataGrid.AutoGenerateColumns = false;

            firmwaresServerComboBox.DataSource = State.Current.FirmwaresServerList;

            // The server choice is shown only when there is more than one server; otherwise the
            // label and combo box stay hidden as the designer left them.
            if (State.Current.FirmwaresServerList.Count > 1)
            {
                firmwaresServerLabel.Visible = true;
                firmwaresServerComboBox.Visible = true;
            }

            // The handler is attached after binding, so the selection change caused by binding
            // does not reach UpdateAutoUpdateGrid before _data exists.
            firmwaresServerComboBox.SelectedIndexChanged += UpdateAutoUpdateGrid;

            displayEnmi4meCheckBox.Text = LocaleBase.Locale.MainForm.EnmiTurnOffDisplay;

            var uLocale = LocaleBase.Locale.Update;

            firmwaresServerLabel.Text = uLocale.Server;
            downloadToLabel.Text = uLocale.FirmwaresDirectoryLabel;
            autoColumn.HeaderText = uLocale.AutoUpdateColumnHeader;
            enableCheckFirmwareWarningColumn.HeaderText = LocaleBase.Locale.Warning.EnableWarningColumnHeader;
            deviceColumn.HeaderText = uLocale.DeviceColumnHeader;
            // The checkbox text is the first locale string, a space, then the second string in
            // double quotes, e.g. A + " \"" + B + "\"".
            downloadAlways.Text = string.Concat(uLocale.DownloadAlwaysWhenChoosing, " \"", uLocale.DownloadFirmwareItem, "\"");
        }

        /// <summary>
        /// Each row recomputes its link for the selected server. The DataSource is cleared and then
        /// reassigned because the list instance is the same, which makes the grid read the rows
        /// again.
        /// </summary>
        private void UpdateAutoUpdateGrid(object sender, System.EventArgs e)
        {
            foreach (var item in _data)
            {
                item.UpdateFirmwareLink(FirmwaresServer);
            }

            dataGrid.DataSource = null;
            dataGrid.DataSource = _data;
        }

        #endregion
        #region Private members

        /// <summary>
        /// Guards against reentry: LinkMhx sets linkMhx.Checked, which raises CheckedChanged again,
        /// and the nested call returns at once.
        /// </summary>
        private bool _linkChanged;

        private void LinkMhx(object sender, System.EventArgs e)
        {
            if (_linkChanged)
            {
                return;
            }

            _linkChanged = true;

            // Toggles based on the real association rather than the checkbox. The box is then
            // synced to the real state, so if the change did not take effect the box reverts.
            if (FileAssociation.IsAssociated)
            {
                FileAssociation.Remove();
            }
            else
            {
                FileAssociation.Associate(null, null);
            }

            linkMhx.Checked = FileAssociation.IsAssociated;

            _linkChanged = false;
        }

        private void SetLocale()
        {
            MainFormLocale locale = LocaleBase.Locale.MainForm;
            var uLocale = LocaleBase.Locale.Update;
            Text = locale.ParametersLabel;
            languageLabel.Text = locale.Language;
            disableActivationWarnings.Text = locale.DisableActivationWarnings;
            linkMhx.Text = locale.LinkMhx;
            savePasswords.Text = locale.SavePassword;
            skipVerify.Text = locale.SkipVerify;
            updateFirmwarePropertiesLabel.Text = locale.UpdateSettings;
            checkFirmwareBeforeAuto.Text = uLocale.CheckFirmwareBeforeAuto;
            downloadFirmwareBeforeAuto.Text = uLocale.AutoDownloadFirmwareAlways;
            okButton.Text = LocaleBase.Locale.Default.Ok;
            cancelButton.Text = LocaleBase.Locale.Default.Cancel;
            restartEnLabel.Text = LocaleBase.Locale.WillRestartOnChangeEn;
            restartRuLabel.Text = LocaleBase.Locale.WillRestartOnChangeRu;
        }

        public string FirmwaresServer
        {
            get
            {
                // Casts SelectedValue to string, since the combo box is bound to
                // State.Current.FirmwaresServerList.
                return (string)firmwaresServerComboBox.SelectedValue;
            }
            set
            {
                firmwaresServerComboBox.SelectedItem = value;
            }
        }

        public Dictionary<uint, bool> AutoUpdate
        {
            get { return GetAutoUpdate(); }
        }

        public Dictionary<uint, bool> DisableCheckFirmwareWarning
        {
            get { return GetDisableCheckFirmwareWarning(); }
        }

        public string FirmwaresDirectory
        {
            get
            {
                try
                {
                    // A relative path is resolved against the current directory. Text that
                    // GetFullPath rejects falls back to PathManager.FirmwareDirectory.
                    return System.IO.Path.GetFullPath(firmwaresDirectory.Text);
                }
                catch
                {
                    return PathManager.FirmwareDirectory;
                }
            }
            set
            {
                firmwaresDirectory.Text = value;
            }
        }

        public bool DownloadFirmwareAlways
        {
            get { return downloadAlways.Checked; }
            set { downloadAlways.Checked = value; }
        }

        public bool CheckFirmwareBeforeAuto
        {
            get { return checkFirmwareBeforeAuto.Checked; }
            set { checkFirmwareBeforeAuto.Checked = value; }
        }

        public bool DownloadFirmwareBeforeAuto
        {
            get { return downloadFirmwareBeforeAuto.Checked; }
            set { downloadFirmwareBeforeAuto.Checked = value; }
        }

        public bool Enmi4METurnOffDisplay
        {
            get { return displayEnmi4meCheckBox.Checked; }
            set { displayEnmi4meCheckBox.Checked = value; }
        }

        private void ChangeFirmwaresDirectory(object sender, System.EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the resolved directory. Cancelling leaves the text box
                // unchanged.
                dialog.SelectedPath = FirmwaresDirectory;

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FirmwaresDirectory = dialog.SelectedPath;
                }
            }
        }
        #endregion
        #region AutoUpdate and Firmware warning

        /// <summary>
        /// Rows follow the order of the groups, then the order of the devices within each group.
        /// Example: groups [A, B] and devices d1 in B, d2 in A, and d3 in A with no server give the
        /// rows d2, d1. Devices in an unlisted group are skipped, and a repeated group name adds
        /// its devices twice.
        /// </summary>
        public void SetDevices(List<string> groups, List<BaseDevice> devices)
        {
            _data = new List<DeviceUpdateInfo>();
            foreach (var group in groups)
            {
                foreach (var device in devices)
                {
                    if (device.GroupName == group && !string.IsNullOrEmpty(device.FirmwareServerName))
                    {
                        _data.Add(new DeviceUpdateInfo(device));
                    }
                }
            }

            dataGrid.DataSource = _data;
        }

        private Dictionary<uint, bool> GetAutoUpdate()
        {
            Dictionary<uint, bool> result = new Dictionary<uint, bool>();

            foreach (var item in _data)
            {
                // Dictionary.Add throws if two rows share an Id.
                result.Add(item.Id, item.UpdateEnabled);
            }

            return result;
        }

        private Dictionary<uint, bool> GetDisableCheckFirmwareWarning()
        {
            Dictionary<uint, bool> result = new Dictionary<uint, bool>();

            foreach (var item in _data)
            {
                // The grid column holds the enable flag, so it is inverted here: a checked row
                // yields false.
                result.Add(item.Id, !item.EnableCheckFirmwareWarning);
            }

            return result;
        }

        /// <summary>
        /// Grid rows are bound through the columns' DataPropertyName, so checkbox edits write
        /// straight into UpdateEnabled and EnableCheckFirmwareWarning on these objects.
        /// </summary>
        private List<DeviceUpdateInfo> _data;
        #endregion
    }
}
