namespace PelroLia.Common
{
    /// <summary>
    /// Интерфейс события разрешения использования автоматического файла прошивки
    /// </summary>
    public interface IChangeFirmwareEnabled
    {
        /// <summary>
        /// Разрешено ли менять файла прошивки
        /// </summary>
        bool ChangeFirmwareEnabled { get; }
    }
}
