namespace Calvalin.MBM
{
    /// <summary>
    /// Zero means the facility is inactive, so a default value does not imply an active lock.
    /// </summary>
    internal enum SIMLOCK_FACILITY_STATE
    {
        LOCK_FACILITY_NOT_ACTIVE = 0,  // SIM lock facility not active
        LOCK_FACILITY_ACTIVE = 1,  // SIM lock facility active
        LOCK_FACILITY_NOT_AVAILABLE = 2  // SIM lock facility not available
    }
}
