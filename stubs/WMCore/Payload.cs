// Stand-in for the WMCore service (the Windows service the library's WMCore back end talks to
// over loopback TCP). This file: the payload primitives of its wire protocol, written from what
// the client's decoders read: little-endian 32-bit words, zero-terminated ASCII strings,
// zero-terminated UTF-16LE strings, and padding to a 4-byte boundary.
using System;
using System.Collections.Generic;
using System.Text;

namespace WMCore
{
    /// <summary>
    /// Builds a payload field by field.
    /// </summary>
    internal class PayloadWriter
    {
        private readonly List<byte> m_bytes = new List<byte>();

        internal int Length
        {
            get { return m_bytes.Count; }
        }

        internal PayloadWriter Word(long value)
        {
            uint v = unchecked((uint)value);
            m_bytes.Add((byte)v);
            m_bytes.Add((byte)(v >> 8));
            m_bytes.Add((byte)(v >> 16));
            m_bytes.Add((byte)(v >> 24));
            return this;
        }

        internal PayloadWriter Ascii(string value)
        {
            // Characters outside 0-127 become '?', as on the client side.
            m_bytes.AddRange(Encoding.ASCII.GetBytes(value ?? string.Empty));
            m_bytes.Add(0);
            return this;
        }

        internal PayloadWriter Unicode(string value)
        {
            m_bytes.AddRange(Encoding.Unicode.GetBytes(value ?? string.Empty));
            m_bytes.Add(0);
            m_bytes.Add(0);
            return this;
        }

        internal PayloadWriter Bytes(byte[] value)
        {
            m_bytes.AddRange(value);
            return this;
        }

        internal PayloadWriter Double(double value)
        {
            m_bytes.AddRange(BitConverter.GetBytes(value));
            return this;
        }

        internal PayloadWriter Byte(byte value)
        {
            m_bytes.Add(value);
            return this;
        }

        /// <summary>
        /// Zero bytes up to the next multiple of 4.
        /// </summary>
        internal PayloadWriter Pad()
        {
            while (m_bytes.Count % 4 != 0)
            {
                m_bytes.Add(0);
            }
            return this;
        }

        internal byte[] ToArray()
        {
            return m_bytes.ToArray();
        }
    }

    /// <summary>
    /// Reads a request payload field by field. Reading past the end gives 0 or "", as the
    /// client's own readers do.
    /// </summary>
    internal class PayloadReader
    {
        private readonly byte[] m_data;
        private int m_pos;

        internal PayloadReader(byte[] data)
        {
            m_data = data ?? new byte[0];
        }

        internal int Remaining
        {
            get { return Math.Max(0, m_data.Length - m_pos); }
        }

        internal uint Word()
        {
            uint value = 0;
            if (m_pos + 4 <= m_data.Length)
            {
                value = (uint)(m_data[m_pos] | m_data[m_pos + 1] << 8 | m_data[m_pos + 2] << 16 | m_data[m_pos + 3] << 24);
            }
            m_pos += 4;
            return value;
        }

        internal int Int()
        {
            return unchecked((int)Word());
        }

        internal string Ascii()
        {
            int start = Math.Min(m_pos, m_data.Length);
            int end = start;
            while (end < m_data.Length && m_data[end] != 0)
            {
                end++;
            }
            m_pos = end + 1;
            return Encoding.ASCII.GetString(m_data, start, end - start);
        }

        internal string Unicode()
        {
            int start = Math.Min(m_pos, m_data.Length);
            int end = start;
            while (end + 1 < m_data.Length && (m_data[end] != 0 || m_data[end + 1] != 0))
            {
                end += 2;
            }
            m_pos = end + 2;
            return Encoding.Unicode.GetString(m_data, start, Math.Min(end, m_data.Length) - start);
        }

        internal void Pad()
        {
            m_pos = (m_pos + 3) & ~3;
        }
    }
}
