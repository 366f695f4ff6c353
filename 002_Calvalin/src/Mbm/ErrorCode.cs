namespace Calvalin.MBM
{
    /// <summary>
    /// Error codes of the text message functions. They are returned as int next to the
    /// <see cref="Errors"/> values, so they take numbers of the SMS block that Errors leaves free.
    /// </summary>
    internal enum ErrorCode
    {
        /// <summary>
        /// Text messages are not activated; SetSMSMode(SMSMode.MSG) activates them.
        /// </summary>
        SMS_NOT_ACTIVE = 1701,
        /// <summary>
        /// The message could not be read from the SIM.
        /// </summary>
        SIM_DATA_ERROR = 1702,
        /// <summary>
        /// The message format or function is not supported.
        /// </summary>
        INVALID_SMS_FORMAT = 1703
    }
}
