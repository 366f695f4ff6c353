/*
 * Converts between Packet objects and the core's byte format: a fixed 28-byte little-endian header
 * followed by the payload. BuildMessage pads the payload and writes the header fields byte by
 * byte. ParseMessage reads a received buffer back into the properties and maps the core error code
 * to an API error. IsCompleteMessage checks that a receive buffer holds only whole messages, so
 * ParseMessage can be fed one full message.
 */
using System;

using Calvalin.Mbm.Internal;
using Calvalin.Mbm.Converter;

namespace Calvalin.Mbm.Connection
{
  class Packet
  {
    internal CmdType CmdType { get; set; }
    internal CommandId CmdId { get; set; }
    internal uint UserData { get; set; }
    internal uint Error { get; set; }
    internal uint WMCoreError { get; set; }
    internal uint PayloadSize { get; set; }
    /// <summary>
    /// Must hold at least PayloadSize bytes, because BuildMessage copies PayloadSize bytes from it.
    /// </summary>
    internal byte[] Payload { get; set; }

    internal const int HDR_LENGTH = 28;

    internal const int HDR_MAGICNUMBER = 0x216A6548;  // "Hej!" in ASCII, LSB first
    internal const int HDR_MAGICNUMBER_OFFSET = 0;

    internal const int HDR_CMDTYPE_OFFSET = HDR_MAGICNUMBER_OFFSET + sizeof(uint);
    internal const int HDR_CMDID_OFFSET = HDR_CMDTYPE_OFFSET + sizeof(uint);
    /// <summary>
    /// Skips two words, so the header runs 0 magic, 4 type, 8 command ID, 16 user data, 20 error
    /// code and 24 payload size, with the payload at 28, equal to HDR_LENGTH.
    /// </summary>
    internal const int HDR_USERDATA_OFFSET = HDR_CMDID_OFFSET + 2 * sizeof(uint);
    internal const int HDR_ERRORCODE_OFFSET = HDR_USERDATA_OFFSET + sizeof(uint);
    internal const int HDR_PAYLOADSIZE_OFFSET = HDR_ERRORCODE_OFFSET + sizeof(uint);

    internal const int HDR_PAYLOAD_OFFSET = HDR_PAYLOADSIZE_OFFSET + sizeof(uint);

    // Create empty message
    public Packet()
    {
      Payload = new byte[0];
      PayloadSize = 0;
    }


    internal byte[] BuildMessage()
    {
      // PayloadSize must be a multiple of DWORD (= 16 bits = 32 bits = 64 bits)
      // 32 bits are used in this software
      uint tempPayloadSize = PayloadSize;
      // Padd rewrites the copy through ref; the original stays in PayloadSize so the two can be
      // compared.
      ConverterXP.Padd(ref tempPayloadSize);

      if (tempPayloadSize != PayloadSize)
      {
        // The packet itself is changed: PayloadSize and Payload keep the padded form after the
        // call, and the new bytes past the old data are zero.
        PayloadSize = tempPayloadSize;
        byte[] tempPayload = new byte[PayloadSize];
        Array.Copy(Payload, 0, tempPayload, 0, Payload.Length);
        Payload = tempPayload;
      }

      // HDR_LENGTH + PayloadSize
      byte[] msg = new byte[Packet.HDR_LENGTH + PayloadSize];

      // Only the magic, type, command ID, user data and size are written; bytes 12 to 15 and the
      // error code at 20 to 23 stay zero from the new array.
      setMagicNumber(msg);
      setCmdType(msg, CmdType);
      setCmdId(msg, (uint) CmdId);
      setUserData(msg, UserData);
      setPayloadSize(msg, PayloadSize);
      if (PayloadSize > 0)
      {
        Array.Copy(Payload, 0, msg, Packet.HDR_LENGTH, PayloadSize);
      }

      return msg;
    }

    internal void ParseMessage(byte[] data)
    {
      CmdType = (CmdType) ConverterXP.ArrayToUint(data, HDR_CMDTYPE_OFFSET);
      CmdId = (CommandId) ConverterXP.ArrayToUint(data, HDR_CMDID_OFFSET);
      UserData = ConverterXP.ArrayToUint(data, HDR_USERDATA_OFFSET);
      WMCoreError = ConverterXP.ArrayToUint(data, HDR_ERRORCODE_OFFSET);
      Error = (uint) ConverterXP.WMCoreErrorToAPIError((WMCoreErrors) WMCoreError);
      PayloadSize = ConverterXP.ArrayToUint(data, HDR_PAYLOADSIZE_OFFSET);

      // The length test comes first, so the subtraction is never negative when it runs. For
      // example, a 40-byte buffer with PayloadSize 16 is rejected because only 12 bytes follow the
      // header. The magic number is not checked here.
      if (data.Length < Packet.HDR_LENGTH || PayloadSize > (uint)(data.Length - Packet.HDR_LENGTH))
      {
        throw new ArgumentException("Payload size exceeds the received data length.", "data");
      }

      Payload = new byte[PayloadSize];
      Array.Copy(data, Packet.HDR_LENGTH, Payload, 0, PayloadSize);
    }

    void setMagicNumber(byte[] data)
    {
      // LSB first
      data[3] = (byte) ((HDR_MAGICNUMBER & 0xff000000) >> 24);
      data[2] = (byte) ((HDR_MAGICNUMBER & 0x00ff0000) >> 16);
      data[1] = (byte) ((HDR_MAGICNUMBER & 0x0000ff00) >> 8);
      data[0] = (byte) (HDR_MAGICNUMBER & 0x000000ff);
    }

    void setCmdType(byte[] data, CmdType cmdType)
    {
      // Any other command type leaves bytes 4 to 7 zero.
      if (cmdType == CmdType.WM_CMDTYPE_API_REQUEST)
      {
          data[4] = 1;
          data[5] = data[6] = data[7] = 0;
      }
    }

    void setCmdId(byte[] data, uint cmd)
    {
      // Bytes are written least significant first, whatever the machine's byte order.
      data[8] = (byte) (cmd & 0x000000ff);
      data[9] = (byte) ((cmd & 0x0000ff00) >> 8);
      data[10] = (byte) ((cmd & 0x00ff0000) >> 16);
      data[11] = (byte) ((cmd & 0xff000000) >> 24);
    }

    void setUserData(byte[] data, uint user)
    {
      data[16] = (byte) (user & 0x000000ff);
      data[17] = (byte) ((user & 0x0000ff00) >> 8);
      data[18] = (byte) ((user & 0x00ff0000) >> 16);
      data[19] = (byte) ((user & 0xff000000) >> 24);
    }

    void setPayloadSize(byte[] data, uint size)
    {
      data[24] = (byte) (size & 0x000000ff);
      data[25] = (byte) ((size & 0x0000ff00) >> 8);
      data[26] = (byte) ((size & 0x00ff0000) >> 16);
      data[27] = (byte) ((size & 0xff000000) >> 24);
    }

    /// <summary>
    /// Returns true only when the buffer is an exact run of whole messages, and also for an empty
    /// array, because the loop never runs.
    /// </summary>
    internal static bool IsCompleteMessage(byte[] data)
    {
      // The messages should have the following structure in the data buffer:
      // HDR_MAGICNUMBER, HDR_LENGTH+PayloadSize
      // The purpose is to get a message sent from the core in one package.
      // The size of the message is then known.
      int readBytes = 0;

      // searching for magic numbers
      while (readBytes < data.Length)
      {
        int remaining = data.Length - readBytes;
        // A trailing fragment fails here. For example, one 28-byte header with payload size 4,
        // followed by 10 more bytes, leaves 10 bytes at offset 32.
        if (remaining < HDR_LENGTH)
        {
          return false;
        }

        uint currentMagicNbr = ConverterXP.ArrayToUint(data, (uint)readBytes);

        if (currentMagicNbr != HDR_MAGICNUMBER) //Not found
        {
          return false;
        }

        uint payloadSize = ConverterXP.ArrayToUint(data, (uint)(HDR_PAYLOADSIZE_OFFSET + readBytes));

        // Compared as uint against the bytes left after the header, so a large size can't overflow
        // an int sum before the check.
        if (payloadSize > (uint)(remaining - HDR_LENGTH))
        {
          return false;
        }

        // The cast is in range because the check above bounds payloadSize by the remaining length.
        int msgLength = HDR_LENGTH + (int)payloadSize;
        readBytes = readBytes + msgLength;
      }
      return true;
    }
  }
}
