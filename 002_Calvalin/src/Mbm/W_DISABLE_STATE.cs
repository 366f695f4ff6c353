/*
 * Three W_DISABLE states, with 2 reserved for an unknown state.
 */
namespace Calvalin.MBM
{
    internal enum W_DISABLE_STATE
    {
        W_DISABLE_DISABLED = 0,
        W_DISABLE_ENABLED  = 1,
        W_DISABLE_UNKNOWN  = 2

    }
}
