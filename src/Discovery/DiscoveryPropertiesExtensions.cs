using System.Collections.Generic;
using PelroLia.Interfaces;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using PelroLia.Devices;

namespace PelroLia.Discovery
{
    /// <summary>
    /// расширения для классов DiscoveryPropertiesBase
    /// </summary>
    public static class DiscoveryPropertiesExtensions
    {
        /// <summary>
        /// добавить элемент в описание 
        /// </summary>
        /// <param name="description">список описаний</param>
        /// <param name="header">заголовок</param>
        /// <param name="value">значение</param>
        public static void Add(this IList<DiscoveryDescription> description, string header, string value)
        {
            description.Add(new DiscoveryDescription(header, value));
        }

        /// <summary>
        /// добавить неопределённый элемент в описание.
        /// string value = value.ToString();
        /// </summary>
        /// <param name="description">список описаний</param>
        /// <param name="header">заголовок</param>
        /// <param name="value">элемент</param>
        public static void Add(this IList<DiscoveryDescription> description, string header, object value)
        {
            // value must not be null, because ToString is called on it unguarded. Its string form
            // goes through the string overload above.
            description.Add(header, value.ToString());
        }

        /// <summary>
        /// попытаться получить IPv4Properties
        /// </summary>
        /// <param name="properties">свойства интерфейса</param>
        /// <returns>свойства интерфейса в формате IPv4 или null, если получить их не удалось</returns>
        public static IPv4InterfaceProperties TryGetIPv4Properties(this IPInterfaceProperties properties)
        {
            // Every exception is swallowed here, so callers must handle a null result when no IPv4
            // properties are available.
            try
            {
                return properties.GetIPv4Properties();
            }
            catch
            {
                return null;
            }
        }
    }
}
