using System;
using System.Collections.Generic;
using System.Text;

namespace Calvalin.Mbm.Messaging
{
    /// <summary>
    /// Holds sms string and converts it to format indicated.
    /// </summary>
    internal class EncodedBytes
    {
        #region Data Fields

        private const int FULL_7BIT_BLOCK_SPACE = 160;
        private const int CONCAT_HEADER_SPACE = 7;
        private const int NLI_FULL_HEADER_SPACE = 5;
        private const int NLI_AND_CONCAT_HEADER_SPACE = (NLI_FULL_HEADER_SPACE + CONCAT_HEADER_SPACE);

        // the string to be encoded and decoded
        private string myText;
        // the encoded / decoded string
        private byte[] myBytes;

        // the format of this instance
        private MessageFormat myFormat;
        // the national language id, if considered.
        private NationalLanguageIdentifier myNLI;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the effective text of the message.
        /// </summary>
        internal string Text
        {
            get
            {
                return myText;
            }
        }

        /// <summary>
        /// Gets the encoded array of bytes.
        /// </summary>
        internal byte[] Bytes
        {
            get
            {
                return myBytes;
            }
        }

        /// <summary>
        /// Gets the format of this encoded bytes class
        /// </summary>
        internal MessageFormat Format
        {
            get
            {
                return myFormat;
            }
        }

        /// <summary>
        /// Gets the National Language Identifier used for this instance.
        /// </summary>
        internal NationalLanguageIdentifier NLI
        {
            get
            {
                return myNLI;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Encode a string in one of the formats accepted.
        /// </summary>
        /// <param name="text">The string that will be changed to a special encoding.</param>
        /// <param name="format">The encoding desired.</param>
        internal EncodedBytes(string text, MessageFormat format)
        {
            myFormat = format;

            myText = text;
            myNLI = NationalLanguageIdentifier.None;

            switch (format)
            {
                case MessageFormat.SevenBit:
                    // The language identifier is set from the characters used, replacing the None
                    // set above.
                    myBytes = Encode7Bit(text, out myNLI);
                    break;
                case MessageFormat.EightBit:
                    myBytes = Encode8Bit(text);
                    break;
                case MessageFormat.SixteenBit:
                    myBytes = Encode16Bit(text);
                    break;
                // call the auto method, it will strip out bytes and only return the ones it has
                case MessageFormat.Unknown:
                    myBytes = EncodeUnknown(text);
                    break;

                // Unsupported formats leave Bytes null.
                default:
                    return;
            }
        }

        /// <summary>
        /// Decode an array of bytes.
        /// </summary>
        /// <param name="array">The bytes for the message.</param>
        /// <param name="format">The encoded format to expect.</param>
        internal EncodedBytes(byte[] array, MessageFormat format)
            : this(array, format, NationalLanguageIdentifier.None)
        {
        }

        /// <summary>
        /// Decode an array of bytes.
        /// </summary>
        /// <param name="array">The bytes for the message.</param>
        /// <param name="format">The encoded format to expect.</param>
        /// <param name="NLI">The possible National Language Identifier for the message.</param>
        internal EncodedBytes(byte[] array, MessageFormat format, NationalLanguageIdentifier NLI)
        {
            myBytes = array;
            myFormat = format;
            myNLI = NLI;

            switch (format)
            {
                case MessageFormat.SevenBit:
                    myText = Decode7Bit(array);
                    break;
                case MessageFormat.EightBit:
                    myText = Decode8Bit(array);
                    break;
                case MessageFormat.SixteenBit:
                    myText = Decode16Bit(array);
                    break;
                case MessageFormat.Unknown:
                    // Unknown data cannot be decoded, so the text is empty while Bytes keeps the
                    // input.
                    myText = string.Empty;
                    break;
                // the others are not supported
                default:
                    return;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Checks if a string is 7 bit encodable.
        /// </summary>
        /// <param name="unicodeText">The string that should be 7 bit encodeable.</param>
        /// <returns>True if the string could be 7 bit encoded, false otherwise.</returns>
        public static bool Is7BitEncodable(string unicodeText)
        {
            // Empty text is treated as encodable because Encode7Bit would also return an empty
            // array and the length check would fail.
            if (unicodeText.Length == 0)
            {
                return true;
            }
            NationalLanguageIdentifier dummy;
            byte[] temp = Encode7Bit(unicodeText, out dummy);
            // Encode7Bit returns an empty array whenever a character has no GSM mapping.
            return temp.Length > 0;
        }

        /// <summary>
        /// Calculates how many 7 bit chars will fit. Number of remaining chars, and if another char needs enabling.
        /// </summary>
        /// <param name="unicodeText">The text to investigate.</param>
        /// <param name="totalBlocks">Total blocks (CSM headers) that will be needed.</param>
        /// <param name="charsInLastBlock">Charactes in the last block, including escapes etc.</param>
        /// <param name="remainingCharsInLastBlock">Remaining characters in the last block.</param>
        public static void Calculate7BitSpace(string unicodeText, out int totalBlocks, out int charsInLastBlock, out int remainingCharsInLastBlock)
        {
            NationalLanguageIdentifier NLI;
            byte[] array7bit = Encode7Bit(unicodeText, out NLI);
            // assume full headers for both NLI and CSM
            int nli = 0;
            int concat = CONCAT_HEADER_SPACE;
            if (NLI > NationalLanguageIdentifier.None)
            {
                nli = NLI_FULL_HEADER_SPACE;
                concat = NLI_AND_CONCAT_HEADER_SPACE;
            }

            // find number of blocks
            int length7bit = array7bit.Length;

            int remaining = length7bit;
            totalBlocks = 1;
            // A lone block must hold the text plus the language header only, so the check uses nli
            // rather than the concatenation header.
            if (length7bit + nli > FULL_7BIT_BLOCK_SPACE)
            {
                // Each extra part loses the concatenation header; for example 200 septets without
                // NLI become 153 in the first part and 47 left, giving two blocks and 106
                // remaining.
                while (remaining + concat > FULL_7BIT_BLOCK_SPACE)
                {
                    remaining -= FULL_7BIT_BLOCK_SPACE - (concat);
                    totalBlocks++;
                }
                // Remaining space is measured after the same header as a full part, so in the
                // example 160 - (47 + 7) gives 106.
                remainingCharsInLastBlock = FULL_7BIT_BLOCK_SPACE - (remaining + concat);
            }
            else
            {
                remainingCharsInLastBlock = FULL_7BIT_BLOCK_SPACE - (length7bit + nli);
            }

            charsInLastBlock = 0;
            // count the number of chars that are not 27, i.e. escape, as these take up two chars per one char.
            for (int i = 1; i <= remaining; i++)
            {
                // Only the last "remaining" bytes are scanned; if remaining is zero or negative
                // the count stays zero.
                if (array7bit[array7bit.Length - i] != 27)
                {
                    charsInLastBlock++;
                }
            }
        }

        #endregion

        #region Methods

        #region Fragmentation

        /// <summary>
        /// Fragments the bytes into pieces, should only be used when HeaderSpace is 0.
        /// </summary>
        /// <returns>An array of fragments.</returns>
        internal List<EncodedBytes> Fragment()
        {
            List<EncodedBytes> result = new List<EncodedBytes>();
            int fragmentedArraySize;
            int n7BitNli;
            int bytesSplitPartNli7Bit;
            switch (myFormat)
            {
                case MessageFormat.SevenBit:
                    // is the NLI set
                    n7BitNli = 0;
                    bytesSplitPartNli7Bit = 0;
                    if (myNLI > NationalLanguageIdentifier.None)
                    {
                        n7BitNli = NLI_FULL_HEADER_SPACE;
                        // A split part reserves one byte less for the language header than a
                        // single message does, because the concatenation header is also present.
                        bytesSplitPartNli7Bit = (NLI_FULL_HEADER_SPACE - 1);
                    }
                    // is the content larger than the bytes available in one sms?
                    if (myBytes.Length + n7BitNli > FULL_7BIT_BLOCK_SPACE)
                    {
                        // if larger, split into 160 - ConcatenatedHeaderLength
                        fragmentedArraySize = FULL_7BIT_BLOCK_SPACE - CONCAT_HEADER_SPACE - bytesSplitPartNli7Bit;
                    }
                    else
                    {
                        // if not larger, use the whole block less the NLI header
                        fragmentedArraySize = FULL_7BIT_BLOCK_SPACE - n7BitNli;
                    }
                    break;
                case MessageFormat.EightBit:
                    if (myBytes.Length > 140)
                    {
                        // Parts of a long 8-bit or UCS-2 message keep 134 octets, leaving room in
                        // the 140-octet payload for the concatenation header.
                        fragmentedArraySize = 134; // 140 - 7 + 1
                    }
                    else
                    {
                        fragmentedArraySize = 140;
                    }
                    break;
                case MessageFormat.SixteenBit:
                default:
                    if (myBytes.Length > 140)
                    {
                        // An even size keeps every UCS-2 character's two bytes in the same part.
                        fragmentedArraySize = 134; // 140 - 7 + 1
                    }
                    else
                    {
                        fragmentedArraySize = 140;
                    }
                    break;
            }

            int remaining;
            int copyStart;

            remaining = myBytes.Length;
            copyStart = 0;
            while (remaining > 0)
            {
                // Extract may return fewer bytes than requested so an escape pair is not split, so
                // the loop advances by the actual length.
                EncodedBytes ext = this.Extract(copyStart, fragmentedArraySize);
                result.Add(ext);
                remaining -= ext.Bytes.Length;
                copyStart += ext.Bytes.Length;
            }
            return result;
        }

        /// <summary>
        /// Extracts a part a part of the bytear.
        /// </summary>
        /// <param name="copyStart">The index to start copying</param>
        /// <param name="maxOctets">The number of octets to copy</param>
        /// <returns>The part as a EncodedBytes</returns>
        private EncodedBytes Extract(int copyStart, int maxOctets)
        {
            int copyLength = maxOctets;
            if (copyStart + maxOctets > this.Bytes.Length)
            {
                copyLength = this.Bytes.Length - copyStart;
            }
            // Fix if last byte in pdu is the control character for 7bit encoding
            // i.e. 0x1B escape at last byte
            if (this.Format == MessageFormat.SevenBit && Bytes[copyStart + copyLength - 1] == 0x1B)
            {
                int i;
                // Walks pairs from the part start, so an escape byte skips its partner and only an
                // escape landing on the final position shortens the part by one.
                for (i = 0; i < copyLength; i++)
                {
                    if (Bytes[copyStart + i] == 0x1B)
                    {
                        i++;
                        if (i == copyLength)
                        {
                            copyLength--;
                        }
                    }
                }
            }

            byte[] newArray = new byte[copyLength];
            Array.Copy(this.Bytes, copyStart, newArray, 0, copyLength);

            // Each part keeps the parent's format and language so it decodes with the same tables.
            return new EncodedBytes(newArray, this.Format, this.NLI);
        }

        #endregion

        #region Decoding

        /// <summary>
        /// Converts bytes to a string, assuming data is 7 bit encoded.
        /// </summary>
        /// <param name="array">The 7 bit encoded sms octets.</param>
        /// <returns>The decoded sms as a string.</returns>
        private string Decode7Bit(byte[] array)
        {
            // Big-endian UTF-16 without a byte order mark, matching the byte pairs GsmToUnicode
            // writes.
            UnicodeEncoding utf16 = new UnicodeEncoding(true, false);
            return utf16.GetString(GsmToUnicode(array, myNLI));
        }


        /// <summary>
        /// Converts bytes to a string, assuming data is 8 bit encoded.
        /// 8 bit octet handling, each octet discarded as a character, string is concatenated.
        /// </summary>
        /// <param name="array">The sms octets to decode.</param>
        /// <returns>The sms octets as a string.</returns>
        private string Decode8Bit(byte[] array)
        {
            StringBuilder content = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
                // Each octet becomes the char with the same code, so 0 to 255 map onto the first
                // 256 Unicode characters.
                content.Append((char)array[i]);
            }
            string result = content.ToString();
            return result;
        }

        /// <summary>
        /// Converts bytes to a string, assuming data is 16 bit encoded.
        /// 16 bit octet handling, each octet pair interpreted as 1 character, strings.
        /// </summary>
        /// <param name="array">The bytes/octets of the sms to decode.</param>
        /// <returns>The string of the sms extracted from the encoded form..</returns>
        private string Decode16Bit(byte[] array)
        {
            // Big-endian without a byte order mark, the same as Encode16Bit writes.
            UnicodeEncoding utf16 = new UnicodeEncoding(true, false);
            return utf16.GetString(array);
        }

        #endregion

        #region Encoding
        /// <summary>
        /// Converts a string into a byteform.
        /// </summary>
        /// <param name="text">The string sms to encode.</param>
        /// <returns>The encoded sms in bytes.</returns>
        private byte[] EncodeUnknown(string text)
        {
            // nothing there meeeans nothing there
            if (text == "")
            {
                // Empty text is stored as empty 7-bit data.
                myFormat = MessageFormat.SevenBit;
                return new byte[0];
            }

            byte[] value;
            NationalLanguageIdentifier NLI;
            value = Encode7Bit(text, out NLI);
            if (value.Length > 0)
            {
                myFormat = MessageFormat.SevenBit;
                myNLI = NLI;
                return value;
            }

            value = Encode8Bit(text);
            // if unicode string length is the same as byte length, return this
            if (value.Length == text.Length)
            {
                myFormat = MessageFormat.EightBit;
                return value;
            }

            myFormat = MessageFormat.SixteenBit;
            return Encode16Bit(text);
        }


        /// <summary>
        /// Converts a string to gsm octets (7 bit)
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>The 7 bit format array of bytes of the string passed.</returns>
        private static byte[] Encode7Bit(string text, out NationalLanguageIdentifier NLI)
        {
            UnicodeEncoding utf16 = new UnicodeEncoding(true, false);
            byte[] temp = utf16.GetBytes(text);
            byte[] value = UnicodeToGsm(temp, out NLI);
            return value;
        }

        /// <summary>
        /// Converts a string to 8 bit encoded bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>The 8 bit encoded stirng.</returns>
        private byte[] Encode8Bit(string text)
        {
            // 8 bit, can we encode into chars in the range of 0-255?
            bool eightBitEncodable = true;
            foreach (char ch in text)
            {
                int val = ch;
                // A char is never negative, so only values above 255 fail here.
                if (val > 255 || val < 0)
                {
                    eightBitEncodable = false;
                    break;
                }
            }
            // if possible, prepare 8 bits of characters
            if (eightBitEncodable)
            {
                byte[] result = new byte[text.Length];
                for (int i = 0; i < text.Length; i++)
                {
                    result[i] = (byte)text[i];
                }
                return result;
            }
            else
            {
                // The extra two bytes make the length differ from the text so EncodeUnknown falls
                // through to UCS-2; this array holds no characters.
                return new byte[text.Length + 2];
            }
        }

        /// <summary>
        /// Converts a string to 16 bit encoded bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>A 16 bit encoded stirng.</returns>
        private byte[] Encode16Bit(string text)
        {
            // Each char gives two big-endian bytes; surrogate pairs give four.
            UnicodeEncoding utf16 = new UnicodeEncoding(true, false);
            byte[] value = utf16.GetBytes(text);
            return value;
        }

        #endregion

        /// <summary>
        /// Convert gsm bytes to unicode text bytes
        /// </summary>
        /// <param name="gsm">The gsm byte array to convert.</param>
        /// <param name="NLI">The perferred NLI</param>
        /// <returns>A byte array of a unicode converted string.</returns>
        private static byte[] GsmToUnicode(byte[] gsm, NationalLanguageIdentifier NLI)
        {
            byte[] returnValue = new byte[gsm.Length * 2];
            int index = 0;

            // convert each value
            int i = 0;
            for (i = 0; i < gsm.Length; i++)
            {
                // A table value of -1 marks the escape byte; the next byte is then looked up in
                // the extension tables.
                short byteVal = SmsUtilities.gsmToUnicodeTable[gsm[i]];

                // is this character and escape character?
                if (byteVal == -1)
                {
                    // get the next value, if possible
                    i++;
                    // An escape at the end of the data stops decoding there, so the trailing
                    // escape produces no character.
                    if (i >= gsm.Length)
                    {
                        byteVal = (short)' ';
                        break;
                    }
                    // check if the value exists in one of the special tables
                    // check the table first
                    bool foundTable = false;
                    // The Turkish extension table is tried first and the default extension table
                    // only when it has no match.
                    if (NLI == NationalLanguageIdentifier.Turkish)
                    {
                        for (int j = 0; j < SmsUtilities.turkishGsmEscapeTable.Length; j++)
                        {
                            if (SmsUtilities.turkishGsmEscapeTable[j] == gsm[i])
                            {
                                byteVal = SmsUtilities.turkishUnicodeEscapeTable[j];
                                foundTable = true;
                                break;
                            }
                        }
                    }
                    // check the escape table second, if value not found
                    if (!foundTable)
                    {
                        for (int j = 0; j < SmsUtilities.gsmEscapeTable.Length; j++)
                        {
                            if (SmsUtilities.gsmEscapeTable[j] == gsm[i])
                            {
                                byteVal = SmsUtilities.unicodeEscapeTable[j];
                                break;
                            }
                        }
                    }
                }
                // write the value into the result array
                returnValue[index] = (byte)((byteVal & 0xff00) >> 8);
                returnValue[index + 1] = (byte)(byteVal & 0x00ff);
                index += 2;
            }
            // Trims the buffer, which was sized for two bytes per septet but stays smaller when
            // escapes pair up.
            byte[] result = new byte[index];
            Array.Copy(returnValue, result, index);
            return result;
        }

        /// <summary>
        /// Convert unicode bytes to gsm bytes.
        /// </summary>
        /// <param name="unicode"></param>
        /// <returns></returns>
        private static byte[] UnicodeToGsm(byte[] unicode, out NationalLanguageIdentifier NLI)
        {
            // The input holds two bytes per character and output never needs more than two per
            // character, so this size always fits.
            byte[] returnValue = new byte[unicode.Length];
            // for each char
            int gsmIndex = 0;
            int i = 0;
            NLI = NationalLanguageIdentifier.None;
            // go through all bytes in the unicode input
            for (i = 0; i < unicode.Length; i += 2)
            {
                bool found = false;
                // make a get the unicode char
                short unicodeChar = (short)(unicode[i] << 8);
                // The input is big-endian UTF-16 from Encode7Bit, so the first byte is the high
                // half.
                unicodeChar |= unicode[i + 1];
                // check the Turkish table
                if (NLI == NationalLanguageIdentifier.None || NLI == NationalLanguageIdentifier.Turkish)
                {
                    for (int j = 0; j < SmsUtilities.turkishUnicodeEscapeTable.Length; j++)
                    {
                        if (SmsUtilities.turkishUnicodeEscapeTable[j] == unicodeChar)
                        {
                            returnValue[gsmIndex++] = (byte)0x1B;
                            returnValue[gsmIndex] = SmsUtilities.turkishGsmEscapeTable[j];
                            found = true;
                            NLI = NationalLanguageIdentifier.Turkish;
                            break;
                        }
                    }
                }
                // check the escape table
                for (int j = 0; j < SmsUtilities.unicodeEscapeTable.Length; j++)
                {
                    if (SmsUtilities.unicodeEscapeTable[j] == unicodeChar)
                    {
                        returnValue[gsmIndex++] = 0X1B;
                        returnValue[gsmIndex] = SmsUtilities.gsmEscapeTable[j];
                        found = true;
                        break;
                    }
                }
                // check the regular table
                if (!found)
                {
                    for (int j = 0; j < SmsUtilities.gsmToUnicodeTable.Length; j++)
                    {
                        if (SmsUtilities.gsmToUnicodeTable[j] == unicodeChar)
                        {
                            returnValue[gsmIndex] = (byte)j;
                            found = true;
                            break;
                        }
                    }
                    // if the character was not found return empty value
                    if (!found)
                    {
                        // Any character missing from all tables makes the whole text not 7-bit
                        // encodable; callers test for an empty result.
                        return new byte[0];
                    }

                }
                // Advances past the single septet or past the second byte of an escape pair.
                gsmIndex++;
            }
            // return only the index of the relevant data
            byte[] result = new byte[gsmIndex];
            Array.Copy(returnValue, result, gsmIndex);
            return result;
        }
        #endregion
    }

}
