using System;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// Перечисление типов интерфейсов, которые поддерживает лининка
    /// </summary>
    [Flags]
    public enum BootInterfaceType
    {
        /// <summary>Интерфейс не выбран</summary>
        None = 0x00,
        /// <summary>COM-интерфейс</summary>
        Com = 0x01,
        /// <summary>Ethernet-интерфейс</summary>
        Eth = 0x02,
        /// <summary>USB-интерфейс</summary>
        Usb = 0x04,

        /// <summary>
        /// Все интерфейсы
        /// </summary>
        All = Com | Eth | Usb,
    }
}
