/*
 * Holds the update and firmware-download texts as public fields with Russian defaults. Several are
 * composite format strings whose numbered placeholders are part of the text, so a replacement must
 * keep the same placeholders.
 */
namespace PelroLia
{
    public class UpdateLocale
    {
        public string AutoDownloadFirmwareAlways = "Загружать новую версию прошивки перед обновлением";
        public string AutoUpdateColumnHeader = "Загружать";
        public string CheckFirmwareBeforeAuto = "Проверять наличие новой версии прошивки перед обновлением";
        public string DeviceColumnHeader = "Прибор";
        public string DownloadAlwaysWhenChoosing = "Загружать всегда при выборе";
        /// <summary>
        /// In DownloadComplete, DownloadFailed, Downloading and Server404Error, {0} follows the
        /// word for "from", so it names the download source; ServerError instead puts {0} before
        /// the words "internal server error".
        /// </summary>
        public string DownloadComplete = "Загружена актуальная версия прошивки с {0}";
        public string DownloadFailed = "При загрузке прошивки с {0} произошла ошибка";
        public string DownloadFirmwareItem = "Загрузить актуальную версию прошивки";
        public string Downloading = "Загрузка прошивки с {0} ...";
        public string FirmwareLinkColumnHeader = "Ссылка";
        public string FirmwaresDirectoryLabel = "Загружать в";
        public string Server = "Сервер";
        public string Server404Error = "Не удалось загрузить прошивку с {0}";
        public string ServerError = "{0} Внутренняя ошибка сервера";
        public string UpdateAvailable = "Доступна новая версия прошивки";
        /// <summary>
        /// Takes three arguments: {0} follows "on server" and {1} {2} name the firmware; each
        /// "\r\n\r\n" inserts a blank line before the question.
        /// </summary>
        public string UpdateAvailableQuestionFormat = "На сервере {0} доступна новая прошивка {1} {2}.\r\n\r\nВы желаете загрузить новую версию и записать ее в устройство?";
        /// <summary>
        /// This needs two format arguments, the two parts that describe the firmware, as the
        /// English text does.
        /// </summary>
        public string UpdateAvailableLocalQuestionFormat = "Доступна новая прошивка {0} {1}.\r\n\r\nВы желаете использовать новую версию и записать ее в устройство?";
        public string UpdateNotAvailiable = "Загрузка прошивки для данного прибора недоступна.";
        /// <summary>
        /// Says the current firmware was already downloaded earlier.
        /// </summary>
        public string UpdateNotNeeded = "Актуальная версия прошивки была загружена ранее";
        /// <summary>
        /// These two report an update service that must set a file name or does not support reset.
        /// </summary>
        public string UpdateServiceMustSetFileName = "Служба обновления должна задать имя файла";
        public string UpdateServiceUnableToReset = "Служба обновления не поддерживает сброс";
    }
}
