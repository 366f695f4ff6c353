/*
 * Declares three enumerations for PDU parsing: language identifier, message format and validity
 * period.
 */
using System;

namespace Calvalin.MBM.Win7Client.Convert.PduParser
{
    /// <summary>
    /// Backed by byte, so each value fits in one byte, and None is zero.
    /// </summary>
    internal enum NationalLanguageIdentifier : byte
    {
        None,
        Turkish,
        Spanish,
        Portuguese
    }

    internal enum MessageFormat
    {
        /// <summary>
        /// Zero, so this is the default of an unassigned MessageFormat.
        /// </summary>
        Unknown = 0,
        SevenBit = 0x0001,
        EightBit = 0x0002,
        SixteenBit = 0x0004
    }

    internal enum MessageValidityPeriod
    {
        OneHour,
        TwelveHours,
        OneDay,
        OneWeek,
        Maximum
    }
}
