/*
 * Carries an integer error code from an assisted GPS data event; the code is set once by internal
 * code and is read-only afterwards.
 */
using System;

namespace Calvalin.MBM
{
    public class AssistedGpsDataEventArgs: EventArgs
    {
        private int m_errorCode;

        internal AssistedGpsDataEventArgs(int p_error)
        {
            m_errorCode = p_error;
        }

        public int ErrorCode 
        {
            get{ return m_errorCode; }
        }
    }
}
