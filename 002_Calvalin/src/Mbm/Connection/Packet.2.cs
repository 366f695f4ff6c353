/*
 * Encodes and decodes packets made of a 28-byte header of 32-bit fields followed by a payload.
 * BuildMessage pads the payload and writes the header fields low byte first. ParseMessage reads
 * the fields back and maps the error code. IsCompleteMessage checks whether a buffer holds only
 * whole messages.
 */
using System;
using Calvalin.Mbm.Internal;

namespace Calvalin.MBM.Connection
{
    internal class Packet
    {
        /// <summary>
        /// Equals the four bytes setMagicNumber writes, read low byte first; IsCompleteMessage
        /// expects it at the start of every message.
        /// </summary>
        internal const int HDR_MAGICNUMBER = 560620872;//MagicNumber, 32 bit, "Hej!"
        internal const int HDR_MAGICNUMBER_OFFSET = 0;//MagicNumber, 32 bit, "Hej!"
        internal const int HDR_CMDTYPE_OFFSET = 04;
        internal const int HDR_CMDID_OFFSET = 8;
        internal const int HDR_USERDATA_OFFSET = 16;
        internal const int HDR_ERRORCODE_OFFSET = 20;
        internal const int HDR_PAYLOADSIZE_OFFSET = 24;
        internal const int HDR_PAYLOAD_OFFSET = 28;
        internal const int HDR_LENGTH = 28;

        internal CmdType CmdType { get; set; }
        internal CommandId CmdId { get; set; }
        internal uint UserData { get; set; }
        internal uint Error { get; set; }
        internal uint PayloadSize { get; set; }
        internal byte[] Payload { get; set; }

        public Packet()
        {
            Payload = new byte[0];
            PayloadSize = 0;
        }

        /// <summary>
        /// When no padding is needed, PayloadSize must not exceed Payload.Length, because the final
        /// copy reads PayloadSize bytes from Payload. When Converter.Padd changes the size, the
        /// payload moves into a zero-filled buffer of the padded size, so the extra bytes go out as
        /// zeros.
        /// </summary>
        internal byte[] BuildMessage()
        {
            uint paddedVal = PayloadSize;
            Converter.Padd(ref paddedVal);

            if (paddedVal != PayloadSize)
            {
                PayloadSize = paddedVal;
                byte[] tmpBuf = new byte[PayloadSize];
                Array.Copy(Payload, 0, tmpBuf, 0, Payload.Length);
                Payload = tmpBuf;
            }

            // The error field at offset 20 and bytes 12 to 15 are never written here, so they go
            // out as zero.
            byte[] buf = new byte[HDR_LENGTH + PayloadSize];
            setMagicNumber(buf);
            setCmdType(buf, CmdType);
            setCmdId(buf, (uint)CmdId);
            setUserData(buf, UserData);
            setPayloadSize(buf, PayloadSize);
            if (PayloadSize > 0)
            {
                Array.Copy(Payload, 0, buf, HDR_LENGTH, PayloadSize);
            }
            return buf;
        }

        /// <summary>
        /// The magic number is not checked here; IsCompleteMessage performs that check.
        /// </summary>
        internal void ParseMessage(byte[] data)
        {
            CmdType = (CmdType)Converter.ArrayToUint(data, HDR_CMDTYPE_OFFSET);
            CmdId = (CommandId)Converter.ArrayToUint(data, HDR_CMDID_OFFSET);
            UserData = Converter.ArrayToUint(data, HDR_USERDATA_OFFSET);
            Error = Converter.ArrayToUint(data, HDR_ERRORCODE_OFFSET);
            // The raw error code is replaced by its API equivalent, so Error never keeps the value
            // read from the buffer.
            Error = (uint)Converter.WMCoreErrorToAPIError((WMCoreErrors)Error);
            PayloadSize = Converter.ArrayToUint(data, HDR_PAYLOADSIZE_OFFSET);
            // Comparing as long keeps a large size from wrapping. Example: a 40-byte buffer leaves
            // 12 payload bytes, so a size of 12 is copied and a size of 13 throws. Bytes after the
            // payload are ignored.
            if ((long)PayloadSize > (long)data.Length - HDR_PAYLOAD_OFFSET)
            {
                throw new ArgumentException("Payload size exceeds the length of the message data.", "data");
            }
            Payload = new byte[PayloadSize];
            Array.Copy(data, HDR_PAYLOAD_OFFSET, Payload, 0, PayloadSize);
        }

        private void setMagicNumber(byte[] data)
        {
            data[0] = (byte)72;//'H' = 0x48
            data[1] = (byte)101;//'e' = 0x65
            data[2] = (byte)106;//'j' = 0x6A
            data[3] = (byte)033;//'!' = 0x21
        }

        private void setCmdType(byte[] data, CmdType cmdType)
        {
            // Only the API request type is written; any other type leaves bytes 4 to 7 zero.
            if (cmdType == CmdType.WM_CMDTYPE_API_REQUEST)
            {
                data[4] = 0x01;
                data[5] = data[6] = data[7] = 0x00;
            }
        }
        private void setCmdId(byte[] data, uint cmd)
        {
            data[8] = (byte)(cmd & 0xFF);
            data[9] = (byte)((cmd & 0xFF00) >> 8);
            data[10] = (byte)((cmd & 0xFF0000) >> 16);
            data[11] = (byte)((cmd & 0xFF000000) >> 24);
        }
        private void setUserData(byte[] data, uint user)
        {
            data[16] = (byte)(user & 0xFF);
            data[17] = (byte)((user & 0xFF00) >> 8);
            data[18] = (byte)((user & 0xFF0000) >> 16);
            data[19] = (byte)((user & 0xFF000000) >> 24);
        }
        private void setPayloadSize(byte[] data, uint size)
        {
            data[24] = (byte)(size & 0xFF);
            data[25] = (byte)((size & 0xFF00) >> 8);
            data[26] = (byte)((size & 0xFF0000) >> 16);
            data[27] = (byte)((size & 0xFF000000) >> 24);
        }

        /// <summary>
        /// Walks the buffer message by message and returns true only when it ends exactly on a
        /// message boundary; an empty buffer returns true. Example: a header declaring 8 payload
        /// bytes, followed by 10 more bytes, advances to offset 36 and then fails because 10 bytes
        /// are fewer than a header.
        /// </summary>
        internal static bool IsCompleteMessage(byte[] data)
        {
            int offset = 0;

            while (offset < data.Length)
            {
                int bytesLeft = data.Length - offset;

                if (bytesLeft < Packet.HDR_LENGTH)
                {
                    // Not enough bytes left for a complete header.
                    return false;
                }

                uint magicNumber = Converter.ArrayToUint(data, (uint)offset);
                if (magicNumber != HDR_MAGICNUMBER)
                {
                    // Header has incorrect magic number!
                    return false;
                }

                // Computed as long so a huge declared size cannot overflow; once the check passes,
                // the value fits in an int.
                long messageLength = Packet.HDR_LENGTH + (long)Converter.ArrayToUint(data, (uint)(offset + HDR_PAYLOADSIZE_OFFSET));
                if (bytesLeft < messageLength)
                {
                    // Not enough bytes left for a complete message.
                    return false;
                }

                offset = offset + (int)messageLength;
            }
            return true;
        }
    }
}
