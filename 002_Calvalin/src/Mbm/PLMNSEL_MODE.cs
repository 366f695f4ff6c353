namespace Calvalin.MBM
{
    /// <summary>
    /// Only two modes exist; 0 is automatic, so a zeroed value means automatic selection.
    /// </summary>
    internal enum PLMNSEL_MODE
    {
        PLMNSEL_AUTO = 0,          // Automatic selection, module makes scans 
        PLMNSEL_MANUAL = 1          // User manually selects a network provider 
    }
}
