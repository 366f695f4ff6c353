/*
 * Holds the state that every part of VendorManager shares: the operation object that all commands
 * go through, the ASCII encoder for frames, the OK and ERROR reply markers, the minimum driver
 * R-state, and the support flag set by the constructor.
 */
using System.Text;
using Calvalin.SOLDAFEN.Win7Client.MbnApiWrapper;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Calvalin.SOLDAFEN.Win7Client.Convert.PduParser;
using System.Windows.Forms;
using System.Timers;

namespace Calvalin.SOLDAFEN.Win7Client.VendorSpecific
{
    internal partial class VendorManager
    {
        private MbnVendorSpecificOperation m_vso;
        const string AT_RESPONSE_OK = "OK\r\n";
        const string AT_RESPONSE_ERROR = "ERROR\r\n";
        private System.Text.ASCIIEncoding enc;
        private const string SUPPORTED_IN_R_STATE = "R2M01";
        private bool m_IsSupported;
    }
}
