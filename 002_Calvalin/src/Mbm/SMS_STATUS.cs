namespace Calvalin.MBM
{
    /// <summary>
    /// Values fall in bands: 0 to 2 delivered or completed, 32 to 37 temporary errors still
    /// retried, 64 to 73 permanent errors, 80 to 85 temporary errors no longer retried.
    /// </summary>
    internal enum SMS_STATUS
    {
        /// <summary>
        /// The RECIVED spelling is part of the member name and must be kept for existing
        /// references.
        /// </summary>
        SMS_RECIVED_BT_SME = 0,
        SMS_FORWARDED_NO_CONFIRMED_DELIVERY = 1,
        SMS_REPLACED_BY_SC = 2,
        // Temporary error, SC still tying to transfer SM 
        SMS_TEMP_ERROR_RETRY_CONGESTION = 32,
        /// <summary>
        /// The 32 to 37 and 80 to 85 bands list the same causes in the same order, so each
        /// retry-band value is 48 below its final counterpart, for example 33 and 81 both mean SME
        /// busy.
        /// </summary>
        SMS_TEMP_ERROR_RETRY_SME_BUSY = 33,
        SMS_TEMP_ERROR_RETRY_NO_RESPONSE_FROM_SME = 34,
        SMS_TEMP_ERROR_RETRY_SERVICE_REJECTED = 35,
        SMS_TEMP_ERROR_RETRY_SERVICE_NOT_AVAILABLE = 36,
        SMS_TEMP_ERROR_RETRY_IN_SME = 37,
        // Permanent error, SC is not making any more transfer attempts 
        SMS_ERROR_REMOTE_PROCEDURE_ERROR = 64,
        /// <summary>
        /// Permanent error causes run consecutively from 64 to 73.
        /// </summary>
        SMS_ERROR_INCOMPATIBLE_DESTINATION = 65,
        SMS_ERROR_CONNECTION_REJECTED_BY_SME = 66,
        SMS_ERROR_NOT_OBTAINABLE = 67,
        SMS_ERROR_QUALITY_OF_SERVICE_NOT_AVAILABLE = 68,
        SMS_ERROR_NO_INTERWORKING_AVAILABLE = 69,
        SMS_ERROR_SM_VALIDITY_PERIOD_EXPIRED = 70,
        SMS_ERROR_SM_DELETED_BY_ORIGINATING_SME = 71,
        SMS_ERROR_SM_DELETED_BY_SC_ADMINISTRATION = 72,
        SMS_ERROR_SM_DOES_NOT_EXIST = 73,
        // Temporary error, SC is not making any more transfer attempts
        SMS_TEMP_ERROR_CONGESTION = 80,
        SMS_TEMP_ERROR_SME_BUSY = 81,
        SMS_TEMP_ERROR_NO_RESPONSE_FROM_SME = 82,
        SMS_TEMP_ERROR_SERVICE_REJECTED = 83,
        SMS_TEMP_ERROR_SERVICE_NOT_AVAILABLE = 84,
        SMS_TEMP_ERROR_IN_SME = 85
    }
}
