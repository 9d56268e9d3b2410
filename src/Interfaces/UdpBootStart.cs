namespace PelroLia.Interfaces
{
    /// <summary>
    /// Пакет запуска загрузчика по UDP
    /// </summary>
    public struct UdpBootStart
    {
        /// <summary>Команда загрузчика</summary>
        public uint boot;
        /// <summary>Идентификатор устройства</summary>
        public uint ID;
        /// <summary>Серийный номер</summary>
        public uint serial;
        /// <summary>IP-адрес</summary>
        public uint IP;
        /// <summary>Пароль</summary>
        public char[] password;
    }
}
