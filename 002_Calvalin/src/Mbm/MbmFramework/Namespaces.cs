// Namespaces that files import but take nothing from; they only need to exist.
namespace MbmFramework { }
namespace Calvalin.Mbm.Framework.Framework { }
namespace Calvalin.Mbm.Diag { }
namespace Calvalin.Mbm.Gps { }
namespace Calvalin.Mbm.Perf { }
namespace Calvalin.Mbm.Locales { }
namespace Calvalin.Mbm.Updater { }

namespace Calvalin.Mbm.Enums
{
    /// <summary>
    /// The IP version of a SUPL server address (the wire's IP_TYPE).
    /// </summary>
    public enum IpType
    {
        IPv4 = 0,
        IPv6 = 1
    }
}
