/*
 * Holds a six-byte hardware address and converts it to and from text. Both constructors go through
 * Initialize, which rejects a null or wrong-length array and keeps a private copy; FromBytes later
 * overwrites that copy in place. Parse normalises the string with MakeValidString, splits it with
 * ParseToBytes and turns each field into a byte with ParseByte, and TryParse wraps Parse. Equals
 * and GetHashCode both work over the six bytes, so equal addresses hash alike.
 */
using System;
using System.Globalization;

namespace PelroLia
{
    public class MacAddress
    {
        private byte[] _addressBytes;

        public byte[] Value
        {
            // Returns the stored array itself, so writing into it changes this address.
            get { return _addressBytes; }
        }

        public MacAddress()
        {
            // Starts as the all-zero address.
            Initialize(new byte[6]);
        }

        public MacAddress(params byte[] addressBytes)
        {
            Initialize(addressBytes);
        }

        private void Initialize(byte[] addressBytes)
        {
            if (addressBytes == null)
            {
                throw new ArgumentNullException("addressBytes");
            }
            if (addressBytes.Length != 6)
            {
                throw new ArgumentException();
            }

            // Cloned so that later changes to the caller's array do not reach this instance.
            _addressBytes = (byte[]) addressBytes.Clone();
        }

        public void FromBytes(byte[] bytes, int index)
        {
            // Overwrites all six bytes with bytes[index] through bytes[index + 5]; Array.Copy
            // throws if fewer than six bytes remain past index.
            Array.Copy(bytes, index, _addressBytes, 0, 6);
        }

        public override string ToString()
        {
            // Gives uppercase hex pairs joined by dashes, e.g. bytes 1, 2, 3, 10, 11, 255 give
            // "01-02-03-0A-0B-FF".
            return BitConverter.ToString(_addressBytes);
        }

        public string ToString(char delimeter)
        {
            return BitConverter.ToString(_addressBytes).Replace('-', delimeter);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is MacAddress))
            {
                return false;
            }

            MacAddress address = (MacAddress) obj;

            bool result = true;
            // The loop stops at the first differing byte.
            for (int i = 0; result && i < 6; i++)
            {
                result &= (_addressBytes[i] == address.Value[i]);
            }

            return result;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            for (int i = 0; i < _addressBytes.Length; i++)
            {
                hash = hash * 31 + _addressBytes[i];
            }
            return hash;
        }

        public static MacAddress Parse(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            return new MacAddress(GetBytes(s));
        }

        private static byte[] GetBytes(string s)
        {
            return ParseToBytes(MakeValidString(s));
        }

        private static string MakeValidString(string s)
        {
            string delimeter = "-";
            string doubleDelimeter = delimeter + delimeter;

            string result = s ?? "";
            // A leading delimiter means an empty first field, which is filled here with "00".
            if (s.StartsWith("-") || s.StartsWith(":"))
            {
                result = "00" + result;
            }

            // Looped because one Replace pass does not rescan its own output: "AB---CD" becomes
            // "AB-00--CD" on the first pass and "AB-00-00-CD" on the second. Only doubled dashes
            // are filled; empty fields left by "::" still come out as zero because ParseByte gives
            // 0 for an empty string.
            while (result.Contains(doubleDelimeter))
            {
                result = result.Replace(doubleDelimeter, delimeter + "00" + delimeter);
            }
            
            return result;
        }

        private static byte[] ParseToBytes(string validString)
        {
            string[] single = validString.Split(new char[]{'-', ':'});

            byte[] result = new byte[6];
            // Only the first six fields are read, and with fewer the remaining bytes stay zero, so
            // "01:02:03" gives 01-02-03-00-00-00.
            for (int i = 0; i < Math.Min(6, single.Length); i++)
            {
                result[i] = ParseByte(single[i]);
            }

            return result;
        }

        private static byte ParseByte(string s)
        {
            byte result = 0;

            // A field that is not hex or is larger than FF, such as "zz" or "1FF", leaves result
            // at 0 instead of throwing.
            byte.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);

            return result;
        }

        public static bool TryParse(string s, out MacAddress macAddress)
        {
            try
            {
                // ParseByte never throws and ParseToBytes always yields six bytes, so a null
                // string is what makes Parse throw here; the catch turns that into false with a
                // null address.
                macAddress = Parse(s);
                return true;
            }
            catch
            {
                macAddress = null;
                return false;
            }

        }
    }
}
