namespace PelroLia
{
    /// <summary>
    /// Событие делегата для 3-го типа
    /// </summary>
    /// <param name="id"></param>
    /// <param name="updater"></param>
    public delegate void UpdateFirmwareEventHandler(uint id, UpdateFirmwareManager updater);
    /// <summary>
    /// Обыный дублегат для булевой операции
    /// </summary>
    /// <returns></returns>
    internal delegate bool BoolDelgate();
}
