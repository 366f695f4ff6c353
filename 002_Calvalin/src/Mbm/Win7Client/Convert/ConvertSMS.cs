using System;
using Calvalin.MBM.Win7Client.Convert.PduParser;
using MbnApi;

namespace Calvalin.MBM.Win7Client.Convert
{
    /// <summary>
    /// Has no members.
    /// </summary>
    class ConvertSMS
    {
    }
}
