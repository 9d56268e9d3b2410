/*
 * Groups the program's display strings into per-area objects held as public fields of LocaleBase,
 * with one shared instance in the static LocaleBase.Locale. The field initializers supply the
 * starting text, which is Russian for the activation-key form. Other code then replaces that text
 * by assigning new strings to the same fields at run time. GetDefaultLanguage separately picks a
 * language name from the thread culture.
 */
using System.CodeDom.Compiler;
using System.Threading;

namespace PelroLia
{
    /// <summary>
    /// Starts with Russian text; Locale_en.ApplyEnterKey overwrites all seven of these fields.
    /// </summary>
    public class EnterKeyFormLocale
    {
        public string ApplyKey = "Применить ключ";

        public string AttentionHeader = "Внимание!";

        public string AttentionLabel = "Во время выполнения операции категорически запрещается отключать питание устройства и USB-кабель, если нет другого источника питания. В противном случае только завод-изготовитель сможет восстановить работоспособность устройства.";

        /// <summary>
        /// Composite format string: the caller fills {0} and {1} in that order, and any translation
        /// has to keep both placeholders.
        /// </summary>
        public string ConnectedDevice = "Подключен прибор {0} №{1}";

        public string KeyError = "Некорректный ключ";

        public string Title = "Ключ активации";

        public string Paste = "Вставить";
    }
    public class LocaleBase
    {
        /// <summary>
        /// Determines which language is located on the system by default.
        /// </summary>
        /// <returns>The determined language</returns>
        public static string GetDefaultLanguage()
        {
            // Reads the formatting culture of the current thread, not the UI culture. Any code
            // other than "ru" (for example "uk" or "en") falls through to English.
            if(Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "ru")
            return "Русский";

            return "English";
        }


        /// <summary>
        /// Read-only getters rather than fields, so no Apply method can replace them and both
        /// languages' texts stay available at once.
        /// </summary>
        public string WillRestartOnChangeEn { get { return "Program will restart on change."; } }
        public string WillRestartOnChangeRu { get { return "Программа будет перезапущена после смены языка."; } }

        public DefaultLocale Default = new DefaultLocale();
        public MainFormLocale MainForm = new MainFormLocale();
        public EnterKeyFormLocale EnterKey = new EnterKeyFormLocale();
        public DevicesLocale Devices = new DevicesLocale();
        public BaseDeviceLocale BaseDevice = new BaseDeviceLocale();
        public UpdateLocale Update = new UpdateLocale();
        public WarningFormLocale Warning = new WarningFormLocale();
        public DiscoveryLocale Discovery = new DiscoveryLocale();

        #region static
        /// <summary>
        /// Created when LocaleBase is first used. The Apply methods mutate this same instance, so a
        /// string copied out of it before an Apply call keeps the older text.
        /// </summary>
        public static LocaleBase Locale = new LocaleBase();
        #endregion static
    }
}
