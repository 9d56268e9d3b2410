using System;

namespace PelroLia.Devices
{
    /// <summary>
    /// Расширеные функции, специфичные для определенных модификаций счетчиков
    /// </summary>
    [Flags]
    public enum ExtendedOperations
    {
        /// <summary>
        /// Нет расширеных функций
        /// </summary>
        None = 0,

        /// <summary>
        /// Нажать кнопку ВВОД на счетчике
        /// </summary>
        GetMeter = 0x01,

        /// <summary>
        /// Нажать кнопки ВВОД + ВНИЗ
        /// </summary>
        EnterKey = 0x02
    }
}
