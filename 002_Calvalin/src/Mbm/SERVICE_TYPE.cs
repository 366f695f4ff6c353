/*
 * Service codes; GPRS and EGPRS are 17–18, UMTS and HSDPA 33–34, zero unknown.
 */
namespace Calvalin.MBM
{
    internal enum SERVICE_TYPE
    {
        SERVICE_UNKNOWN = 0,
        SERVICE_GPRS = 17,
        SERVICE_EGPRS = 18,
        SERVICE_UMTS = 33,
        SERVICE_HSDPA = 34
    }
}
