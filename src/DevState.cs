namespace PelroLia
{
    /// <summary>
    /// Saved settings of one device model, keyed by its ID in State.DevicesState.
    /// </summary>
    public class DevState
    {
        public string DevName { get; set; }

        /// <summary>
        /// Recent firmware paths joined by "\r\n".
        /// </summary>
        public string MetersList { get; set; }

        public int MeterId { get; set; }

        /// <summary>
        /// BootInterfaceType as int.
        /// </summary>
        public int InterfaceId { get; set; }

        public string EthernetHost { get; set; }

        public string ComPortName { get; set; }

        public int ComPortBaudRate { get; set; }

        public int ComPortAddress { get; set; }

        public bool AutoUpdate { get; set; }

        /// <summary>
        /// Hex of the password encrypted for the current user, or null.
        /// </summary>
        public string Password { get; set; }

        public bool DisableCheckFirmwareWarning { get; set; }
    }
}
