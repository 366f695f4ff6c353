/*
 * Reports a change in connection state, together with the connection type, an error code and an IP
 * address string. Only internal code can build it, and every value is read-only once built.
 */
using System;
namespace Calvalin.MBM
{
    /// <summary>
    /// Contains connection state and error code
    /// </summary>
    public class ConnectionStatusEventArgs : EventArgs
    {
        private ConnectionState m_state;
        private ConnectionType m_connectionType;
        private int m_errorCode;
        /// <summary>
        /// The string is kept as passed, so it can be null or empty if the caller supplies that.
        /// </summary>
        private string m_ipAddress;

        /// <summary>
        /// The error code comes first here, but it is stored last in field order. Callers must pass
        /// arguments in this order, because the two enum parameters are different types, and
        /// swapping them would not compile.
        /// </summary>
        internal ConnectionStatusEventArgs(int error, ConnectionState connState, ConnectionType connType, string ipAddress)
        {
            this.m_state = connState;
            this.m_connectionType = connType;
            this.m_errorCode = error;
            this.m_ipAddress = ipAddress;
        }

        /// <summary>
        /// Current connection state
        /// </summary>
        public ConnectionState State
        {
            get { return m_state; }
        }
        /// <summary>
        /// Connection Type
        /// </summary>
        public ConnectionType ConnectionType
        {
            get { return m_connectionType; }
        }

        /// <summary>
        /// Device API Error Code
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }

        /// <summary>
        /// Returns the address text exactly as it was given to the constructor, with no parsing or
        /// validation.
        /// </summary>
        public string IPAddress
        {
            get { return m_ipAddress; }
        }
    }
}
