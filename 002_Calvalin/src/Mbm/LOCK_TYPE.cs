namespace Calvalin.MBM
{
    /// <summary>
    /// Values start at 1, so a default of 0 does not name any lock type.
    /// </summary>
    internal enum LOCK_TYPE
    {

        /// <summary>
        /// LOCK_PIN through LOCK_ESL pair with the PH_* lock states in SIMLOCK_STATE by meaning,
        /// not by numeric value.
        /// </summary>
        LOCK_PIN = 0x01,  // Request user to enter PIN 
        LOCK_PUK = 0x02,  // Request user to enter PUK 
        LOCK_PH = 0x03,  // Request user to enter phone code 
        LOCK_PH_NET = 0x04,  // Request user to enter network personalization code 
        LOCK_PH_NETSUB = 0x05,  // Request user to enter network subset personalization code 
        LOCK_SP = 0x06,  // Request user to enter service provider personalization code 
        LOCK_CORP = 0x07,  // Request user to enter corporate personalization code 
        LOCK_ESL = 0x08  // Request user to enter external SIM lock code 
    }
}
