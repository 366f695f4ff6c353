/*
 * Message kinds: API values lie at 1–2, core values at 0x10–0x12.
 */
namespace Calvalin.MBM
{
    internal enum CmdType
    {
        ApiRequest = 0x00000001,
        ApiResponse = 0x00000002,
        CoreResponse = 0x00000010,
        CoreBroadcast = 0x00000011,
        CoreRequest = 0x00000012
    }
}
