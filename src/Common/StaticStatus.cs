using System;

namespace PelroLia.Common
{
    /// <summary>
    /// Статичное свойство, вынесенное из-за того, что не использовало прямых ссылок. Убираем контекст и потоко-зависимость.
    /// </summary>
    public static class StaticStatus
    {
        /// <summary>
        /// Была ли проведена инициализация
        /// </summary>
        private static bool _init;

        /// <summary>
        /// Класс состояния программы (Крутилка / Текст / кнопки блокировать) 
        /// </summary>
        public static IStatus Status { get; private set; }

        /// <summary>
        /// Класс мимических действий (заглушек)
        /// </summary>
        public static IOperation Operation { get; private set; }

        /// <summary>
        /// Класс проверки, разрешено ли менять файл прошивки
        /// </summary>
        public static IChangeFirmwareEnabled FirmwareEnabled { get; private set; }

        /// <summary>
        /// Инициализация главного класса состояния и мимических операций
        /// </summary>
        public static void Init(IStatus status, IOperation operation, IChangeFirmwareEnabled firwareEnabled)
        {
            // Init may run only once, and a second call throws.
            if (_init)
                throw new InvalidOperationException("StaticStatus was initiated earlier");
            // The flag is set before the null checks. A call that throws ArgumentNullException
            // still uses up the single initialization, and Status may already be assigned.
            _init = true;

            Status = status ?? throw new ArgumentNullException("status");
            Operation = operation ?? throw new ArgumentNullException("operation");
            FirmwareEnabled = firwareEnabled ?? throw new ArgumentNullException("firwareEnabled");
        }
    }   
}
