using System;

namespace PelroLia
{
    /// <summary>
    /// Все возможные типы состояния программы
    /// </summary>
    [Flags]
    public enum BootloaderStatusType : int
    {
        /// <summary> Default </summary>
        None                = 0x00,

        /// <summary> Высчитывать 95% для прогресса (100% только после этой команды) </summary>
        Connected           = 0x0001,

        /// <summary> Открыть форму Wait </summary>
        Wait                = 0x0002,

        /// <summary> Делать кнопку Cancel неактивной </summary>
        Cancel              = 0x0004,

        /// <summary> Можно сбросить все настройки на устройстве (CФГ) </summary>
        CanResetCfg         = 0x0008,

        /// <summary> Включить / Выключить все кнопки </summary>
        EnableButtons       = 0x0010,

        /// <summary> Сделать ProgressBar видимым / Невидимым </summary>
        ProgressVisible     = 0x0020,

        /// <summary>Сделать тект и крутилку, и строку состояния видимой цвет серый / недоступный цвет </summary>
        CancelEnabled       = 0x0040,

        /// <summary>Пиликнуть спикером</summary>
        Reset               = 0x0080,

        /// <summary> Разрешение ввода серийного номера </summary>
        SetSerialEnabled    = 0x0100,
    }
}
