using System.Threading;

namespace Calvalin.MBM.Connection
{
    /// <summary>
    /// Stores cached information about a command that has been sent to the
    /// to the WMCore pipe server, and for which we have yet to receive the
    /// corresponding response.
    /// 
    /// The CmdResponse objects provide entities that other threads can wait
    /// upon if they need to wait for the response.
    /// </summary>
    internal class CoreResponse
    {
        #region Private member variables

        /// <summary>
        /// An AutoResetEvent that is used when the caller wants to wait for
        /// synchronous responses.
        /// </summary>
        private AutoResetEvent m_cmdEvent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets if the response is asynchronous or not.
        /// </summary>
        public bool IsAsync { get; set; }
        /// <summary>
        /// Gets or sets if the response is complete or not.
        /// </summary>
        public bool IsReady { get; set; }
        /// <summary>
        /// Gets or sets the unique ID of this command.
        /// </summary>
        public uint UniqueID { get; set; }
        /// <summary>
        /// Gets or sets the response error code.
        /// </summary>
        public uint ErrorCode { get; set; }
        /// <summary>
        /// The response data.
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// The event that is used for synchronous replies and that other threads can wait on.
        /// </summary>
        public AutoResetEvent CmdEvent
        {
            get { return m_cmdEvent; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// Used to make a template response before and the send.
        /// </summary>
        /// <param name="p_uniqueId">The command unique ID.</param>
        /// <param name="p_isAsync">Should the command be asynchronous or not.</param>
        public CoreResponse(uint p_uniqueId, bool p_isAsync)
        {
            IsAsync = p_isAsync;
            UniqueID = p_uniqueId;
            IsReady = false;
            // Starts unsignaled; AutoResetEvent releases one waiter per Set, so a second waiter
            // keeps blocking until the next Set.
            m_cmdEvent = new AutoResetEvent(false);
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p_uniqueId">The unique command ID.</param>
        public CoreResponse(uint p_uniqueId)
        {
            IsAsync = false;
            UniqueID = p_uniqueId;
            IsReady = false;
            m_cmdEvent = new AutoResetEvent(false);
        }
        #endregion
    }//class
}//namespace
