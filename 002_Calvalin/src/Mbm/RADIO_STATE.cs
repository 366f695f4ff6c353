namespace Calvalin.MBM
{
    /// <summary>
    /// Values skip 2 and 3, so casting an arbitrary integer can yield an undefined member.
    /// </summary>
    internal enum RADIO_STATE
    {
        RADIO_SHUTDOWN = 0,  // Set module in Airplane mode 
        RADIO_FULL_FUNCTIONALITY = 1,  // Set module in Operationnal mode 
        RADIO_INACTIVE = 4,  // Set module in Low Power Inactive mode 
        RADIO_2G_ONLY = 5,  // Set module in 2G only Operational mode 
        RADIO_3G_ONLY = 6,  // Set module in 3G only Operational mode 
        /// <summary>
        /// Seven is the highest defined value and stands for an undefined mode.
        /// </summary>
        RADIO_UNKNOWN = 7  // Set module in undefined mode
    }

}
