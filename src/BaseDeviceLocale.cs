/*
 * Holds the Russian default text for device-communication, firmware-transfer and file-parsing
 * messages as public instance string fields. Nothing here is computed: each field is read
 * directly. Because the fields are writable instance members rather than constants, a caller can
 * assign other text to any field, and later reads of that instance return the new text. Some
 * fields are composite-format templates whose numbered placeholders must be filled, for example
 * with string.Format, while others are fragments meant to be joined with surrounding values.
 */
namespace PelroLia
{
    /// <summary>
    /// Has no constructor or methods, so every value comes from the field initializers when an
    /// instance is created; two instances start equal but diverge once either is edited.
    /// </summary>
    public class BaseDeviceLocale
    {
        public string AuthorizeBlocked = "Авторизация заблокирована";
        public string AuthorizeKeyOld = "Код авторизации устарел";
        public string AuthorizeWrongPassword = "Введен неправильный пароль";
        public string Code = "код";
        public string CommandLength = "Длина команды";
        public string CommandNotAccepted = "Команда не принята";
        public string CommandNotSend = "Не удалось отправить команду";
        public string ComSendError = "Ошибка передачи";
        public string ConnectionCommandNotAccept = "Команда установки соединения не принята";
        public string ConnectionLost = "Соединение потеряно";
        public string CounterEraseBlockOutOfRange = "Превышен счетчик стираемых блоков";
        /// <summary>
        /// First half of a two-part message: it reads as "data at address", and
        /// DataInAddressDifferent2 supplies "differ from the source", so an address is expected to
        /// sit between them.
        /// </summary>
        public string DataInAddressDifferent1 = "данные по адресу";
        public string DataInAddressDifferent2 = "отличаются от исходных";
        public string DecryptKeyException = "Не удалось расшифровать ключ";
        public string DeviceConnection = "Соединение с устройством";
        public string DeviceIsBusy = "Прибор занят другим приложением";
        public string DeviceLost = "Устройство не отвечает";
        public string DeviceNotFound = "Устройств не обнаружено";
        public string Erase = "Стереть";
        public string EraseIndexException = "Индекс стертого сектора не совпадает с запрошенным";
        public string Erasing = "Стирание";
        public string ErrorConnection = "Ошибка подключения";
        public string ErrorFailToSendUdpData = "Ошибка: не удается отправить данные UDP";
        public string ErrorWriteToMemory = "Ошибка записи в память";
        public string ExceptionCode = "код ошибки";
        public string ExceptionFile = "Не удалось разобрать файл";
        public string FileCrcException = "Файл поврежден, не совпадает контрольная сумма";
        public string FileNotFound = "Файл не существует";
        public string FlashTestException = "Ошибка при тестировании Flash.";
        /// <summary>
        /// from, ver and Stroke are lowercase single words rather than full messages, so they only
        /// read correctly when joined with numbers or names around them.
        /// </summary>
        public string from = "от";
        public string FunctionCode = "Код функции";
        public string HashException = "Не сопадает hash";
        /// <summary>
        /// Takes two arguments in order: {0} is the address that was found and {1} the one
        /// expected. Formatting it with fewer than two arguments throws FormatException.
        /// </summary>
        public string HexConverterInvalidAddressFormat = "Недопустимый адрес {0}, ожидался {1}";
        public string HexLineParserCrcError = "Ошибка контрольной суммы.";
        /// <summary>
        /// Has one placeholder for the length, so string.Format(HexLineParserInvalidLength, 5)
        /// yields the text ending in 5.
        /// </summary>
        public string HexLineParserInvalidLength = "Неверная длина строки {0}";
        /// <summary>
        /// {0} receives the character the line actually began with, while the ':' is literal text,
        /// so a line starting with '#' is reported as beginning with '#' instead of ':'.
        /// </summary>
        public string HexLineParserInvalidStartSymbolFormat = "Строка начинается с символа '{0}' вместо ':'.";
        public string HexLineParserStringIsEmpty = "Пустая строка";
        public string InvalidAnswer = "некорректный ответ";
        public string InvalidIdConnection = "Не сопадает ID, подключение невозможно";
        /// <summary>
        /// Lowercase, with {0} inside parentheses, so it reads as a fragment following other text.
        /// </summary>
        public string InvalidLine = "некорректная строка ({0})";
        public string InvalidPacketHeader = "Ошибка применения ключа";
        public string InvalidPacketLength = "Некорректная длина данных";
        public string InvalidPacketNumber = "Некорректный номер пакета";
        public string InvalidSectorAddressConfirmation = "Некорректное подтверждение адреса сектора.";
        public string LostCRC = "Не найдена контрольная сумма";
        public string MeterIdentificatorNotFount = "Не найден идентификатор прошивки";
        public string MeterSaveToFile = "Метрологически значимое ПО сохранено в файл";
        public string MeterIdentificationName = "Наименование ПО";
        public string NotSerialNumber = "без серийного номера";
        public string OptionActivated = "Опция успешно активирована";
        public string OptionActivatedException = "Активация опции не удалась";
        public string OtherDeviceMeter = "Прошивка от другого устройства";
        public string PacketHeaderLost = "Не найден заголовок пакета";
        /// <summary>
        /// Programm and Programming hold the same text but are separate fields, so each must be
        /// changed on its own.
        /// </summary>
        public string Programm = "Запись";
        public string Programming = "Запись";
        public string ReadMeterData = "Чтение прошивки";
        public string Reset = "Перезагрузка";
        public string ResetCfgException = "Не удалось сбросить конфигурацию";
        public string ResetCfgStart = "Сброс конфигурации";
        public string ResetCfgSuccess = "Конфигурация сброшена";
        public string SerialNumberKeyException = "Серийный номер ключа не подходит к устройству";
        public string SerialNumberRead = "Чтение серийного номера";
        public string SerialNumberReadException = "Не удалось прочитать серийный номер";
        public string SerialNumberSet = "Серийный номер записан";
        public string SerialNumberSetException = "Не удалось записать серийный номер";
        public string SerialNumberSetStart = "Запись серийного номера";
        public string SetBootMode = "Перевод устройства в режим загрузчика";
        public string SizeDetermineFailed = "Не удалось определить размер";
        public string Stroke = "строка";
        public string SumCRC32 = "Контрольная сумма CRC32";
        public string SumMD5 = "Контрольная сумма MD5";
        public string TimeoutException = "истекло время ожидания";
        public string TimeoutRequestException = "Превышено время ожидания ответа";
        public string TransferAborted = "Передача прервана";
        public string Try = "Попытка";
        public string TrySafeSectorWrite = "Попытка записи в защищенный сектор памяти";
        public string UsbDeviceNotSelected = "Прибор USB не выбран.";
        public string ver = "вер.";
        public string Verify = "Проверить";
        public string Verifying = "Проверка";
        public string Version = "Версия";
        public string WaitResetDevice = "Ожидание перезагрузки устройства";
        public string WrongAnswer = "Некорректный ответ";
        public string WrongAnswerToCommand = "Некорректный ответ на команду";
        public string WrongFileFormat = "неправильный формат файла";
        public string PortOpenFailure = "Ошибка открытия порта";
        public string VerifySuccess = "Проверка завершена";
    }

}
