using System;
using System.Collections.Generic;
using PelroLia.Devices.Firmwares;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// A device model the bootloader can update: its identity and memory layout, set by the
    /// subclass constructors, the settings the user keeps per model, and the operations over the
    /// link given by SetInterface. The link-specific parts are in the other BaseDevice files.
    /// </summary>
    public partial class BaseDevice
    {
        #region Constants

        /// <summary>
        /// Size of the memory image in KB, above the largest HexSize of the models.
        /// </summary>
        protected const int kBytesCount = 0x4000;

        #endregion

        #region Fields

        string _fullName;
        string _updateName;
        uint? _idCom;
        uint? _idIP;
        uint? _idHash;

        /// <summary>
        /// One flag per KB page that the loaded image writes.
        /// </summary>
        protected bool[] kBytes = new bool[kBytesCount];

        /// <summary>
        /// The loaded image, 0xFF where the file gives no data.
        /// </summary>
        protected byte[] _memory = new byte[kBytesCount * 1024];

        #endregion

        #region .ctor

        public BaseDevice()
        {
            Firmwares = new List<string>();
            SecureNullPasswordFirst = true;
        }

        #endregion

        #region Identity

        /// <summary>Series of the model</summary>
        public string GroupName { get; protected set; }

        public string Name { get; protected set; }

        public string FullName
        {
            get { return _fullName ?? Name; }
            protected set { _fullName = value; }
        }

        /// <summary>
        /// Name in the firmware download options.
        /// </summary>
        public string UpdateName
        {
            get { return _updateName ?? FullName; }
            protected set { _updateName = value; }
        }

        public BootInterfaceType Interfaces { get; protected set; }

        /// <summary>
        /// Model ID: the ID in the firmware files and the key of the saved settings.
        /// </summary>
        public uint ID { get; protected set; }

        public virtual uint DeviceType => ID;

        /// <summary>
        /// ID the bootloader reports over COM and USB.
        /// </summary>
        public uint IdCom
        {
            get { return _idCom ?? ID; }
            protected set { _idCom = value; }
        }

        /// <summary>
        /// ID in the discovery answers and the UDP boot frames.
        /// </summary>
        public uint IdIP
        {
            get { return _idIP ?? ID; }
            protected set { _idIP = value; }
        }

        /// <summary>
        /// Further discovery IDs of the same model, or null.
        /// </summary>
        public uint[] IdIPList { get; protected set; }

        /// <summary>
        /// Second ID the bootloader reports at connect.
        /// </summary>
        public uint IdHash
        {
            get { return _idHash ?? IdCom; }
            protected set { _idHash = value; }
        }

        public uint IdFirmware => ID;

        /// <summary>USB product ID</summary>
        public ushort PID { get; protected set; }

        /// <summary>
        /// Further USB product IDs of the model, or null for PID alone.
        /// </summary>
        public ushort[] PIDList { get; protected set; }

        #endregion

        #region Memory layout and firmware

        /// <summary>Image size in KB</summary>
        public int HexSize { get; protected set; }

        /// <summary>Protected KB at the start of the memory, never written</summary>
        public int HexProtect { get; protected set; }

        /// <summary>First KB of the erase window; 0 takes HexProtect</summary>
        public int HexStart { get; protected set; }

        /// <summary>End KB of the erase window, exclusive; 0 takes HexSize</summary>
        public int HexEnd { get; protected set; }

        /// <summary>Name of the metrological image</summary>
        public string HexName { get; protected set; }

        /// <summary>Name of the model on the firmware server; null when it has none</summary>
        public string FirmwareServerName { get; protected set; }

        /// <summary>Extension of the firmware files; null is ".mhx"</summary>
        public string FirmwareFileFormat { get; protected set; }

        public bool IsMiklaVersion { get; protected set; }

        public bool UniqueFirmwareReader { get; protected set; }

        public ExtendedOperations AvailiableExtendedOperations { get; protected set; }

        /// <summary>The "device=" name of the activation key files</summary>
        public string EnterKeyDeviceName { get; protected set; }

        public bool SaveGetMeter { get; protected set; }

        public bool FtpAvailable { get; protected set; }

        /// <summary>
        /// Text of the loaded image's version, or the reason it could not be loaded.
        /// </summary>
        public string FirmwareVersion { get; protected set; }

        public VersionInfo FirmwareVersionInfo { get; protected set; }

        #endregion

        #region Connection parameters

        /// <summary>The connect command carries the password</summary>
        public bool SecureConnect { get; protected set; }

        /// <summary>The empty password is tried before Password</summary>
        public bool SecureNullPasswordFirst { get; protected set; }

        /// <summary>The device restarts when it enters the bootloader, and the link is opened anew</summary>
        public bool DefaultReconnect { get; protected set; }

        /// <summary>The Ethernet reset into the bootloader goes through Network.Reset</summary>
        public bool EthResetFindIP { get; protected set; }

        public bool EnableResetCfgEthernet { get; protected set; }

        /// <summary>The UDP boot frames carry the work ID flag</summary>
        protected bool UseWorkId { get; set; }

        #endregion

        #region Settings kept per model

        public string Password { get; set; }

        public List<string> Firmwares { get; }

        public int FirmwareIndex { get; set; }

        /// <summary>Last chosen link</summary>
        public BootInterfaceType InterfaceIndex { get; set; }

        public string EthHost { get; set; }

        public string ComPortName { get; set; }

        public int ComPortSpeed { get; set; }

        public int ComPortAddress { get; set; }

        public bool AutoUpdateFirmwareEnabled { get; set; }

        public bool DisableCheckFirmwareWarning { get; set; }

        #endregion

        #region Events

        public event EventHandler FirmwaresUpdated;

        public void OnFirmwaresUpdated()
        {
            FirmwaresUpdated?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Firmware image

        /// <summary>
        /// A new reader for every call, since some models give it their connection state.
        /// </summary>
        public virtual FirmwareReader GetFirmwareReader()
        {
            if (FirmwareFileFormat == ".hex")
                return new FirmwareHexReader(IdFirmware, HexSize, HexProtect, IsMiklaVersion);
            return new FirmwareReader(IdFirmware, HexSize, HexProtect, IsMiklaVersion);
        }

        /// <summary>
        /// Loads the file into the memory image. FirmwareVersion then holds the version text, or
        /// the reason of the failure.
        /// </summary>
        public bool CreateMemoryImage(string path)
        {
            var reader = GetFirmwareReader();
            if (!reader.TryCreateMemoryImage(path, kBytes, _memory))
            {
                FirmwareVersionInfo = null;
                FirmwareVersion = reader.ExceptionMessage;
                return false;
            }
            FirmwareVersionInfo = reader.Version;
            FirmwareVersion = $"{Locale.BaseDevice.ver} {reader.Version}";
            if (reader.Version?.Date != null)
                FirmwareVersion += $" {Locale.BaseDevice.from} {reader.Version.Date:dd.MM.yyyy}";
            return true;
        }

        #endregion

        public override string ToString()
        {
            return FullName;
        }
    }
}
