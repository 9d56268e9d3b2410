namespace PelroLia.ViewModels
{
    /// <summary>
    /// Режим отображения главного окна
    /// </summary>
    public enum ViewState
    {
        /// <summary>Не задан</summary>
        None = 0,
        /// <summary>Простой режим</summary>
        Simple = 1,
        /// <summary>Расширенный режим</summary>
        Extended = 2,
        /// <summary>Поиск устройств</summary>
        Discovery = 3,
        /// <summary>Прошивка найденных устройств</summary>
        DiscoveryProgram = 4,
    }
}
