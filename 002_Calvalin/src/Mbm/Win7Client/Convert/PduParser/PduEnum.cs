/*
 * Declares number type, numbering plan and message type enumerations for PDU parsing.
 */
using System;

namespace Calvalin.MBM.Win7Client.Convert.PduParser
{
    /// <summary>
    /// Members take implicit values zero through seven in declaration order.
    /// </summary>
    internal enum NumberType
    {
        Unknown,
        International,
        National,
        NetworkSpecific,
        Subscriber,
        AlphaNumeric,
        Abbreviated,
        Reserved
    }

    internal enum NumberingPlan
    {
        Unknown,
        /// <summary>
        /// Values are explicit and skip 2, 5, 6 and 7, so casting those integers gives unnamed
        /// values.
        /// </summary>
        Isdn = 0x0001,
        Data = 0x0003,
        Telex = 0x0004,
        National = 0x0008,
        Private = 0x0009,
        Ermes = 0x000A,
        Reserved = 0x000B
    }

    internal enum MessageType
    {
        ReceivedUnread,
        ReceivedRead,
        SentStored,
        SentNotStored,
        All
    }
}
