/*
 * Holds one request to the core and its reply: the ID that pairs the two, the reply's error codes
 * and data, and an AutoResetEvent a waiter can block on until the reply is signaled.
 */
using System.Threading;

namespace Calvalin.Mbm.Connection
{
  class CoreResponse
  {
    public bool IsAsync { get; set; }
    public bool IsReady { get; set; }
    public uint UniqueID { get; set; }
    public uint ErrorCode { get; set; }
    public uint WMCoreError { get; set; }
    public byte[] Data { get; set; }

    private AutoResetEvent m_cmdEvent;

    public AutoResetEvent CmdEvent
    {
      get { return m_cmdEvent; }
    }

    public CoreResponse(uint p_uniqueId, bool p_isAsync)
    {
      IsAsync = p_isAsync;
      UniqueID = p_uniqueId;
      IsReady = false;

      // Starts unsignaled, and each Set releases a single waiter before the event resets itself.
      m_cmdEvent = new AutoResetEvent(false);
    }

    /// <summary>
    /// Same as the two-argument constructor with p_isAsync false.
    /// </summary>
    public CoreResponse(uint p_uniqueId)
    {
      IsAsync = false;
      UniqueID = p_uniqueId;
      IsReady = false;

      m_cmdEvent = new AutoResetEvent(false);
    }
  }
}
