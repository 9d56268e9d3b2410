/*
 * Keeps Russian default text for general dialog, port-detection and error messages as writable
 * public string fields with no behavior.
 */
namespace PelroLia
{
    public class DefaultLocale
    {
        public string Cancel = "Отмена";
        public string ComPort = "COM-порт";
        public string DetectorNoPortsFound = "Портов не обнаружено";
        public string Error = "Ошибка";
        public string Exit = "Выход";
        public string NullMeterItem = "Не выбрано";
        public string Ok = "ОК";
        public string StateException = "Не удалось сохранить состояние программы";
    }
}
