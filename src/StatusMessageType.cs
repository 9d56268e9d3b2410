namespace PelroLia
{
    /// <summary>
    /// Тип сообщения в строке состояния
    /// </summary>
    public enum StatusMessageType
    {
        /// <summary>Обычное сообщение</summary>
        Default = 0,
        /// <summary>Сообщение об ошибке</summary>
        Error = 1,
        /// <summary>Диалоговое сообщение</summary>
        Dialog = 2,
    }
}
