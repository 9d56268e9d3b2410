/*
 * Fills each section of the shared LocaleBase.Locale object with English text by plain field
 * assignment. Apply is the entry point and calls one private method per section. Each method
 * writes only to its own section object, so their order inside Apply does not change the result.
 * Nothing is reset first: a field not assigned here keeps its previous value. Strings containing
 * {0}, {1} or {2} are composite format strings, and their placeholder numbers must survive any
 * edit.
 */
namespace PelroLia
{
    internal static class Locale_en
    {
        /// <summary>
        /// Each call reassigns every listed field, so calling it twice just repeats the same
        /// writes.
        /// </summary>
        public static void Apply()
        {
            // The eight calls match the eight section fields declared on LocaleBase. A new section
            // added there needs its own method and a call here, or it keeps its initializer text.
            ApplyBaseDevice();
            ApplyDefault();
            ApplyDevices();
            ApplyEnterKey();
            ApplyMainForm();
            ApplyUpdate();
            ApplyWarningForm();
            ApplyDiscovery();
        }

        /// <summary>
        /// Messages for device communication, flashing and activation steps. Some values are full
        /// sentences; others are short lowercase words (code, line, attempt, dated, v.) that read
        /// as pieces of longer text, so keep their casing and lack of punctuation.
        /// </summary>
        private static void ApplyBaseDevice()
        {
            LocaleBase.Locale.BaseDevice.AuthorizeBlocked = "Authorization blocked";
            LocaleBase.Locale.BaseDevice.AuthorizeKeyOld = "Authorization code is outdated";
            LocaleBase.Locale.BaseDevice.AuthorizeWrongPassword = "Wrong password";
            LocaleBase.Locale.BaseDevice.Code = "code";
            LocaleBase.Locale.BaseDevice.CommandLength = "Command length";
            LocaleBase.Locale.BaseDevice.CommandNotAccepted = "Command not accepted";
            LocaleBase.Locale.BaseDevice.CommandNotSend = "Failed to send request";
            LocaleBase.Locale.BaseDevice.ComSendError = "Transmission error";
            LocaleBase.Locale.BaseDevice.ConnectionCommandNotAccept = "Connection command not accepted";
            LocaleBase.Locale.BaseDevice.ConnectionLost = "Connection lost";
            LocaleBase.Locale.BaseDevice.CounterEraseBlockOutOfRange = "Erase block counter overflow";
            // The two DataInAddressDifferent values are halves of one phrase. A translation has to
            // keep the split so the words still read in order around whatever is placed between
            // them.
            LocaleBase.Locale.BaseDevice.DataInAddressDifferent1 = "data at address";
            LocaleBase.Locale.BaseDevice.DataInAddressDifferent2 = "differ from master";
            LocaleBase.Locale.BaseDevice.DecryptKeyException = "Failed to decrypt activation key";
            LocaleBase.Locale.BaseDevice.DeviceConnection = "Connecting to device";
            LocaleBase.Locale.BaseDevice.DeviceIsBusy = "Device is occupied";
            LocaleBase.Locale.BaseDevice.DeviceLost = "Device doesn't respond";
            LocaleBase.Locale.BaseDevice.DeviceNotFound = "No devices connected";
            LocaleBase.Locale.BaseDevice.Erase = "Erase";
            LocaleBase.Locale.BaseDevice.EraseIndexException = "Index of erased sector doesn't match that of requested";
            LocaleBase.Locale.BaseDevice.Erasing = "Erasing";
            LocaleBase.Locale.BaseDevice.ErrorConnection = "Connection error";
            LocaleBase.Locale.BaseDevice.ErrorFailToSendUdpData = "Error: fail to send UDP data";
            LocaleBase.Locale.BaseDevice.ErrorWriteToMemory = "Memory write error";
            LocaleBase.Locale.BaseDevice.ExceptionCode = "Exception code";
            LocaleBase.Locale.BaseDevice.ExceptionFile = "Failed to read file";
            LocaleBase.Locale.BaseDevice.FileCrcException = "File is corrupt, CRC error";
            LocaleBase.Locale.BaseDevice.FileNotFound = "File doesn't exist";
            LocaleBase.Locale.BaseDevice.FlashTestException = "Error when testing Flash";
            // Lowercase field names such as from and ver have to be used as they stand.
            LocaleBase.Locale.BaseDevice.from = "dated";
            LocaleBase.Locale.BaseDevice.FunctionCode = "Function code";
            LocaleBase.Locale.BaseDevice.HashException = "Hash mismatch";
            // Takes two arguments: string.Format(value, "0x10", "0x20") gives "Invalid address
            // 0x10, was expected 0x20".
            LocaleBase.Locale.BaseDevice.HexConverterInvalidAddressFormat = "Invalid address {0}, was expected {1}";
            LocaleBase.Locale.BaseDevice.HexLineParserCrcError = "CRC exception";
            // Single placeholder: a length of 7 yields "Invalid line length 7".
            LocaleBase.Locale.BaseDevice.HexLineParserInvalidLength = "Invalid line length {0}";
            // The quotes around {0} and the colon are literal text. Only curly braces would need
            // doubling to appear literally in a composite format string.
            LocaleBase.Locale.BaseDevice.HexLineParserInvalidStartSymbolFormat = "Line starts with symbol '{0}' instead of ':'.";
            LocaleBase.Locale.BaseDevice.HexLineParserStringIsEmpty = "Empty line";
            LocaleBase.Locale.BaseDevice.InvalidAnswer = "incorrect response";
            LocaleBase.Locale.BaseDevice.InvalidIdConnection = "ID mismatch, connection failure";
            // {0} sits inside literal parentheses, so 12 gives "invalid line (12)".
            LocaleBase.Locale.BaseDevice.InvalidLine = "invalid line ({0})";
            LocaleBase.Locale.BaseDevice.InvalidPacketHeader = "Key application error";
            LocaleBase.Locale.BaseDevice.InvalidPacketLength = "Incorrect packet length";
            LocaleBase.Locale.BaseDevice.InvalidPacketNumber = "Incorrect packet number";
            LocaleBase.Locale.BaseDevice.InvalidSectorAddressConfirmation = "Incorrect sector address confirmation";
            LocaleBase.Locale.BaseDevice.LostCRC = "CRC not found";
            LocaleBase.Locale.BaseDevice.MeterIdentificatorNotFount = "Firmware ID not found";
            LocaleBase.Locale.BaseDevice.MeterSaveToFile = "Metrological firmware saved";
            LocaleBase.Locale.BaseDevice.MeterIdentificationName = "Firmware name";
            LocaleBase.Locale.BaseDevice.NotSerialNumber = "without serial number";
            // OptionActivated and OptionActivatedException are the success and failure texts for
            // applying an activation key.
            LocaleBase.Locale.BaseDevice.OptionActivated = "Activation succeeded";
            LocaleBase.Locale.BaseDevice.OptionActivatedException = "Failed to apply activation key";
            LocaleBase.Locale.BaseDevice.OtherDeviceMeter = "Firmware doesn't apply to the selected device";
            LocaleBase.Locale.BaseDevice.PacketHeaderLost = "Missing packet header";
            LocaleBase.Locale.BaseDevice.Programm = "Program";
            LocaleBase.Locale.BaseDevice.Programming = "Programming";
            LocaleBase.Locale.BaseDevice.ReadMeterData = "Reading metrological firmware";
            LocaleBase.Locale.BaseDevice.Reset = "Resetting";
            // The three ResetCfg values form a start, success and failure set for one operation.
            // The SerialNumberSet values below follow the same pattern.
            LocaleBase.Locale.BaseDevice.ResetCfgException = "Failed to restore default configuration";
            LocaleBase.Locale.BaseDevice.ResetCfgStart = "Restoring default configuration";
            LocaleBase.Locale.BaseDevice.ResetCfgSuccess = "Default configuration restored";
            LocaleBase.Locale.BaseDevice.SerialNumberKeyException = "Wrong serial number";
            LocaleBase.Locale.BaseDevice.SerialNumberRead = "Reading serial number";
            LocaleBase.Locale.BaseDevice.SerialNumberReadException = "Failed to read serial number";
            LocaleBase.Locale.BaseDevice.SerialNumberSet = "Serial number was set";
            LocaleBase.Locale.BaseDevice.SerialNumberSetException = "Failed to set serial number";
            LocaleBase.Locale.BaseDevice.SerialNumberSetStart = "Setting serial number";
            LocaleBase.Locale.BaseDevice.SetBootMode = "Entering bootloader mode";
            LocaleBase.Locale.BaseDevice.SizeDetermineFailed = "Failed to get flash memory size";
            LocaleBase.Locale.BaseDevice.Stroke = "line";
            // The checksum names are plain labels and stay the same in any language.
            LocaleBase.Locale.BaseDevice.SumCRC32 = "CRC32";
            LocaleBase.Locale.BaseDevice.SumMD5 = "MD5";
            // The lowercase "timed out" reads as a suffix, whereas TimeoutRequestException on the
            // next line is a complete message.
            LocaleBase.Locale.BaseDevice.TimeoutException = "timed out";
            LocaleBase.Locale.BaseDevice.TimeoutRequestException = "Request timed out";
            LocaleBase.Locale.BaseDevice.TransferAborted = "Transfer aborted";
            LocaleBase.Locale.BaseDevice.Try = "Attempt";
            LocaleBase.Locale.BaseDevice.TrySafeSectorWrite = "Attempted to write to protected memory";
            LocaleBase.Locale.BaseDevice.UsbDeviceNotSelected = "USB device not selected";
            LocaleBase.Locale.BaseDevice.ver = "v.";
            LocaleBase.Locale.BaseDevice.Verify = "Verify";
            LocaleBase.Locale.BaseDevice.Verifying = "Verifying";
            LocaleBase.Locale.BaseDevice.Version = "Version";
            LocaleBase.Locale.BaseDevice.WaitResetDevice = "Awaiting device reset";
            // Both incorrect-response fields carry the same text, so the message alone does not
            // show which one was raised.
            LocaleBase.Locale.BaseDevice.WrongAnswer = "Incorrect response";
            LocaleBase.Locale.BaseDevice.WrongAnswerToCommand = "Incorrect response";
            LocaleBase.Locale.BaseDevice.WrongFileFormat = "Wrong file format";
            LocaleBase.Locale.BaseDevice.PortOpenFailure = "Port Open Failure";
        }

        /// <summary>
        /// Generic words shared across forms: buttons, the COM port label, the empty firmware
        /// choice and a settings-save failure.
        /// </summary>
        private static void ApplyDefault()
        {
            LocaleBase.Locale.Default.Cancel = "Cancel";
            LocaleBase.Locale.Default.ComPort = "COM port";
            LocaleBase.Locale.Default.DetectorNoPortsFound = "No COM ports detected";
            LocaleBase.Locale.Default.Error = "Error";
            LocaleBase.Locale.Default.Exit = "Exit";
            LocaleBase.Locale.Default.NullMeterItem = "Not selected";
            LocaleBase.Locale.Default.Ok = "OK";
            LocaleBase.Locale.Default.StateException = "Failed to save settings";
        }

        /// <summary>
        /// Device model and series names; MainForm.GroupsName labels the Group fields as "Series".
        /// Several models share their series text; for example, Enip2Group, Enip2M and Enip2V1 all
        /// get the same string.
        /// </summary>
        private static void ApplyDevices()
        {
            // Sets more Devices fields than Locale_Privinia.Apply, including Enip2PMUGroup,
            // EnipPanel, Enks3MV4_3, ENLZ, Enmi4MEX2, Enmi8, EnmuA, OtherGroup and the Pmu fields.
            // When both run, those fields keep the English text from here.
            LocaleBase.Locale.Devices.Enip2Group = "ENIP-2";
            LocaleBase.Locale.Devices.Enip2M = "ENIP-2";
            LocaleBase.Locale.Devices.Enip2M2Eth = "ENIP-2 (E4x2)";
            LocaleBase.Locale.Devices.Enip2MKP = "ENIP-2 Compact";
            LocaleBase.Locale.Devices.Enip2MSFP = "ENIP-2 (SFP)";
            LocaleBase.Locale.Devices.Enip2PMUGroup = "ENIP-2 (PMU)";
            LocaleBase.Locale.Devices.Enip2V1 = "ENIP-2";
            LocaleBase.Locale.Devices.EnipPanel = "ENIP-2 Panel";
            LocaleBase.Locale.Devices.Enkm3 = "ENCM-3 (hw 5)";
            LocaleBase.Locale.Devices.Enkm3_HW6 = "ENCM-3 (hw 6)";
            LocaleBase.Locale.Devices.EnkmGroup = "ENCM-3";
            LocaleBase.Locale.Devices.Enks2BKV = "ENCS-2";
            LocaleBase.Locale.Devices.Enks2Group = "ENCS-2";
            LocaleBase.Locale.Devices.Enks3Group = "ENCS-3m";
            LocaleBase.Locale.Devices.Enks3M = "ENCS-3m (hw 3.2)";
            LocaleBase.Locale.Devices.Enks3MGT = "ENCS-3m GT Module";
            LocaleBase.Locale.Devices.Enks3MV4_2 = "ENCS-3m (hw 4)";
            LocaleBase.Locale.Devices.Enks3MV4_3 = "ENCS-3m (hw 4.3)";
            LocaleBase.Locale.Devices.Enks3MV5 = "ENCS-3m (hw 5)";
            // ENLZ and ENLZGroup are spelled in upper case, unlike the other fields; use them as
            // they stand.
            LocaleBase.Locale.Devices.ENLZ = "ENLZ";
            LocaleBase.Locale.Devices.ENLZGroup = "ENLZ";
            LocaleBase.Locale.Devices.Enmi3 = "ENMI-3";
            LocaleBase.Locale.Devices.Enmi4 = "ENMI-4";
            LocaleBase.Locale.Devices.Enmi4MEX2 = "ENMI-4m(e)-...-2";
            LocaleBase.Locale.Devices.Enmi4MEX4 = "ENMI-4m(e)-...-4";
            LocaleBase.Locale.Devices.Enmi5 = "ENMI-5";
            LocaleBase.Locale.Devices.Enmi7 = "ENMI-7";
            LocaleBase.Locale.Devices.Enmi8 = "ENMI-8";
            LocaleBase.Locale.Devices.EnmiGroup = "ENMI";
            LocaleBase.Locale.Devices.EnmuA = "ENMU (A)";
            LocaleBase.Locale.Devices.EnmuD = "ENMU (D)";
            LocaleBase.Locale.Devices.Enmv1_24 = "ENMV-1";
            LocaleBase.Locale.Devices.Enmv1_4_3R = "ENMV-1-0(4,6)/3R (w/o USB)";
            LocaleBase.Locale.Devices.Enmv1W = "ENMV-1W";
            LocaleBase.Locale.Devices.Enmv3 = "ENMV-3";
            LocaleBase.Locale.Devices.EnmvGroup = "ENMV";
            LocaleBase.Locale.Devices.Esm = "ESM";
            LocaleBase.Locale.Devices.EsmGroup = "ESM";
            LocaleBase.Locale.Devices.OtherGroup = "Other";
            // The Pmu30A and Pmu31A values end with a space that is part of the stored string, so
            // any comparison or concatenation sees it.
            LocaleBase.Locale.Devices.Pmu30A = "ENIP-2 PMU-3.0 (A) ";
            LocaleBase.Locale.Devices.Pmu31A = "Analog ";
            LocaleBase.Locale.Devices.Pmu31D = "Digital";
        }

        /// <summary>
        /// Overwrites all seven EnterKeyFormLocale fields, so none of the Russian initializer text
        /// survives on the activation-key form.
        /// </summary>
        private static void ApplyEnterKey()
        {
            LocaleBase.Locale.EnterKey.ApplyKey = "Apply key";
            LocaleBase.Locale.EnterKey.AttentionHeader = "Warning!";
            LocaleBase.Locale.EnterKey.AttentionLabel = "While operation is in progress, do not unplug the power cable or the USB cable if it is used as the only power source. Otherwise, the device will no longer function and a repair by the manufacturer will be needed.";
            // English word order puts both placeholders first, yet {0} and {1} keep the same
            // meaning as in the Russian initializer, so callers need no change. With "X" and 42
            // the result is "X #42 connected".
            LocaleBase.Locale.EnterKey.ConnectedDevice = "{0} #{1} connected";
            LocaleBase.Locale.EnterKey.KeyError = "Invalid key";
            LocaleBase.Locale.EnterKey.Title = "Activation key";
            LocaleBase.Locale.EnterKey.Paste = "Paste";
        }

        /// <summary>
        /// Only three Warning fields are set here; any other field of that section keeps its
        /// initializer text.
        /// </summary>
        private static void ApplyWarningForm()
        {
            LocaleBase.Locale.Warning.Title = "Warning";

            LocaleBase.Locale.Warning.DisableWarning = "Don't show again";
            LocaleBase.Locale.Warning.EnableWarningColumnHeader = "Check patches";
        }

        private static void ApplyMainForm()
        {
            LocaleBase.Locale.MainForm.About = "About";
            LocaleBase.Locale.MainForm.Auto = "Update";
            LocaleBase.Locale.MainForm.AutoUpdateSettings = "";
            LocaleBase.Locale.MainForm.BlockUsb = "Block USB";
            LocaleBase.Locale.MainForm.Cancel = "Cancel";
            LocaleBase.Locale.MainForm.ClosingText = "Cancel pending operation and close the program?";
            LocaleBase.Locale.MainForm.Connect = "Connect";
            LocaleBase.Locale.MainForm.Device = "Device";
            LocaleBase.Locale.MainForm.DisableActivationWarnings = "Disable warning when options are activated";
            LocaleBase.Locale.MainForm.DontDisconnectPower = "Don't disconnect the device from power source while the operation is running";
            LocaleBase.Locale.MainForm.EnterActivationKey = "Enter activation key...";
            LocaleBase.Locale.MainForm.EnterActivationKeyButton = "Activation...";
            LocaleBase.Locale.MainForm.Erase = "Erase";
            LocaleBase.Locale.MainForm.ExitMenuLabel = "Exit";
            LocaleBase.Locale.MainForm.ExtendedView = "Advanced";
            LocaleBase.Locale.MainForm.FileMenuLabel = "File";
            LocaleBase.Locale.MainForm.GetMeter = "Read metrological firmware...";
            LocaleBase.Locale.MainForm.GroupsName = "Series";
            LocaleBase.Locale.MainForm.Host = "Host";
            LocaleBase.Locale.MainForm.Info = "Help";
            LocaleBase.Locale.MainForm.Interface = "Interface";
            LocaleBase.Locale.MainForm.Language = "Language";
            // The parenthetical tells the user that file association needs administrator rights;
            // the string itself requests nothing.
            LocaleBase.Locale.MainForm.LinkMhx = "Associate with .mhx files (operation requires elevation)";
            LocaleBase.Locale.MainForm.Meter = "Firmware";
            LocaleBase.Locale.MainForm.OpenMenuLabel = "Open...";
            LocaleBase.Locale.MainForm.ParametersLabel = "Options";
            LocaleBase.Locale.MainForm.EnmiTurnOffDisplay = "Turn off ENMI display while update is in progress";
            LocaleBase.Locale.MainForm.Password = "Password";
            LocaleBase.Locale.MainForm.PortNameSelectorDisplayName = "Port";
            LocaleBase.Locale.MainForm.Program = "Program";
            LocaleBase.Locale.MainForm.Reset = "Reset";
            LocaleBase.Locale.MainForm.ResetCfg = "Restore default configuration";
            LocaleBase.Locale.MainForm.ResetCfgButton = "Default cfg";
            LocaleBase.Locale.MainForm.ResetCfgQuestion = "Do you really want to restore the default configuration?";
            LocaleBase.Locale.MainForm.SavePassword = "Remember password used for connection";
            LocaleBase.Locale.MainForm.SerialNumberConnection = "Connect by serial number";
            LocaleBase.Locale.MainForm.SerialPortAddressSelectorDisplayName = "Address";
            LocaleBase.Locale.MainForm.SerialPortBaudRateSelectorDisplayName = "Baudrate";
            LocaleBase.Locale.MainForm.SerialPortParityDisplayName = "Parity";
            LocaleBase.Locale.MainForm.SerialPortProtocolDisplayName = "Protocol";
            LocaleBase.Locale.MainForm.ServiceOperations = "Service";
            LocaleBase.Locale.MainForm.SetSn = "Set";
            LocaleBase.Locale.MainForm.Settings = "Settings";
            LocaleBase.Locale.MainForm.SimpleView = "Basic";
            LocaleBase.Locale.MainForm.SkipVerify = "Skip verification in Update mode";
            LocaleBase.Locale.MainForm.SuccessAllOperations = "All operations succeeded";
            LocaleBase.Locale.MainForm.Title = "PelroLia";
            LocaleBase.Locale.MainForm.ToolsMenuLabel = "Tools";
            LocaleBase.Locale.MainForm.UpdateSettings = "Downloads settings:";
            LocaleBase.Locale.MainForm.UsbDevice = "USB Device";
            LocaleBase.Locale.MainForm.UsbDeviceBlocked = "USB blocked by another application";
            LocaleBase.Locale.MainForm.Verify = "Verify";
            LocaleBase.Locale.MainForm.View = "View";
            LocaleBase.Locale.MainForm.DiscoveryView = "Discovery";
            LocaleBase.Locale.MainForm.DiscoveryProgramView = "Bulk update";
        }

        /// <summary>
        /// Labels for the discovery view. Values ending in Format take one {0}:
        /// IPAddressNumberFormat with 2 gives "IP-address 2", and the apply and reset messages
        /// insert the item they refer to.
        /// </summary>
        private static void ApplyDiscovery()
        {
            LocaleBase.Locale.Discovery.Discovery = "Discovery";
            LocaleBase.Locale.Discovery.Select = "Select";
            LocaleBase.Locale.Discovery.Name = "Name";
            LocaleBase.Locale.Discovery.Description = "Description";
            LocaleBase.Locale.Discovery.IPAddressNumberFormat = "IP-address {0}";
            LocaleBase.Locale.Discovery.IpAddress = "IP-address";
            LocaleBase.Locale.Discovery.SubnetMask = "Subnet mask";
            LocaleBase.Locale.Discovery.SubnetMaskNumberFormat = "Subnet mask {0}";
            LocaleBase.Locale.Discovery.Gateway = "Default gateway";
            LocaleBase.Locale.Discovery.DnsServer = "DNS server";
            LocaleBase.Locale.Discovery.DhcpEnabled = "DHCP enabled";
            LocaleBase.Locale.Discovery.DhcpServer = "DHCP server";
            LocaleBase.Locale.Discovery.Yes = "Yes";
            LocaleBase.Locale.Discovery.No = "No";
            LocaleBase.Locale.Discovery.MacAddress = "MAC";
            LocaleBase.Locale.Discovery.NetbiosName = "NetBIOS name";
            LocaleBase.Locale.Discovery.EnableDhcp = "Enable DHCP";
            LocaleBase.Locale.Discovery.DefaultNetBiosName = "NetBIOS name default";
            LocaleBase.Locale.Discovery.OpenFTP = "Open FTP...";
            LocaleBase.Locale.Discovery.SerialNumber = "Serial number";
            LocaleBase.Locale.Discovery.Apply = "Apply";
            LocaleBase.Locale.Discovery.Cancel = "Cancel";
            LocaleBase.Locale.Discovery.Ping = "Ping";
            LocaleBase.Locale.Discovery.ApplyNetworkSettingsIntentionalFormat = "Confirm network settings change for {0}:";
            LocaleBase.Locale.Discovery.ApplyingNetworkSettingsFormat = "Applying network settings to {0}...";
            LocaleBase.Locale.Discovery.WaitingForDeviceResetFormat = "Waiting for {0} to reset...";
            LocaleBase.Locale.Discovery.ApplyNetworkSettingsSuccessFormat = "Network settings applied to {0}";
            LocaleBase.Locale.Discovery.ApplyNetworkSettingsError = "Failed to apply network settings";
            LocaleBase.Locale.Discovery.WrongPasswordMessage = "Incorrect password";
            LocaleBase.Locale.Discovery.ApplyFilter = "Filter";
            // Kept as a separate field, so another language can supply its own numbering symbol
            // without touching other strings.
            LocaleBase.Locale.Discovery.NumberSymbol = "#";
            LocaleBase.Locale.Discovery.OnlySupported = "Only supported";
        }

        /// <summary>
        /// Firmware download and update texts. Where a value reads "from {0}", {0} is the source
        /// the firmware comes from.
        /// </summary>
        private static void ApplyUpdate()
        {
            LocaleBase.Locale.Update.AutoDownloadFirmwareAlways = "Download the latest firmware before update";
            LocaleBase.Locale.Update.AutoUpdateColumnHeader = "Download";
            LocaleBase.Locale.Update.CheckFirmwareBeforeAuto = "Check the latest firmware version before update";
            LocaleBase.Locale.Update.DeviceColumnHeader = "Device";
            LocaleBase.Locale.Update.DownloadAlwaysWhenChoosing = "Force download upon selection of";
            LocaleBase.Locale.Update.DownloadComplete = "Download from {0} complete";
            LocaleBase.Locale.Update.DownloadFailed = "Download from {0} failed";
            LocaleBase.Locale.Update.DownloadFirmwareItem = "Download the latest firmware";
            LocaleBase.Locale.Update.Downloading = "Downloading the latest firmware from {0}...";
            LocaleBase.Locale.Update.FirmwareLinkColumnHeader = "URL";
            LocaleBase.Locale.Update.FirmwaresDirectoryLabel = "Location";
            LocaleBase.Locale.Update.Server = "Server";
            LocaleBase.Locale.Update.Server404Error = "Failed to download firmware from {0}";
            LocaleBase.Locale.Update.ServerError = "{0} Server error";
            LocaleBase.Locale.Update.UpdateAvailable = "A new firmware version is available";
            // Three placeholders: {0} is the source, and {1} and {2} describe the firmware. The
            // local variant on the next line has no source, so its {0} and {1} take the values
            // that are {1} and {2} here. With arguments S, A, B this one starts "A new firmware A
            // B is available for download from S", while the local one with A, B starts "A new
            // firmware A B is available". Each \r\n pair ends a line, so the two pairs leave a
            // blank line before the question.
            LocaleBase.Locale.Update.UpdateAvailableQuestionFormat = "A new firmware {1} {2} is available for download from {0}.\r\n\r\nWould you like to download it and use it to update the device?";
            LocaleBase.Locale.Update.UpdateAvailableLocalQuestionFormat = "A new firmware {0} {1} is available.\r\n\r\nWould you like to use it to update the device?";
            // The field name is spelled UpdateNotAvailiable and must be used as it stands.
            LocaleBase.Locale.Update.UpdateNotAvailiable = "The firmware download for this device is not available";
            LocaleBase.Locale.Update.UpdateNotNeeded = "The latest firmware has been already downloaded";
            LocaleBase.Locale.Update.UpdateServiceMustSetFileName = "Update service must set file name";
            LocaleBase.Locale.Update.UpdateServiceUnableToReset = "Update service unable to reset";
        }
    }
}
