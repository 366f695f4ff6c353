namespace Calvalin.MBM
{
    /// <summary>
    /// Values 0 to 5 are reported by the modem; only 1 and 5 mean the modem is registered.
    /// </summary>
    internal enum REG_STATE
    {
        REG_NOT_REGISTERED = 0,  // Modem has not made any registration and is currently not searching any network 
        REG_REGISTERED_HOME = 1,  // Modem is registered and connected to its home network 
        REG_SEARCHING = 2,  // Modem has not made any registration and is currently searching network 
        REG_DENIED = 3,  // Registration denied- please refer to the last cause in NW_Dereg 
        REG_UNKNOWN = 4,  // Unknown (coverage out of GSM/WCDMA network) 
        REG_ROAMING = 5  // Modem registered and is roaming 
    }
}
