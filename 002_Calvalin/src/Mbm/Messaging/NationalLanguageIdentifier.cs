/*
 * Byte-sized language codes, with None at 0 and three languages at 1 to 3.
 */
namespace Calvalin.Mbm.Messaging
{
    internal enum NationalLanguageIdentifier : byte
    {
        None = 0x00,
        Turkish = 0x01,
        Spanish = 0x02,
        Portuguese = 0x03
    }
}
