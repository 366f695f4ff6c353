/*
 * Polls the byte counters of one network interface every 2.5 seconds and, when WMCoreCapability is
 * MiniCore, also watches its IPv4 and DNS addresses. Adapter names come from the NdisDeviceList
 * registry value. Until an interface matches one of them, each tick lists interfaces through
 * GetInterfaceInfo and scores their descriptions with FindNetworkAdapter. Once one matches, each
 * tick reads its MIB_IFROW with GetIfEntry, passes the in and out octet counters to the shared
 * StatisticsDataHolder, and raises StatisticsByte. Address changes go out as CoreEvent
 * notifications; resume and stop clear the cached addresses, and resume also clears detection, so
 * both are found and reported again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net;
using Calvalin.MBM.Debug;
using System.Threading;
using Calvalin.MBM.Win7Client.RegistryManagement;
using System.Net.NetworkInformation;
using System.Linq;
using Microsoft.Win32;
using Calvalin.MBM.Common.Helpers;
using Calvalin.MBM.Events.Statistics.DataHolder;

namespace Calvalin.MBM.Events.Statistics
{
    internal class StatisticsBytesThread : StatisticsThread
	{
		#region Public properties

		/// <summary>
		/// Row reused for every GetIfEntry call; its Index selects the interface, so after
		/// detection it keeps the chosen index from tick to tick.
		/// </summary>
		private MIB_IFROW IfRow = new MIB_IFROW();
        /// <summary>
        /// Trimmed NdisDeviceList entries, filled once during Initialize; if the registry read
        /// fails it stays empty and no interface can ever match.
        /// </summary>
        private List<string> networkAdapterName = new List<string>();
        /// <summary>
        /// Raised on the worker thread after each counter read, carrying the data holder's latest
        /// totals and rates.
        /// </summary>
        public event OnStatisticsByte StatisticsByte;
		/// <summary>
		/// Carries the IPAddressChanged and DNSAddressChanged notifications raised by
		/// UpdateIPAddress.
		/// </summary>
		internal event CoreEventhandler CoreEvent;

		#endregion

		#region Constructor.
		/// <summary>
		/// The base constructor calls Initialize before this body runs, so the override below
		/// executes while bytesDataHolder is still null; field initializers such as IfRow and
		/// networkAdapterName have already run, and those are what Initialize uses.
		/// </summary>
		public StatisticsBytesThread(StatisticsDataHolder statDataHolder)
			: base(CalcStatIntervallMs, "StatisticsBytesThread", statDataHolder)
		{
            bytesDataHolder = statDataHolder;            
		}

		/// <summary>
		/// Allocates one unmanaged buffer per native table, sized to the fixed-layout structs
		/// below, then loads adapter names and lets the base register its wait handles and start
		/// the thread. An allocation failure is only logged; if loading names throws, false is
		/// returned before base.Initialize, so the thread is never started.
		/// </summary>
		protected override bool Initialize()
		{
            // Prepare memory to be used by dll functions
            try
            {
                // This size is also the in/out length argument of GetInterfaceInfo, so it has to
                // match the buffer allocated from it.
                structSizeInterfaceInfo = Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
                pResultInterfaceInfo = Marshal.AllocHGlobal(new IntPtr(structSizeInterfaceInfo));

                structSizeIPAddrTable = Marshal.SizeOf(typeof(MIB_IPADDRTABLE));
                pResultIPAddrTable = Marshal.AllocHGlobal(new IntPtr(structSizeIPAddrTable));
            }
            catch (Exception ex)
            {
                MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.Initialize", "Thread: {0} . Exception when allocationg memory.",Name);
            }

            try
            {
                GetNetworkAdapterName();
            }
            catch (Exception ex)
            {
                MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.Initialize", "Thread: {0} . Failed to GetNetworkAdapterName.", Name);
                return false;
            }

			// Start ThreadBase execute function.
			base.Initialize();
			return true;
		}
        #endregion

        #region Help functions.

        /// <summary>
        /// Reads the multi-string NdisDeviceList under HKLM SOFTWARE\WMCore, falling back to the
        /// Wow6432Node path used by the 32-bit registry view. A missing key or value throws inside
        /// the try, is logged, and leaves the list unchanged.
        /// </summary>
        private void GetNetworkAdapterName()
        {
            try
            {
                RegistryKey RegKey = null;

                RegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WMCore");
                if (RegKey == null)
                {
                    RegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\WMCore");
                }
                string[] devList = (string[])RegKey.GetValue("NdisDeviceList");
                for (int i = 0; i < devList.Length; i++)
                {
                    // Entries are trimmed so the exact comparisons in FindNetworkAdapter and
                    // UpdateIPAddress aren't defeated by stray spaces.
                    networkAdapterName.Add(devList[i].Trim());
                    MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.GetNetworkAdapterName", "Adapter name: {0}", devList[i]);
                }
            }
            catch (Exception ex)
            {
                MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.GetNetworkAdapterName", "Thread: {0} . Exception when try to get Network adapter names.", Name);
            }
        }
        
        /// <summary>
        /// Frees the native buffers before the base unhooks its event subscriptions; the base Stop
        /// calls this.
        /// </summary>
        protected override void OnClose()
        {
            FreeHGlobal();
            base.OnClose();
        }

        private void FreeHGlobal()
        {
            // Free allocations.
            try
            {
                Marshal.FreeHGlobal(pResultInterfaceInfo);
                Marshal.FreeHGlobal(pResultIPAddrTable);
            }
            catch (Exception ex)
            {
                MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.FreeHGlobal", "Thread: {0} . Exception in FreeHGlobal.", Name);
            }
        }

        #endregion

        /// <summary>
        /// Calls base.Execute repeatedly until ThreadStopped; an exception escaping it is logged
        /// and ends the loop.
        /// </summary>
        protected override void Execute()
        {
			while (!ThreadStopped)
				try
				{
					base.Execute();
				}
				catch (Exception ex)
				{
					MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.Execute", "Thread: {0} . Exception in Thread Main Loop.", Name);
					break;
				}
        }

		protected override void HandleEvent(WaitHandle waitHandle)
		{
			try
			{
                // After resume the adapter is searched for again and the cached addresses are
                // cleared, so the next MiniCore update reports IP and DNS anew. Polling itself
                // stays off after the sleep event until an API start request arrives.
                if (waitHandle == EnterResumeState)
                {
                    IFDetected = false;

                    lastIPAddress = string.Empty;
                    lastDNSAdress1 = string.Empty;
                    getIpAddressCounter = 0;

                    MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.HandleEvent", "EnterResumeState. IFDetected: false");
                }

				base.HandleEvent(waitHandle);
			}
			catch (Exception ex) { MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.HandleEvent",  "Thread: {0} . Exception in HandleEvent.", Name); }
		}

        protected override void HandleApiEvent(CalculateStatEventEnum eventType)
        {
            // Clearing the cache on stop makes a later start report the current addresses even if
            // they haven't changed.
            if (eventType == CalculateStatEventEnum.StopCalculating)
            {
                lastIPAddress = string.Empty;
                lastDNSAdress1 = string.Empty;
                getIpAddressCounter = 0;
            }

            base.HandleApiEvent(eventType);
        }

		/// <summary>
		/// Runs on the worker thread for each timer tick. With an interface detected it reads
		/// counters and possibly addresses; otherwise it only tries detection and computes no
		/// statistics this tick.
		/// </summary>
		protected override void CalculateStatistics()
		{
			try
			{
				if (IFDetected)
				{
					// get byte statistics
					GetIfEntry(ref IfRow);
					// The raw 32-bit cumulative counters go to the data holder, which derives
					// totals and rates from them.
					UpdateByteStatistics(IfRow.InOctets, IfRow.OutOctets);

					// Get IpAddress
                    if (RegistryManager.WMCoreCapability == WMCoreCaps.MiniCore)
                    {
                        // While either cached address is empty the lookup runs every tick; once
                        // both are known the counter throttles it. Trace: a throttled refresh
                        // resets the counter to 0, the increment makes it 1, ticks with 1 to 59
                        // skip, and at 60 it runs again, so once per 60 ticks, about 150 s at 2500
                        // ms.
                        if (lastIPAddress == null || lastIPAddress == "" || lastDNSAdress1 == null || lastDNSAdress1 == string.Empty)
                        {
                            UpdateIPAddress(IfRow.Index);
                        }
                        else if (getIpAddressCounter % 60 == 0)
                        {
                            UpdateIPAddress(IfRow.Index);
                            getIpAddressCounter = 0;
                        }
                        getIpAddressCounter++;
                    }
				}
				else
				{
					// find Broadband adapter
					int result = GetInterfaceInfo(pResultInterfaceInfo, ref structSizeInterfaceInfo);
					// On success the buffer holds the adapter count followed by up to 128 index
					// and name entries.
					if (result == NO_ERROR) // ok
					{
						IP_INTERFACE_INFO info = (IP_INTERFACE_INFO)Marshal.PtrToStructure(pResultInterfaceInfo, typeof(IP_INTERFACE_INFO));
                        // nameMatchPower holds the best score FindNetworkAdapter has returned so
                        // far and bestMatchIndex the entry that gave it; -1 means nothing matched
                        // yet.
                        int nameMatchPower  = -1;
                        int bestMatchIndex = -1;

                        for (int i = 0; i < info.NumAdapters && !IFDetected; i++)
                        {
                            // Each candidate is read into the shared IfRow only to get its
                            // description; the winner is read again after the loop.
                            IfRow.Index = info.Array[i].Index;
							GetIfEntry(ref IfRow);

                            // DescrLen counts the bytes used in Descr and the last counted byte is
                            // dropped, so a DescrLen of 20 gives 19 characters.
                            string ifRowName = System.Text.Encoding.ASCII.GetString(IfRow.Descr).Substring(0, (int)IfRow.DescrLen - 1);

                            bool perfectMatch = false;
                            int ret = FindNetworkAdapter(ifRowName, out perfectMatch);
                            // Only a strictly higher score replaces the best, so on a tie the
                            // earlier interface wins: scores 9 then 9 keep the first, 9 then 12
                            // switch to the second.
                            if (ret > 0 && ret > nameMatchPower)
                            {
                                bestMatchIndex = i;
                                nameMatchPower = ret;
                            }
                            // An exact name match ends the search at once, even if a later
                            // interface would score a longer length.
                            if (perfectMatch)
                            {
                                break;
                            }
                        }
                        // IfRow still holds the last candidate read, so it is reloaded for the
                        // winner; setting IFDetected sends later ticks straight to counter reads.
                        if (nameMatchPower > 0)
						{
                            IfRow.Index = info.Array[bestMatchIndex].Index;
							GetIfEntry(ref IfRow);
							IFDetected = true;
                            string name = System.Text.Encoding.ASCII.GetString(IfRow.Descr).Substring(0, (int)IfRow.DescrLen - 1);
                            MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.CalculateStatistics", "Network adapter found: {0}", name);
						}
						if (!IFDetected)
						{
                            MbmDbg.Logg(Severity.Error, Block.API, "StatisticsBytesThread.CalculateStatistics", "ERROR. Could not find network adapter!!!!!!!!");
						}
					}
                    else if (result == ERROR_INSUFFICIENT_BUFFER)
                    {
                        MbmDbg.Logg(Severity.Error, Block.API, "StatisticsBytesThread.CalculateStatistics", "GetInterfaceInfo() error ERROR_INSUFFICIENT_BUFFER. Buffersize: {0}", structSizeInterfaceInfo);
                        // The buffer isn't grown; the length argument is reset to the allocated
                        // struct size so the next tick calls with a length matching the buffer.
                        structSizeInterfaceInfo = Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
                    }
					else // Error
					{
                        MbmDbg.Logg(Severity.Error, Block.API, "StatisticsBytesThread.CalculateStatistics", "GetInterfaceInfo() error: {0}.", result);
						IFDetected = false;                            
					}
				}
			}
			catch (Exception ex)
			{
				MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.CalculateStatistics", "Thread: {0} . Exception in CalculateStatistics.", Name);
			}
		}

        /// <summary>
        /// Scores one interface description against the configured names, returning -1 for no match
        /// or the length of the matched name part. Entries are tried in list order and the first
        /// giving a positive length decides. An exact match sets perfektMatch and scores the full
        /// length. A name with '*' matches by prefix: "Foo Modem #5*" becomes "Foo Modem #5"; if
        /// the description doesn't start with that and both contain '#', both are cut before '#',
        /// so "Foo Modem #7" scores 9.
        /// </summary>
        private int FindNetworkAdapter(string ifRowDescr, out bool perfektMatch)
        {
            perfektMatch = false;
            int length = -1;

            string name2 = ifRowDescr.Trim();
            string name1;

            foreach (string devName in networkAdapterName)
            {
                if (devName.Equals(name2))
                {
                    perfektMatch = true;
                    length = devName.Length;
                }
                else if (devName.Contains('*'))
                {
                    name1 = devName.Substring(0, devName.IndexOf('*')).Trim();
                    if (name2.StartsWith(name1))
                    {
                        length = name1.Length;
                    }
                    else if (name1.Contains('#') && name2.Contains('#'))
                    {
                        name1 = name1.Substring(0, name1.IndexOf('#')).Trim();
                        // name2 is known to contain '#' in this branch, so IndexOf can't return -1
                        // here.
                        string truncatedName2 = name2.Substring(0, name2.IndexOf('#')).Trim();
                        if (truncatedName2.StartsWith(name1))
                        {
                            length = name1.Length;
                        }
                    }
                }

                // A later list entry never replaces an earlier match, even a longer one.
                if (length > 0)
                {
                    break;
                }
            }

            return length;
        }

        #region IP functiond and structures

        // GetInterfaceInfo
		[StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Unicode)]
		private struct IP_ADAPTER_INDEX_MAP
		{
			/// <summary>
			/// Interface index as passed to GetIfEntry and compared with MIB_IPADDRROW.Index.
			/// </summary>
			public uint Index;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_NAME)]
			public string Name;
		}

		/* Structure used by GetInterfaceInfo */
		[StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Unicode)]
		private struct IP_INTERFACE_INFO
		{
			public uint NumAdapters;
			/// <summary>
			/// The array is laid out with a fixed 128 entries, so one buffer of Marshal.SizeOf
			/// bytes holds up to 128 adapters; NumAdapters says how many are filled.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = HARDCODED_ARRAY_SIZE)]
			public IP_ADAPTER_INDEX_MAP[] Array;
		};

		[DllImport(@"iphlpapi.dll", SetLastError = false)]
		internal static extern int GetInterfaceInfo(IntPtr pIfTable, ref Int64 pBufOutLen);

		/// <summary>
		/// Fills the row in place for the interface named by its Index field.
		/// </summary>
		[DllImport(@"iphlpapi.dll", SetLastError = false)]
		private static extern int GetIfEntry(ref MIB_IFROW pIfRow);
		
		[DllImport(@"iphlpapi.dll", SetLastError = false)]
		internal static extern int GetIpAddrTable(IntPtr pIpAddrTable, ref Int64 pSize, bool Order);

		[DllImport(@"iphlpapi.dll", SetLastError = false)]
		internal static extern int GetAdaptersAddresses(IntPtr pFixedInfo, ref UInt32 pBufOutLen);


		/// <summary>
		/// Field order and fixed-length inline string and arrays follow the native interface row,
		/// so GetIfEntry can fill it directly.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Unicode)]
		private struct MIB_IFROW
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_INTERFACE_NAME_LEN)]
			public string Name;	// WCHAR Name[MAX_INTERFACE_NAME_LEN];
			public UInt32 Index;
			public UInt32 Type;
			public UInt32 Mtu;
			public UInt32 Speed;
			public UInt32 PhysAddrLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_PHYSADDR)]
			public byte[] PhysAddr; // BYTE PhysAddr[MAXLEN_PHYSADDR]; 
			public UInt32 AdminStatus;
			public UInt32 OperStatus;
			public UInt32 LastChange;
			/// <summary>
			/// 32-bit cumulative byte counters, passed unchanged to UpdateByteStatistics together
			/// with OutOctets.
			/// </summary>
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
			/// <summary>
			/// Number of valid bytes in Descr, used to cut the description string.
			/// </summary>
			public UInt32 DescrLen;	// DWORD dwDescrLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_IFDESCR)]
			public byte[] Descr; // BYTE Descr[MAXLEN_IFDESCR];
		};

		[StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Unicode)]
		private struct MIB_IPADDRROW
		{
			/// <summary>
			/// IPv4 address as a raw 32-bit value, handed directly to the IPAddress constructor in
			/// UpdateIPAddress.
			/// </summary>
			public UInt32 Addr;
			public UInt32 Index;
			public UInt32 Mask;
			public UInt32 BCastAddr;
			public UInt32 ReasmSize;
			public UInt16 Unused1;
			public UInt16 Type;
		}
		[StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Unicode)]
		private struct MIB_IPADDRTABLE
		{
			public UInt32 NumEntries;
			/// <summary>
			/// Fixed at 128 rows like IP_INTERFACE_INFO; only the first NumEntries are read.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = HARDCODED_ARRAY_SIZE)]
			public MIB_IPADDRROW[] Table;
		}

		#endregion

		#region Private data
		private const int ERROR_INSUFFICIENT_BUFFER = 122;
		private const int MAX_ADAPTER_NAME = 128;
		private const int MAX_INTERFACE_NAME_LEN = 256;
		private const int MAXLEN_IFDESCR = 256;
		private const int MAXLEN_PHYSADDR = 8;
		private const int NO_ERROR = 0;

        /// <summary>
        /// False until an interface is matched; cleared on resume so detection runs again.
        /// </summary>
        private bool IFDetected;
        /// <summary>
        /// Timer interval given to the base; 60 ticks of it make the roughly 150 s address refresh
        /// period.
        /// </summary>
        private const long CalcStatIntervallMs = 2500;

        /// <summary>
        /// In/out length argument for GetInterfaceInfo, kept equal to the size of
        /// pResultInterfaceInfo.
        /// </summary>
        private long structSizeInterfaceInfo;
        private IntPtr pResultInterfaceInfo;

        /// <summary>
        /// In/out length argument for GetIpAddrTable, kept equal to the size of pResultIPAddrTable.
        /// </summary>
        private long structSizeIPAddrTable;
        private IntPtr pResultIPAddrTable;

        private const int HARDCODED_ARRAY_SIZE = 128;
		#endregion

        #region Statistics data and events.

        private StatisticsDataHolder bytesDataHolder;
        internal delegate void OnStatisticsByte(ConnectionStatisticsEventArgs args);

        /// <summary>
        /// Counts ticks between address refreshes; reset on resume, on stop, and after each
        /// throttled refresh.
        /// </summary>
        private int getIpAddressCounter;
        /// <summary>
        /// Last reported values; empty or null forces a lookup every tick, and a different value
        /// triggers a CoreEvent.
        /// </summary>
        private string lastIPAddress;
        private string lastDNSAdress1;
		#endregion

		#region Public functions

		/// <summary>
		/// Hands the raw counters to the shared data holder, then raises StatisticsByte with its
		/// updated totals, rates and accumulated figures; the last argument is always 0 here.
		/// </summary>
		public void UpdateByteStatistics(uint InOctets, uint OutOctets)
		{
			bytesDataHolder.CalculateByteStatistics(InOctets, OutOctets);

			if (StatisticsByte != null)
			{
				StatisticsByte(new ConnectionStatisticsEventArgs(bytesDataHolder.TxBytes, bytesDataHolder.RxBytes, bytesDataHolder.TxRate, bytesDataHolder.RxRate, bytesDataHolder.Milliseconds, bytesDataHolder.AccumulateTxBytes, bytesDataHolder.AccumulateRxBytes, bytesDataHolder.AccumulateTime, 0));
			}
		}

		#endregion

		#region Private help functions

		/// <summary>
		/// Finds the first IPv4 table row whose Index equals the detected interface and raises
		/// IPAddressChanged only when its text differs from the cached one. It then scans system
		/// interfaces for the configured adapter names to report DNS changes. Both parts run on
		/// each call; an exception is logged and ends the call.
		/// </summary>
		private void UpdateIPAddress(uint InterfaceIndex)
		{
			try
			{
				int result = GetIpAddrTable(pResultIPAddrTable, ref structSizeIPAddrTable, false);
				if (result == 0)
				{
					MIB_IPADDRTABLE row = (MIB_IPADDRTABLE)Marshal.PtrToStructure(pResultIPAddrTable, typeof(MIB_IPADDRTABLE));
					for (int i = 0; i < row.NumEntries; i++)
					{
						if (row.Table[i].Index == InterfaceIndex)
						{
							IPAddress ipV4 = new IPAddress(row.Table[i].Addr);
							string ipString = ipV4.ToString();
							if (ipString != lastIPAddress)
							{
								MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.UpdateIpAddress", "NewIP = {0}, LastIP = {1}", ipString, lastIPAddress); 
								lastIPAddress = ipString;
								if (CoreEvent != null)
								{
									CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPAddressChanged, ipString)));
								}
							}
							break;
						}
					}
				}
				else
				{
					MbmDbg.Logg(Severity.Error, Block.API, "StatisticsBytesThread.UpdateIPAdress", "GetIpAddrTable() error: {0}.", result);
					// The buffer isn't reallocated, so the length argument is reset to its
					// allocated size.
					structSizeIPAddrTable = Marshal.SizeOf(typeof(MIB_IPADDRTABLE));
				}
				
				// Get DNS adresses
				NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
				// The inner breaks leave only the name loop, so later interfaces are still checked
				// and can also report.
				foreach (NetworkInterface N in interfaces)
				{
                    foreach (string devName in networkAdapterName)
                    {
                        if (N.Description.Equals(devName))
						{
							IPInterfaceProperties ADAPTER_IP_PROPERTIES = N.GetIPProperties();
							IPAddressCollection DNSAddresses = ADAPTER_IP_PROPERTIES.DnsAddresses;
							MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.CalculateStatistics", "DNS: ", DNSAddresses.ToString());
							// Exact description match: the DNS addresses are reported when the first
							// one changes. The loop exits for this interface.
							if (DNSAddresses.Count > 0 && DNSAddresses[0].ToString() != lastDNSAdress1)
							{
								lastDNSAdress1 = DNSAddresses[0].ToString();
								// The event payload always has two slots; the second is empty when
								// only one DNS server is listed.
								string[] addresses = new string[2] { lastDNSAdress1, DNSAddresses.Count > 1 ? DNSAddresses[1].ToString() : string.Empty };
								if (CoreEvent != null)
								{
									CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.DNSAddressChanged, addresses)));
								}
							}
							break;
						}
                        else
                        {
                            // Without an exact match the name is cut before '*' and then, if
                            // present, before '#', the second cut winning: "Foo Modem #5*" gives
                            // "Foo Modem", which must equal the description exactly. A name with
                            // neither mark leaves an empty string.
                            string name1 = "";
                            if (devName.Contains('*'))
                            {
                                name1 = devName.Substring(0, devName.IndexOf('*')).Trim();
                            }
                            if (devName.Contains('#'))
                            {
                                name1 = devName.Substring(0, devName.IndexOf('#')).Trim();
                            }

                            if (N.Description.Equals(name1))
                            {
                                IPInterfaceProperties ADAPTER_IP_PROPERTIES = N.GetIPProperties();
                                if(ADAPTER_IP_PROPERTIES.DnsAddresses.Count <= 0)
                                {
                                    MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.UpdateIpAddress", "No DNS adresses available, DNSAddresses.Count = {0}", ADAPTER_IP_PROPERTIES.DnsAddresses.Count);
                                }             
						        // Same rule as the exact-match branch: report only when the first
						        // DNS server differs from the cached one.
						        if(ADAPTER_IP_PROPERTIES.DnsAddresses.Count > 0)
						        {

							        string DNSAdress1 = ADAPTER_IP_PROPERTIES.DnsAddresses[0].ToString(); 
							        if(DNSAdress1 != lastDNSAdress1)
							        {
								        MbmDbg.Logg(Severity.Info, Block.API, "StatisticsBytesThread.UpdateIpAddress", "NewDNS1 = {0}, LastDNS1 = {1}", DNSAdress1, lastDNSAdress1);
								        lastDNSAdress1 = DNSAdress1;

								        string[] addresses = new string[2] {string.Empty, string.Empty};
								        addresses[0] = DNSAdress1;
								        if(ADAPTER_IP_PROPERTIES.DnsAddresses.Count > 1)
									        addresses[1] = ADAPTER_IP_PROPERTIES.DnsAddresses[1].ToString();

								        if (CoreEvent != null)
								        {
									        CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.DNSAddressChanged, addresses)));
								        }
							        }
						        }
						        // Stops checking names for this interface once a cut name matched,
						        // whether or not DNS addresses were present.
						        break;
                            }
						}
					}
				}
			}
			catch (Exception ex)
			{
				MbmDbg.LogException(ex, Block.API, "StatisticsBytesThread.UpdateIPAddress", "Thread: {0} . Exception in UpdateIPAddress.", Name);
			}
		}

		#endregion
	}
}
