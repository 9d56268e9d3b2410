namespace PelroLia
{
    /// <summary>
    /// Интерфейс выбора файла прошивки
    /// </summary>
    public interface IFirmwareSelector
    {
        /// <summary>
        /// Путь к файлу прошивки
        /// </summary>
        string FirmwarePath { get; }

        /// <summary>
        /// Проверить последнюю версию прошивки
        /// </summary>
        void CheckLastVersion();

        /// <summary>
        /// Проверить путь к файлу прошивки
        /// </summary>
        /// <returns></returns>
        bool CheckFirmwarePath();
    }
}
