using PelroLia.Devices;
using PelroLia.Devices.Base;

namespace PelroLia
{
    /// <summary>
    /// One row of the download options: a model that has firmware on the server.
    /// </summary>
    public class DeviceUpdateInfo
    {
        readonly BaseDevice _device;

        public DeviceUpdateInfo(BaseDevice device)
        {
            _device = device;
            UpdateEnabled = device.AutoUpdateFirmwareEnabled;
            EnableCheckFirmwareWarning = !device.DisableCheckFirmwareWarning;
            UpdateFirmwareLink(State.Current.FirmwaresServer);
        }

        public uint Id => _device.ID;

        public string DeviceName => _device.UpdateName ?? _device.FullName;

        /// <summary>Download the model's firmware in the background at start</summary>
        public bool UpdateEnabled { get; set; }

        public bool EnableCheckFirmwareWarning { get; set; }

        public string FirmwareLink { get; private set; }

        public void UpdateFirmwareLink(string serverName)
        {
            FirmwareLink = _device.GetFirmwareLink(serverName);
        }
    }
}
