/*
 * The members count up from 0: DISABLED, ENABLED, then UNKNOWN.
 */
namespace Calvalin.Mbm.Internal
{
    internal enum W_DISABLE_STATE { W_DISABLE_DISABLED, W_DISABLE_ENABLED, W_DISABLE_UNKNOWN };
}
