/*
 * Holds the main window's interface texts as string properties, each starting with a Russian
 * default. Because every property has a public setter, the whole set can be replaced with another
 * language's text after construction. The class only carries the values; it does not format or
 * check them.
 */
using System.Windows.Forms;
using System.Resources;
using System.Xml.Serialization;
using System.Drawing.Imaging;

namespace PelroLia
{
    public class MainFormLocale
    {
        public string About { get; set; } = "О программе";
        /// <summary>
        /// Auto reads "Update", not a word for "automatic".
        /// </summary>
        public string Auto { get; set; } = "Обновить";
        public string AutoUpdateSettings { get; set; } = "";
        public string BlockUsb { get; set; } = "Блокировать USB";
        public string Cancel { get; set; } = "Отмена";
        public string ClosingText { get; set; } = "Выйти из программы?";
        public string Connect { get; set; } = "Подключить";
        public string Device { get; set; } = "Прибор";
        public string DisableActivationWarnings { get; set; } = "Отключить предупреждение при активации опций";
        public string DontDisconnectPower { get; set; } = "Не отключайте питание прибора во время выполнения операции";
        /// <summary>
        /// EnterActivationKey is the longer wording with an ellipsis; EnterActivationKeyButton is
        /// the short "Activation..." form of the same action.
        /// </summary>
        public string EnterActivationKey { get; set; } = "Ввести ключ активации...";
        public string EnterActivationKeyButton { get; set; } = "Активация...";
        public string Erase { get; set; } = "Стереть";
        /// <summary>
        /// ExitMenuLabel, FileMenuLabel and OpenMenuLabel read "Exit", "File" and "Open...";
        /// ToolsMenuLabel below reads "Tools".
        /// </summary>
        public string ExitMenuLabel { get; set; } = "Выход";
        public string ExtendedView { get; set; } = "Расширенный";
        public string FileMenuLabel { get; set; } = "Файл";
        /// <summary>
        /// Reads "Read the metrologically significant part of the software..."; Meter, despite its
        /// name, reads "Firmware".
        /// </summary>
        public string GetMeter { get; set; } = "Считать метрологически значимую часть ПО...";
        public string GroupsName { get; set; } = "Серия";
        public string Host { get; set; } = "Хост";
        public string Info { get; set; } = "Помощь";
        public string Interface { get; set; } = "Интерфейс";
        public string Language { get; set; } = "Язык";
        /// <summary>
        /// The text itself warns that linking .mhx files needs administrator rights.
        /// </summary>
        public string LinkMhx { get; set; } = "Связать с файлами .mhx (требуются права администратора)";
        public string Meter { get; set; } = "Прошивка";
        public string OpenMenuLabel { get; set; } = "Открыть...";
        public string ParametersLabel { get; set; } = "Параметры";
        public string EnmiTurnOffDisplay { get; set; } = "Отключать дисплей ЭНМИ при обновлении";
        public string Password { get; set; } = "Пароль";
        /// <summary>
        /// PortNameSelectorDisplayName and the four SerialPort...DisplayName properties name the
        /// port, address, baud rate, parity and protocol fields.
        /// </summary>
        public string PortNameSelectorDisplayName { get; set; } = "Порт";
        /// <summary>
        /// Program reads "Write" and Reset reads "Reboot", not "Program" and "Reset".
        /// </summary>
        public string Program { get; set; } = "Записать";
        public string Reset { get; set; } = "Перезагрузить";
        /// <summary>
        /// ResetCfg, ResetCfgButton and ResetCfgQuestion together form the restore-defaults action:
        /// a title, a "Default" button text and the confirmation question.
        /// </summary>
        public string ResetCfg { get; set; } = "Сбросить конфигурацию";
        public string ResetCfgButton { get; set; } = "По умолчанию";
        public string ResetCfgQuestion { get; set; } = "Вы действительно желаете восстановить конфигурацию по умолчанию?";
        public string SavePassword { get; set; } = "Сохранять пароль для подключения";
        public string SerialNumberConnection { get; set; } = "Подключение по серийному номеру";
        public string SerialPortAddressSelectorDisplayName { get; set; } = "Адрес";
        public string SerialPortBaudRateSelectorDisplayName { get; set; } = "Скорость";
        public string SerialPortParityDisplayName { get; set; } = "Четность";
        public string SerialPortProtocolDisplayName { get; set; } = "Протокол";
        public string ServiceOperations { get; set; } = "Служебные операции";
        public string SetSn { get; set; } = "Задать";
        /// <summary>
        /// Settings and ParametersLabel hold the same default text, "Parameters".
        /// </summary>
        public string Settings { get; set; } = "Параметры";
        /// <summary>
        /// SimpleView and ExtendedView read "Normal" and "Extended"; DiscoveryView and
        /// DiscoveryProgramView read "Discovery" and "Group update".
        /// </summary>
        public string SimpleView { get; set; } = "Обычный";
        public string SkipVerify { get; set; } = "Пропускать верификацию при обновлении";
        public string SuccessAllOperations { get; set; } = "Все операции успешно завершены";
        /// <summary>
        /// Title defaults to the program's own name rather than a Russian phrase.
        /// </summary>
        public string Title { get; set; } = "PelroLia";
        public string ToolsMenuLabel { get; set; } = "Инструменты";
        public string UpdateSettings { get; set; } = "Автоматическая загрузка прошивок";
        public string UsbDevice { get; set; } = "Устройство";
        /// <summary>
        /// Says USB is locked by another application.
        /// </summary>
        public string UsbDeviceBlocked { get; set; } = "USB заблокировано другим приложением";
        public string Verify { get; set; } = "Проверить";
        public string View { get; set; } = "Вид";
        public string DiscoveryView { get; set; } = "Обнаружение";
        public string DiscoveryProgramView { get; set; } = "Групповое обновление";

    }
}
