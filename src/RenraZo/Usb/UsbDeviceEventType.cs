namespace RenraZo.Usb
{
    /// <summary>
    /// Перечисление событий на USB-устройстве
    /// </summary>
    public enum UsbDeviceEventType
    {
        /// <summary>
        /// Обнаружено новое USB-устройство
        /// </summary>
        Arrival = 0,

        /// <summary>
        /// USB-устройство исчезло
        /// </summary>
        Removal = 1,

        /// <summary>
        /// Обновлен драйвер на USB-устройстве
        /// </summary>
        Update = 2
    }
}
