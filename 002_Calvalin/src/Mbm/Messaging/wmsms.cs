/*
 * Defines value sets for SMS addresses and messages: number type, numbering plan, payload format
 * and validity period.
 */
namespace Calvalin.Mbm.Messaging
{
    internal enum NumberType
    {
        Unknown = 0x00,
        International = 0x01,
        National = 0x02,
        NetworkSpecific = 0x03,
        Subscriber = 0x04,
        AlphaNumeric = 0x05,
        Abbreviated = 0x06,
        Reserved = 0x07
    }

    internal enum NumberingPlan
    {
        Unknown = 0x00,
        Isdn = 0x01,
        /// <summary>
        /// NumberingPlan gives no name to the values 2, 5, 6 or 7.
        /// </summary>
        Data = 0x03,
        Telex = 0x04,
        National = 0x08,
        Private = 0x09,
        Ermes = 0x0a,
        Reserved = 0x0b
    }

    internal enum MessageFormat
    {
        Unknown = 0x00,
        SevenBit = 0x01,
        EightBit = 0x02,
        /// <summary>
        /// The format values are powers of two (1, 2 and 4), so the value 3 has no name.
        /// </summary>
        SixteenBit = 0x04
    }

    internal enum MessageValidityPeriod
    {
        OneHour = 0x00,
        TwelveHours = 0x01,
        OneDay = 0x02,
        OneWeek = 0x03,
        Maximum = 0x04
    }
}
