namespace PelroLia
{
    /// <summary>
    /// Интерфейс индикатора прогресса программы
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// Текущее значение прогресса
        /// </summary>
        int ProgressValue { get; }

        /// <summary>
        /// Установить значение прогресса
        /// </summary>
        /// <param name="value"></param>
        void Set(double value);

        /// <summary>
        /// Сбросить прогресс
        /// </summary>
        void Reset();
    }
}
