/*
 * Three command kinds numbered 0 to 2, with Default at 0.
 */
namespace Calvalin.Mbm.Modem
{
    internal enum VSCommandType
    {
        Default,
        EnterPIN,
        Attach
    }
}
