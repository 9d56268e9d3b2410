/*
 * An immutable pair of a header string and a value string, both fixed by the constructor.
 */
namespace PelroLia.Discovery
{
    public class DiscoveryDescription
    {

        public DiscoveryDescription(string header, string value)
        {
            Header = header;
            Value = value;
        }

        public string Header { get; }
        public string Value { get; }
    }
}
