using System.Text;
using System.Globalization;

namespace Calvalin.Mbm.Messaging
{
    internal static class Utilities
    {
        /// <summary>
        /// Converts bytes to a string, 7 bit ascii encoded.
        /// </summary>
        /// <param name="temp">7 bit ascii encoded data.</param>
        /// <returns>The string represented by the array.</returns>
        public static string AsciiBytesToString(byte[] temp)
        {
            string text;
            ASCIIEncoding encoding = new ASCIIEncoding();
            // ASCIIEncoding turns bytes above 127 into '?'.
            text = encoding.GetString(temp);

            return text;
        }

        internal static string AsciiBytesToString(byte[] temp, int byteIndex, int byteCount)
        {
            string text;
            ASCIIEncoding encoding = new ASCIIEncoding();
            text = encoding.GetString(temp, byteIndex, byteCount);

            return text;
        }

        /// <summary>
        /// Converts a string to an 8bit ascii encoded byte array.
        /// </summary>
        /// <param name="text">The string to convert to simple character encoding.</param>
        /// <returns>The 7 bit ascii encoded data.</returns>
        public static byte[] StringToAsciiBytes(string text)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            // Characters outside ASCII become '?', so this is not a byte-per-char copy of Latin-1
            // text.
            return encoding.GetBytes(text);
        }

        /// <summary>
        /// Converts bytes to a string, as hex values.
        /// </summary>
        /// <param name="source">8bit binary octets</param>
        /// <returns>The string represenation on an octet</returns>
        public static string HexBytesToString(byte[] source)
        {
            if (source == null)
            {
                return string.Empty;
            }
            if (source.Length == 0)
            {
                return string.Empty;
            }

            byte[] toString = new byte[source.Length * 2];
            int index = 0;
            for (int i = 0; i < source.Length; i++)
            {
                byte current = source[i];
                // The high nibble comes first, so 0xAB becomes "AB".
                toString[index++] = NibbleToAscii((byte)((current & 0xf0) >> 4));
                toString[index++] = NibbleToAscii((byte)(current & 0x0f));
            }

            return Utilities.AsciiBytesToString(toString);
        }

        /// <summary>
        /// Converts hex byte string as ascii to bytes.
        /// </summary>
        /// <param name="source">A string of hex digits.</param>
        /// <returns>A byte array of binary values.</returns>
        public static byte[] StringToHexBytes(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return new byte[0];
            }
            NumberFormatInfo format = new NumberFormatInfo();
            int index = 0;
            // An odd-length string drops its last digit.
            int length = source.Length / 2;
            byte[] returnValue = new byte[length];
            for (; index < length; index++)
            {
                string number = source.Substring(index * 2, 2);
                int value;
                // A pair that is not valid hex leaves value 0, so that byte becomes 0 without an
                // error.
                int.TryParse(number, NumberStyles.AllowHexSpecifier, format, out value);
                returnValue[index] = (byte)value;
            }

            return returnValue;
        }

        /// <summary>
        /// Change a nibble (10 the high or lower 4 bits of a byte to the ascii representation)
        /// </summary>
        /// <param name="temp">Nibble to convert.</param>
        /// <returns>Ascii representation of Nibble.</returns>
        public static byte NibbleToAscii(byte temp)
        {
            if (temp <= 9)
            {
                // 0 to 9 map to the characters '0' to '9'.
                return (byte)(48 + temp);
            }
            else if (temp <= 15)
            {
                // 10 to 15 map to the uppercase letters 'A' to 'F', since 55 + 10 is 65.
                return (byte)(55 + temp);
            }
            // Values above 15 give '?'.
            return 63;
        }
    }
}
