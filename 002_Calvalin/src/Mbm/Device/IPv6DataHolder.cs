/*
 * Keeps one process-wide set of IPv6 address strings: a current IP address, two DNS addresses and
 * two last-known DNS addresses. The private constructor and the Instance property make every
 * caller share one object, created lazily on first access. The properties and SetDNSAddress only
 * store values, the getter methods copy them out, and ResetAddresses returns all five to empty
 * strings.
 */
using System;

namespace Calvalin.Mbm.Device
{
    /// <summary>
    /// Singleton holding the IPv6 address settings.
    /// </summary>
    internal class IPv6DataHolder
    {
        /// <summary>
        /// All five fields start as empty strings, so reads give "" rather than null until a caller
        /// stores null.
        /// </summary>
        private string iPv6IPAddress = "";
        private string iPv6DnsAddress1 = "";
        private string iPv6DnsAddress2 = "";
        private string iPv6lastDNSAddress1 = "";
        private string iPv6lastDNSAddress2 = "";

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        private IPv6DataHolder()
        {
        }

        public string IPv6IPAddress
        {
            get
            {
                return iPv6IPAddress;
            }
            set
            {
                iPv6IPAddress = value;
            }
        }
        public string IPv6DnsAddress1
        {
            get
            {
                return iPv6DnsAddress1;
            }
            set
            {
                iPv6DnsAddress1 = value;
            }
        }
        public string IPv6DnsAddress2
        {
            get
            {
                return iPv6DnsAddress2;
            }
            set
            {
                iPv6DnsAddress2 = value;
            }
        }
        public string IPv6lastDNSAddress1
        {
            get
            {
                return iPv6lastDNSAddress1;
            }
            set
            {
                iPv6lastDNSAddress1 = value;
            }
        }
        public string IPv6lastDNSAddress2
        {
            get
            {
                return iPv6lastDNSAddress2;
            }
            set
            {
                iPv6lastDNSAddress2 = value;
            }
        }
        private static readonly object padlock = new object();

        private static IPv6DataHolder instance = null;

        public static IPv6DataHolder Instance
        {
            get
            {
                // Checking for null inside the lock keeps two threads from each creating an
                // instance on their first access.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new IPv6DataHolder();
                    }
                    return instance;
                }
            }
        }
        /// <summary>
        /// A null address, which only a setter can store, comes back as string.Empty; any other
        /// value is returned unchanged.
        /// </summary>
        public string GetIPAddress(ref int err)
        {
            if (iPv6IPAddress == null)
            {
                return string.Empty;
            }
            return iPv6IPAddress;
        }
        /// <summary>
        /// Copies the current DNS pair into the caller's variables; the result is always 0.
        /// </summary>
        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            dns1 = iPv6DnsAddress1;
            dns2 = iPv6DnsAddress2;
            return 0;
        }
        /// <summary>
        /// Overwrites only the current DNS pair and leaves the last-known pair as it is; the result
        /// is always 0.
        /// </summary>
        public int SetDNSAddress(string dns1, string dns2)
        {
            iPv6DnsAddress1 = dns1;
            iPv6DnsAddress2 = dns2;
            return 0;
        }

        /// <summary>
        /// Method that resets the IP settings.
        /// </summary>
        public void ResetAddresses()
        {                        
            iPv6IPAddress = String.Empty;
            iPv6DnsAddress1 = String.Empty;
            iPv6DnsAddress2 = String.Empty;
            iPv6lastDNSAddress1 = String.Empty;
            iPv6lastDNSAddress2 = String.Empty;
        }        
    }
}
