/*
 * Connection states; zero, also the enum default, means not connected.
 */
namespace Calvalin.MBM
{
    internal enum CONNECTION_STATE
    {
        NOT_CONNECTED = 0,
        CONNECTED = 1,
        CONNECTING = 2,
        AQUIRING_IP = 3,
    }
}
