namespace Calvalin.MBM
{
    /// <summary>
    /// Values start at 1, so 0 is not a valid SIM state and a default-initialized value matches no
    /// member.
    /// </summary>
    internal enum  SIMLOCK_STATE
    {
        /// <summary>
        /// Only SIM_READY means no code entry is needed; the locked states from 0x06 to 0x0F each
        /// require a specific code.
        /// </summary>
        SIM_NOT_INSERTED = 0x01,  // No SIM inserted 
        SIM_BUSY = 0x02,  // SIM busy 
        SIM_FAILURE = 0x03,  // SIM failure 
        SIM_WRONG = 0x04,  // SIM wrong. Not allowed SIM card 
        SIM_READY = 0x05,  // SIM ready for use. Nothing is required 
        SIM_PIN_LOCKED = 0x06,  // PIN code is required 
        SIM_PUK_LOCKED = 0x07,  // PUK code is required 
        SIM_PIN2_LOCKED = 0x08,  // PIN2 code is required 
        SIM_PUK2_LOCKED = 0x09,  // PUK2 code is required 
        PH_SIM_PIN_LOCKED = 0x0A,  // PH_SIM code is required 
        PH_NET_PIN_LOCKED = 0x0B,  // Network PIN code is required 
        PH_NETSUB_PIN_LOCKED = 0x0C,  // Network subset PIN code is required 
        PH_SP_PIN_LOCKED = 0x0D,  // Service Provider PIN code is required 
        PH_CORP_PIN_LOCKED = 0x0E,  // Corporate PIN code is required 
        PH_ESL_PIN_LOCKED = 0x0F,  // External SIM lock code is required 
        /// <summary>
        /// SIM_BLOCKED and SIM_UNKNOWN_STATE follow the lock states at 0x10 and 0x11.
        /// </summary>
        SIM_BLOCKED = 0x10,  // SIM blocked 
        SIM_UNKNOWN_STATE = 0x11  // SIM unknown state 
    }
}
