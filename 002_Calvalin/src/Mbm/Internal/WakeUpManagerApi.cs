/*
 * Holds three small value sets: SMS service settings, MBN wake methods and MBN wake causes. Each
 * set gives its members explicit values starting at 0.
 */
namespace Calvalin.Mbm.Internal
{
    internal enum WM_SMS_SERVICE
    {
        /* Present the possible SMS Service settings */
        WM_GPRS_PACKETDOMAIN = 0,
        WM_CIRCUITSWITCHED = 1,
        WM_AUTO_GPRS_PACKETDOMAIN_PREFERRED = 2,
        WM_AUTO_CIRCUITSWITCHED_PREFERRED = 3
    }

    internal enum WM_MBN_WAKE_METHOD
    {
        WM_MBN_WAKE_METHOD_NONE   = 0,
        WM_MBN_WAKE_METHOD_MAIN_IF = 1,
        WM_MBN_WAKE_METHOD_WAKE_PIN   = 2
    }

    internal enum WM_MBN_WAKE_CAUSE
    {
        WM_MBN_WAKE_CAUSE_NONE = 0,
        WM_MBN_WAKE_CAUSE_FILTERED_SMS= 1
    }

}
