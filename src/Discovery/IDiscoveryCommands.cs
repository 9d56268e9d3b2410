namespace PelroLia.Discovery
{
    /// <summary>
    /// Интерфейс команд поиска устройств
    /// </summary>
    public interface IDiscoveryCommands
    {
        /// <summary>Доступно ли обновление</summary>
        bool UpdateEnabled { get; }

        /// <summary>Доступен ли выбор</summary>
        bool SelectEnabled { get; }

        /// <summary>Доступно ли применение</summary>
        bool ApplyEnabled { get; }

        /// <summary>Доступна ли отмена</summary>
        bool CancelEnabled { get; }

        /// <summary>Доступна ли проверка связи</summary>
        bool PingEnabled { get; }

        /// <summary>Видна ли проверка связи</summary>
        bool PingVisible { get; }

        /// <summary>Применить</summary>
        /// <param name="manager"></param>
        void Apply(DiscoveryManager manager);

        /// <summary>Отменить</summary>
        /// <param name="manager"></param>
        void Cancel(DiscoveryManager manager);

        /// <summary>Проверить связь</summary>
        /// <param name="manager"></param>
        void Ping(DiscoveryManager manager);
    }
}
