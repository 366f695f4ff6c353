/*
 * Checks the WMCore packet layout and the payload decoders against bytes built by hand with
 * BitConverter and Encoding. Reply builds a packet the way the service sends one, and
 * WMCoreConnectionTests reuses it to answer requests. The other tests cover building a request,
 * spotting complete messages, mapping error codes, reading terminated strings with a moving
 * pointer, and decoding a profile list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm.Converter;
using Calvalin.Mbm.Internal;
using Xunit;

namespace Calvalin.MBM.Tests.Wire
{
    /// <summary>
    /// The WMCore packet format and the payload decoders, with data written here by hand.
    /// </summary>
    public class WireFormatTests
    {
        /// <summary>
        /// A packet as the service writes it.
        /// </summary>
        internal static byte[] Reply(CmdType type, CommandId id, uint userData, uint wmError, byte[] payload)
        {
            List<byte> data = new List<byte>();
            // The words are magic, command type, command id, a zero word, user data, error and
            // payload length, each in machine byte order; the payload is appended unpadded.
            foreach (uint word in new uint[] { 0x216A6548, (uint)type, (uint)id, 0, userData, wmError, (uint)payload.Length })
            {
                data.AddRange(BitConverter.GetBytes(word));
            }
            data.AddRange(payload);
            return data.ToArray();
        }

        [Fact]
        public void RequestIsBuiltWithHeaderAndPaddedPayload()
        {
            Packet packet = new Packet();
            packet.CmdType = CmdType.WM_CMDTYPE_API_REQUEST;
            packet.CmdId = CommandId.WM_CMD_GET_IMEI;
            packet.UserData = 0x01020304;
            packet.Payload = new byte[] { 9, 8, 7, 6, 5 };
            // PayloadSize is set by hand to match Payload.
            packet.PayloadSize = 5;

            byte[] msg = packet.BuildMessage();

            Assert.Equal("Hej!", Encoding.ASCII.GetString(msg, 0, 4));
            // WM_CMDTYPE_API_REQUEST goes on the wire as 1.
            Assert.Equal(1u, BitConverter.ToUInt32(msg, 4));
            Assert.Equal((uint)CommandId.WM_CMD_GET_IMEI, BitConverter.ToUInt32(msg, 8));
            Assert.Equal(0x01020304u, BitConverter.ToUInt32(msg, 16));
            // The size word holds the padded length: 5 bytes round up to the next multiple of 4,
            // giving 8.
            Assert.Equal(8u, BitConverter.ToUInt32(msg, 24));
            Assert.Equal(28 + 8, msg.Length);
            // The three padding bytes are zeros.
            Assert.Equal(new byte[] { 9, 8, 7, 6, 5, 0, 0, 0 }, new ArraySegment<byte>(msg, 28, 8));
        }

        [Fact]
        public void CompleteMessagesAreToldFromIncompleteOnes()
        {
            // This message is 28 + 8 = 36 bytes long.
            byte[] one = Reply(CmdType.WM_CMDTYPE_CORE_EVENT, CommandId.WM_CMD_GET_IMEI, 1, 0, new byte[8]);
            byte[] two = new byte[one.Length * 2];
            one.CopyTo(two, 0);
            one.CopyTo(two, one.Length);
            byte[] shortOne = new byte[one.Length - 2];
            Array.Copy(one, shortOne, shortOne.Length);
            byte[] badMagic = (byte[])one.Clone();
            badMagic[0] = (byte)'h';

            Assert.True(Packet.IsCompleteMessage(one));
            // Extra bytes after a full message still count as complete, so a 72-byte buffer
            // holding two messages passes.
            Assert.True(Packet.IsCompleteMessage(two));
            // The truncated copy is 34 bytes long, which is less than the 36 its header declares.
            Assert.False(Packet.IsCompleteMessage(shortOne));
            Assert.False(Packet.IsCompleteMessage(new byte[10]));
            // A single wrong magic byte is enough to reject a message.
            Assert.False(Packet.IsCompleteMessage(badMagic));
        }

        [Fact]
        public void CoreErrorsMapToApiErrors()
        {
            Assert.Equal(Errors.NO_ERROR, ConverterXP.WMCoreErrorToAPIError(WMCoreErrors.WM_NO_ERRORS));
            Assert.Equal(Errors.FUNCTION_NOT_SUPPORTED, ConverterXP.WMCoreErrorToAPIError(WMCoreErrors.WM_NOT_SUPPORTED));
            Assert.Equal(Errors.NO_NETWORK_SERVICE, ConverterXP.WMCoreErrorToAPIError(WMCoreErrors.WM_CME30_NO_NETWORK_SERVICE));
            // A code with no mapping falls back to UNKNOWN.
            Assert.Equal(Errors.UNKNOWN, ConverterXP.WMCoreErrorToAPIError((WMCoreErrors)4242));
        }

        [Fact]
        public void StringsAreReadUpToTheirTerminators()
        {
            // Two ASCII strings, "46\0" (3 bytes) and "x\0" (2 bytes), come first; from index 5
            // come UTF-16LE 'A' (41 00), 'é' (E9 00) and a 00 00 terminator.
            byte[] data = new byte[] { (byte)'4', (byte)'6', 0, (byte)'x', 0, 0x41, 0, 0xE9, 0, 0, 0 };
            uint pointer = 0;

            Assert.Equal("46", data.ArrayToASCIIString(ref pointer));
            Assert.Equal("x", data.ArrayToASCIIString(ref pointer));
            // Each call moves the pointer past its terminator: 3 + 2 = 5.
            Assert.Equal(5u, pointer);
            Assert.Equal("A\u00e9", data.ArrayToUnicodeString(ref pointer));
            // The Unicode read takes 6 bytes (5 to 10), leaving the pointer at 11, the array
            // length.
            Assert.Equal(11u, pointer);
            // Reading at the end of the array yields an empty string.
            Assert.Equal("", data.ArrayToUnicodeString(ref pointer));
        }

        [Fact]
        public void ProfileListIsDecodedRecordByRecord()
        {
            // The payload opens with a record count of 2.
            List<byte> data = new List<byte>(BitConverter.GetBytes(2u));
            foreach (string name in new[] { "Home", "Work" })
            {
                data.AddRange(BitConverter.GetBytes(name == "Home" ? 1u : 2u));
                data.AddRange(BitConverter.GetBytes(0u));
                // Of these five UTF-16 strings, the test checks only the first (profileName) and
                // the fourth (dns1).
                foreach (string text in new[] { name, "user", "pw", "1.1.1.1", "" })
                {
                    data.AddRange(Encoding.Unicode.GetBytes(text + "\0"));
                }
                data.AddRange(Encoding.ASCII.GetBytes(name.ToLower() + ".apn\0PAP\0"));
                data.AddRange(Encoding.Unicode.GetBytes("\0"));
                // Padding aligns each record end to a multiple of 4 in the whole buffer, count
                // word included. For Home: 4 + 8 + 44 UTF-16 bytes + 13 ASCII + 2 = 71, so one
                // zero byte is added.
                while (data.Count % 4 != 0)
                {
                    data.Add(0);
                }
            }
            int err = 0;

            ArrayList profiles = ConverterXP.PayloadToProfileList(data.ToArray(), ref err, false);

            Assert.Equal(0, err);
            Assert.Equal(2, profiles.Count);
            Profile work = (Profile)profiles[1];
            Assert.Equal(2, work.id);
            Assert.Equal("Work", work.profileName);
            Assert.Equal("work.apn", work.apn);
            Assert.Equal("PAP", work.authenticationProtocols);
            Assert.Equal("1.1.1.1", work.dns1);

            // err still holds 0 from the call above, so the INTERNAL_ERROR checked next comes from
            // the empty payload.
            ConverterXP.PayloadToProfileList(new byte[0], ref err, false);
            Assert.Equal((int)Errors.INTERNAL_ERROR, err);
        }
    }
}
