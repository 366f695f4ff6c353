/*****************************************************************************/
//   MODULE:  ProfileDnsHandler.cs
//   DESCRIPTION: DNS settings handling
/*****************************************************************************/

using System;
using System.Runtime.InteropServices;
using Calvalin.MBM.Debug;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace Calvalin.Mbm.Profile
{
    /// <summary>
    /// Class to handle DNS settings for a connection.
    /// </summary>
    internal static class ProfileDnsHandler
    {
        /// <summary>
        /// Points Windows at custom DNS servers for one network adapter, chosen from a list of
        /// adapter descriptions kept in the registry. DoDnsMagic is the entry point. On first use
        /// it loads that list, then walks the IP interfaces through GetInterfaceInfo and
        /// GetIfEntry, scoring each interface description with FindNetworkAdapter to pick the best
        /// one and derive its braced registry interface name. The list, the chosen MIB_IFROW and
        /// the name are cached in static fields guarded by "set" flags, so later calls reuse them.
        /// SetDnsOnInterface then writes the servers into that interface's Tcpip registry key,
        /// notifies the DHCP client and flushes the resolver cache.
        /// </summary>
        [DllImport("iphlpapi.dll")]
        public static extern Int32 GetInterfaceInfo(
            IntPtr pIfTable,
            ref Int64 pBufOutLen);
    
        [DllImport("iphlpapi.dll")]
        private static extern Int32 GetIfEntry(
            ref MIB_IFROW pIfRow);

        /// <summary>
        /// Called by SetDnsOnInterface right after the registry write, with only the adapter name
        /// filled in and every other argument false or zero.
        /// </summary>
        [DllImport("dhcpcsvc.dll", CharSet = CharSet.Unicode)]
        public static extern bool DhcpNotifyConfigChange(
            string lpwszServerName,
            string lpwszAdapterName,
            bool   bNewIpAddress,
            UInt32 dwIpIndex,
            UInt32 dwIpAddress,
            UInt32 dwSubNetMask,
            UInt32 nDhcpAction
            );

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct IP_ADAPTER_INDEX_MAP
        {
            /// <summary>
            /// Interface index that SetCurrentIfRow copies into MIB_IFROW.Index before each
            /// GetIfEntry call.
            /// </summary>
            public UInt32 Index;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Name;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct IP_INTERFACE_INFO
        {
            public UInt32 NumAdapters;
            /// <summary>
            /// Fixed at 128 entries, so Marshal.SizeOf of this struct is the buffer size
            /// SetCurrentIfRow offers GetInterfaceInfo, and the managed copy holds at most that
            /// many adapters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = HARDCODED_ARRAY_SIZE)]
            public IP_ADAPTER_INDEX_MAP[] Array;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MIB_IFROW
        {
            /// <summary>
            /// Field order and sizes must match the native row exactly because GetIfEntry fills it
            /// by reference; only Index is set before the call, and Name, Descr and DescrLen are
            /// read after it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_INTERFACE_NAME_LEN)]
            public string Name;
            public UInt32 Index;
            public UInt32 Type;
            public UInt32 Mtu;
            public UInt32 Speed;
            public UInt32 PhysAddrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_PHYSADDR)]
            public byte[] PhysAddr;
            public UInt32 AdminStatus;
            public UInt32 OperStatus;
            public UInt32 LastChange;
            public UInt32 InOctets;
            public UInt32 InUcastPkts;
            public UInt32 InNUcastPkts;
            public UInt32 InDiscards;
            public UInt32 InErrors;
            public UInt32 InUnknownProtos;
            public UInt32 OutOctets;
            public UInt32 OutUcastPkts;
            public UInt32 OutNUcastPkts;
            public UInt32 OutDiscards;
            public UInt32 OutErrors;
            public UInt32 OutQLen;
            public UInt32 DescrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_IFDESCR)]
            public byte[] Descr;
        }

        /// <summary>
        /// Also determines the buffer handed to GetInterfaceInfo through IP_INTERFACE_INFO.
        /// </summary>
        private const int HARDCODED_ARRAY_SIZE = 128; // size of various fixed arrays

        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        private const int MAX_ADAPTER_NAME = 128;
        private const int MAX_INTERFACE_NAME_LEN = 256;
        private const int MAXLEN_IFDESCR = 256;
        private const int MAXLEN_PHYSADDR = 8;
        private const int NO_ERROR = 0;

        /// <summary>
        /// Becomes true only after the whole registry list has been read; while false, DoDnsMagic
        /// tries to load the list again.
        /// </summary>
        private static bool m_bNetworkAdapterNamesSet = false;
        private static List<string> m_networkAdapterNames = new List<string>();

        /// <summary>
        /// The row flag and the name flag are separate: a row can be found while its name fails
        /// formatting, and DoDnsMagic then calls SetCurrentIfRow again.
        /// </summary>
        private static bool m_bCurrentIfRowSet = false;
        private static MIB_IFROW m_currentIfRow = new MIB_IFROW();
        private static bool m_bCurrentIfNameSet = false;
        private static string m_currentIfName;

        [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
        private static extern uint DnsFlushResolverCache();
        
        /// <summary>
        /// Does DNS magic.
        /// </summary>
        /// <param name="dns1">Primary DNS</param>
        /// <param name="dns2">Secondary DNS</param>
        internal static void DoDnsMagic(string dns1, string dns2)
        {
            // Both arguments must be non-null; an empty string means "no server", and with both
            // empty nothing is touched.
            if (dns1.Equals("") && dns2.Equals(""))
            {
                // no DNS, do nothing
            }
            else
            {
                if (!m_bNetworkAdapterNamesSet)
                {
                    SetNetworkAdapterNames();
                }
                if (!m_bCurrentIfRowSet || !m_bCurrentIfNameSet)
                {
                    SetCurrentIfRow();
                }
                // Checked again after the setup calls because they swallow their own exceptions
                // and report success only through these flags.
                if (m_bNetworkAdapterNamesSet && m_bCurrentIfRowSet && m_bCurrentIfNameSet)
                {
                    SetDnsOnInterface(dns1, dns2);

                }
                else
                {
                    // Logs the three flags so it is clear which setup step failed.
                    MbmDbg.Logg(Severity.Warning, Block.API, "ProfileDnsHandler.SetDnsOnInterface", "Can't set DNS: {0},{1},{2}", m_bNetworkAdapterNamesSet, m_bCurrentIfRowSet, m_bCurrentIfNameSet);
                }
            }
        }

        private static void SetDnsOnInterface(string dns1, string dns2)
        {
            try
            {
                string nameServers = string.Empty;
                // Builds the space-separated NameServer value: dns1 "A" and dns2 "B" give "A B";
                // dns1 "" and dns2 "B" give "B".
                if (!dns1.Equals("") && !dns2.Equals(""))
                {
                    nameServers = dns1 + " " + dns2;
                }
                else if (!dns1.Equals(""))
                {
                    nameServers = dns1;
                }
                else if (!dns2.Equals(""))
                {
                    nameServers = dns2;
                }

                MbmDbg.Logg(Severity.Info, Block.API, "ProfileDnsHandler.SetDnsOnInterface", "Setting DNS \"{0}\" on interface \"{1}\"", nameServers, m_currentIfName);
 
                // http://stackoverflow.com/questions/12298417/set-static-dns-server-ip-under-windows-through-c-sharp
                string keyName = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + m_currentIfName;
                RegistryKey regKeyInterface = null;
                regKeyInterface = Registry.LocalMachine.OpenSubKey(keyName, true);
                // Replaces any existing NameServer value on this interface.
                regKeyInterface.SetValue("NameServer", nameServers);
                // Run after the registry write so the DHCP client re-reads the interface settings,
                // and the resolver cache is flushed after that so old lookups are dropped.
                DhcpNotifyConfigChange(null, m_currentIfName, false, 0, 0, 0, 0);
                DnsFlushResolverCache();
            }
            catch (Exception exception)
            {
                // Logged and not rethrown, so DoDnsMagic returns normally even if nothing was
                // written.
                MbmDbg.LogException(exception, Block.API, "ProfileDnsHandler.SetDnsOnInterface", "Exception in SetDnsOnInterface");
            }
        }

        private static void SetNetworkAdapterNames()
        {
            try
            {
                RegistryKey regKey = null;
                // Looks in the native registry view first and falls back to the Wow6432Node view
                // when the key is absent there.
                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WMCore");
                if (regKey == null)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\WMCore");
                }
                // A multi-string value; each entry is trimmed before storing and is either an
                // exact adapter description or a prefix ending in '*', as FindNetworkAdapter
                // expects.
                string[] adapters = (string[])regKey.GetValue("NdisDeviceList");
                for (int i = 0; i < adapters.Length; i++)
                {
                    m_networkAdapterNames.Add(adapters[i].Trim());
                    MbmDbg.Logg(Severity.Info, Block.API, "ProfileDnsHandler.SetNetworkAdapterNames", "Adapter name: {0}", adapters[i]);
                }

                m_bNetworkAdapterNamesSet = true;
            }
            catch (Exception exception)
            {
                MbmDbg.LogException(exception, Block.API, "ProfileDnsHandler.SetNetworkAdapterNames", "Exception in SetNetworkAdapterNames");
            }
        }

        private static void SetCurrentIfRow()
        {
            Int64 BufOutLen = 0;

            try
            {
                // The buffer covers the fixed 128-entry struct; GetInterfaceInfo reports the size
                // it needs in BufOutLen when that is too small.
                BufOutLen = Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
                IntPtr pIpInterfaceInfo = Marshal.AllocHGlobal(new IntPtr(BufOutLen));

                int dwRetVal = GetInterfaceInfo(pIpInterfaceInfo, ref BufOutLen);

                if (dwRetVal == NO_ERROR)
                {
                    IP_INTERFACE_INFO ifInfo = (IP_INTERFACE_INFO)Marshal.PtrToStructure(pIpInterfaceInfo, typeof(IP_INTERFACE_INFO));
                    int currentIfPriority = -1;
                    int bestFitIndex = -1;

                    // The loop is skipped when a row was already chosen on an earlier call, as
                    // happens when only the name step failed before.
                    for (int i = 0; i < ifInfo.NumAdapters && !m_bCurrentIfRowSet; i++)
                    {
                        // The same static row is reused for every query, so after the loop it
                        // holds the last interface queried, not necessarily the best one.
                        m_currentIfRow.Index = ifInfo.Array[i].Index;
                        GetIfEntry(ref m_currentIfRow);

                        // DescrLen counts the terminating null byte, so one is subtracted to leave
                        // just the text.
                        string ifRowDescr = System.Text.Encoding.ASCII.GetString(
                            m_currentIfRow.Descr).Substring(0, (int)m_currentIfRow.DescrLen - 1);

                        bool bPerfectMatch = false;
                        int ifPriority = FindNetworkAdapter(ifRowDescr, ref bPerfectMatch);
                        // The score is the length of the matched list text, so a longer match
                        // wins; on equal scores the earlier interface is kept.
                        if (ifPriority > 0 && ifPriority > currentIfPriority)
                        {
                            bestFitIndex = i;
                            currentIfPriority = ifPriority;
                        }
                        // An exact description match ends the search at once, even if a later
                        // interface could score higher.
                        if (bPerfectMatch)
                        {
                            break;
                        }
                    }

                    if (currentIfPriority > 0)
                    {
                        // Queried again because the loop left the row filled with the last
                        // interface examined.
                        m_currentIfRow.Index = ifInfo.Array[bestFitIndex].Index;
                        GetIfEntry(ref m_currentIfRow);

                        m_bCurrentIfRowSet = true;

                        string ifRowDescr = System.Text.Encoding.ASCII.GetString(
                            m_currentIfRow.Descr).Substring(0, (int)m_currentIfRow.DescrLen - 1);

                        MbmDbg.Logg(Severity.Info, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Network adapter found: {0}", ifRowDescr);
                    }

                    //
                    // format the description, so it can be used in registry path
                    //
                    if (m_bCurrentIfRowSet)
                    {
                        int i = 0;
                        // Keeps the text from the first '{' to the end, e.g. a name "X_{abc}"
                        // becomes "{abc}", matching the key names under Tcpip Interfaces.
                        if (m_currentIfRow.Name.Contains("{"))
                        {
                            i = m_currentIfRow.Name.IndexOf("{");
                            // Requires at least one character after the '{' for the name to count
                            // as valid.
                            if (i < m_currentIfRow.Name.Length - 1)
                            {
                                m_currentIfName = m_currentIfRow.Name.Substring(i, m_currentIfRow.Name.Length - i).Trim();
                                m_bCurrentIfNameSet = true;
                                MbmDbg.Logg(Severity.Info, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Format interface \"{0}\" -> \"{1}\"", m_currentIfRow.Name, m_currentIfName);
                            }
                            else
                            {
                                MbmDbg.Logg(Severity.Warning, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Invalid interface name \"{0}\"", m_currentIfRow.Name);
                            }
                        }
                        else
                        {
                            MbmDbg.Logg(Severity.Warning, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Invalid interface name \"{0}\"", m_currentIfRow.Name);
                        }
                    }
                    else
                    {
                        MbmDbg.Logg(Severity.Warning, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Could not find network adapter");
                    }
                }
                else if (dwRetVal == ERROR_INSUFFICIENT_BUFFER)
                {
                    // BufOutLen now holds the size GetInterfaceInfo asked for, which is what gets
                    // logged.
                    MbmDbg.Logg(Severity.Error, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "GetInterfaceInfo() error ERROR_INSUFFICIENT_BUFFER. Buffersize: {0}", BufOutLen);
                    m_bCurrentIfRowSet = false;
                }
                else
                {
                    MbmDbg.Logg(Severity.Error, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "GetInterfaceInfo() error: {0}.", dwRetVal);
                    m_bCurrentIfRowSet = false;
                }

                // Freed on both success and error return codes.
                Marshal.FreeHGlobal(pIpInterfaceInfo);
            }
            catch (Exception exception)
            {
                MbmDbg.LogException(exception, Block.API, "ProfileDnsHandler.SetCurrentIfRow", "Exception in SetCurrentIfRow");
            }
        }

        /// <summary>
        /// Scores one interface description against the cached adapter list and returns the length
        /// of the matched list text, or -1. E.g. entry "Modem *" and description "Modem Device"
        /// give prefix "Modem" and score 5; an exact match scores the entry's full length and sets
        /// perfectMatch.
        /// </summary>
        private static int FindNetworkAdapter(string ifRowDescr, ref bool perfectMatch)
        {
            int strLength = -1;

            try
            {
                string searchStr = ifRowDescr.Trim();
                string comparisonStr;

                // The first list entry that matches decides the result, since the loop breaks once
                // the score is positive.
                foreach (string networkAdapter in m_networkAdapterNames)
                {
                    if (networkAdapter.Equals(searchStr))
                    {
                        perfectMatch = true;
                        strLength = networkAdapter.Length;
                    }
                    else if (networkAdapter.Contains('*'))
                    {
                        // The text before the '*' is trimmed and used as a prefix.
                        comparisonStr = networkAdapter.Substring(0, networkAdapter.IndexOf('*')).Trim();
                        if (searchStr.StartsWith(comparisonStr))
                        {
                            strLength = comparisonStr.Length;
                        }
                        // 
                        // Check for special characters
                        //
                        else if (comparisonStr.Contains('#') && searchStr.Contains('#'))
                        {
                            comparisonStr = comparisonStr.Substring(0, comparisonStr.IndexOf('#')).Trim();
                            string truncatedSearchStr = searchStr.Substring(0, searchStr.IndexOf('#')).Trim();

                            if (truncatedSearchStr.StartsWith(comparisonStr))
                            {
                                strLength = comparisonStr.Length;
                            }
                        }
                    }
                    if (strLength > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                MbmDbg.LogException(exception, Block.API, "ProfileDnsHandler.FindNetworkAdapter", "Exception in FindNetworkAdapter");
            }
            // Stays -1 when nothing matches or an exception is thrown, which SetCurrentIfRow
            // treats as no match.
            return strLength;
        }
    }
}
