namespace PelroLia
{
    /// <summary>
    /// Интерфейс класса состояния вывода сообщений в программе
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// Крутилка программы
        /// </summary>
        IProgress Progress { get; }

        /// <summary>
        /// Выводимое сообщение в строке состояния программы
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Созданное, но необходимое сообщение об исключениях
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Сообщение высветится в диалоге, как сообщение с контекстом, словом, документом
        /// </summary>
        string DialogMessage { get; }

        /// <summary>
        /// Суффикс некоторых сообщений
        /// </summary>
        string MessageSuffix { get; set; }

        /// <summary>
        /// Запись обновления компонентов wait и mainPanel
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="type">Тип сообщения</param>
        /// <param name="writeToLog">Записать ли в лог</param>
        void SetMessage(string message, StatusMessageType type, bool writeToLog = true);

        /// <summary>
        /// Запись обновления компонентов wait и mainPanel
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="exception">Исключение</param>
        /// <param name="type">Тип сообщения</param>
        void SetMessage(string message, System.Exception exception, StatusMessageType type);

        /// <summary>
        /// Записать сообщение на статус программы
        /// </summary>
        /// <param name="message"></param>
        /// <param name="writeToLog">Записать ли в лог</param>
        void SetMessage(string message, bool writeToLog = true);

        /// <summary>
        /// Записать ошибку, которая выпала на статус программы
        /// </summary>
        /// <param name="message"></param>
        void SetError(string message);

        /// <summary>
        /// Записать ошибку и записать в лог
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        void SetError(string message, System.Exception exception);

        /// <summary>
        /// Записать диалоговое сообщение для пользователя
        /// </summary>
        /// <param name="message"></param>
        void SetDialog(string message);

        /// <summary>
        /// Очистить запись состояния и ошибки без влияния на крутилку
        /// </summary>
        void ClearMessage();
    }
}
