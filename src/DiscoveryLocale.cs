/*
 * Holds the user-facing text of a device discovery and network settings view as public, writable
 * string fields that a caller can overwrite, for example to change the language.
 */
namespace PelroLia
{
	public class DiscoveryLocale
	{
		public string Discovery = "Обнаружить";
		public string Select = "Выбрать";

		public string Name = "Имя";
		public string Description = "Описание";

		/// <summary>
		/// Fields ending in Format carry a {0} placeholder for string.Format. The NumberFormat ones
		/// take a number, which tells several IP addresses or subnet masks apart, so "IP адрес {0}"
		/// with 2 gives "IP адрес 2".
		/// </summary>
		public string IPAddressNumberFormat = "IP адрес {0}";
		public string IpAddress = "IP адрес";

		public string SubnetMaskNumberFormat = "Маска подсети {0}";
		public string SubnetMask = "Маска подсети";

		public string Gateway = "Основной шлюз";

		public string DnsServer = "DNS сервер";

		public string DhcpEnabled = "DHCP включен";

		public string DhcpServer = "DHCP-сервер";

		public string Yes = "Да";
		public string No = "Нет";

		public string MacAddress = "MAC адрес";

		public string NetbiosName = "Имя NetBIOS";
		public string EnableDhcp = "Включить DHCP";
		public string DefaultNetBiosName = "Имя по умолчанию";
		public string OpenFTP = "Открыть FTP...";

		public string SerialNumber = "Серийный номер";

		public string Apply = "Применить";
		public string Cancel = "Отменить";
		public string Ping = "Пинговать";

		/// <summary>
		/// The confirmation, progress, waiting and success texts each take one argument through
		/// {0}; ApplyNetworkSettingsError takes none.
		/// </summary>
		public string ApplyNetworkSettingsIntentionalFormat = "Поддтвердите изменения параметров для {0}";
		public string ApplyingNetworkSettingsFormat = "Применение параметров {0}...";
		public string WaitingForDeviceResetFormat = "Ожидание перезагрузки {0}...";
		public string ApplyNetworkSettingsSuccessFormat = "Параметры применены для {0}";
		public string ApplyNetworkSettingsError = "Ошибка применения параметров";

		public string WrongPasswordMessage = "Неверный пароль";

		public string ApplyFilter = "Применить фильтр...";
		public string NumberSymbol = "№";
		public string OnlySupported = "Только поддерживаемые";
	}
}
