/*
 * Declares two enumerations, one for code area and one for severity, whose values are single bits.
 */
using System;
using System.Diagnostics;

namespace Calvalin.MBM.Debug
{
    internal enum Block
    {
        API = 0x0006,
        Logic = 0x0007,
        GUI = 0x0008
    }

    internal enum Severity
    {
        Verbose = 0x0001,
        /// <summary>
        /// Detailed shares Verbose's value, so the two names compare equal.
        /// </summary>
        Detailed = Verbose,
        Memory = 0x0002,
        At = 0x0004,
        Info = 0x0008,
        Warning = 0x0010,
        Error = 0x0020,
        Critical = 0x0040
    }

}
