/*
 * Five message states numbered 0 to 4 in order, with All last.
 */
namespace Calvalin.Mbm.Messaging
{
    internal enum MessageType
    {
        ReceivedUnread,
        ReceivedRead,
        SentStored,
        SentNotStored,
        All
    }
}
