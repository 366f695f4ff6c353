/*
 * Polls the byte counters of one network adapter and publishes traffic figures and IPv4, DNS and
 * IPv6 address changes. Initialize reads the wanted adapter names from the registry and allocates
 * two fixed-size unmanaged buffers. The IP Helper calls reuse those buffers until OnClose frees
 * them. While IFDetected is false, each CalculateStatistics call searches the interface list for
 * the adapter whose description best matches a registry name. Once an adapter is chosen, each call
 * instead feeds that row's octet counters to the shared StatisticsDataHolder, raises
 * StatisticsByte and refreshes the addresses under two call counters. Resume and StopCalculating
 * clear the remembered addresses so they are fetched and reported again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Calvalin.Mbm.Connection;
using Calvalin.Mbm.Debug;
using Calvalin.MBM;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using Calvalin.Mbm.MbmSystem;

namespace Calvalin.Mbm.MbmThreadening {
	// Update statistics at intervall
	internal class StatisticsBytesThread : StatisticsThread {
		/// <summary>
		/// Interval in milliseconds handed to the StatisticsThread base constructor.
		/// </summary>
		private const long CalcStatIntervallMs = 2500;		// Milliseconds
		private const char cPercentageSign = '%';

		internal delegate void OnStatisticsByte(ConnectionStatisticsEventArgs args);
		public event OnStatisticsByte StatisticsByte;

		internal event CoreEventhandler CoreEvent;

		/// <summary>
		/// True once an adapter row has been chosen; while false, CalculateStatistics searches for
		/// the adapter instead of reading counters. It is cleared on EnterResumeState and after a
		/// GetInterfaceInfo error other than ERROR_INSUFFICIENT_BUFFER.
		/// </summary>
		private bool IFDetected;
		/// <summary>
		/// These structs are marshaled straight from iphlpapi memory, so field order, types and
		/// SizeConst values must match the native layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct IP_ADAPTER_INDEX_MAP {
			public uint Index;     
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string Name;
		};

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct IP_INTERFACE_INFO {
			public uint NumAdapters;  
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
			public IP_ADAPTER_INDEX_MAP[] Array;
		};

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct MIB_IFROW {
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string Name;      
			public uint Index;       
			public uint Type;      
			public uint Mtu;      
			public uint Speed;        
			public uint PhysAddrLen;       
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] PhysAddr;      
			public uint AdminStatus;       
			public uint OperStatus;        
			public uint LastChange;        
			/// <summary>
			/// InOctets and OutOctets are the 32-bit received and sent byte counters passed to
			/// UpdateByteStatistics.
			/// </summary>
			public uint InOctets;      
			public uint InUcastPkts;       
			public uint InNUcastPkts;      
			public uint InDiscards;        
			public uint InErrors;      
			public uint InUnknownProtos;      
			public uint OutOctets;     
			public uint OutUcastPkts;      
			public uint OutNUcastPkts;     
			public uint OutDiscards;       
			public uint OutErrors;        
			public uint OutQLen;      
			/// <summary>
			/// DescrLen counts the used bytes of Descr; the description is read as its first
			/// DescrLen - 1 bytes.
			/// </summary>
			public uint DescrLen;        
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public byte[] Descr;
		};

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		private struct MIB_IPADDRROW {
			public uint Addr;       // The IP address on this entry
			public uint Index;      // The index of the local interface
			public uint Mask;  // The subnet mask for this IP address
			public uint BCastAddr;  // The broadcast address
			public uint ReasmSize;  // The size of the largest reassembled datagram that this interface will accept
			public ushort Unused1;
			public ushort Type;     // The type of IP address
		};

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		private struct MIB_IPADDRTABLE {
			public uint NumEntries; // number of entries in the table
			// the values in the array represent nuber of addresses (<= 128)
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=128)]
			public MIB_IPADDRROW[] Table;
		};

		/// <summary>
		/// The native call writes the adapter index map into pIfTable and may overwrite pBufOutLen
		/// with the size it needs.
		/// </summary>
		[DllImport("iphlpapi.dll", EntryPoint="GetInterfaceInfo")]
		internal static extern int GetInterfaceInfo(IntPtr pIfTable, ref long pBufOutLen);
		[DllImport("iphlpapi.dll", EntryPoint="GetIfEntry")]
		private static extern int GetIfEntry(ref MIB_IFROW pIfRow);

		[DllImport("Iphlpapi.dll", EntryPoint="GetIpAddrTable")]
		internal static extern int GetIpAddrTable(IntPtr pIpAddrTable, ref long pSize, bool Order);

		[DllImport("Iphlpapi.dll", EntryPoint="GetAdaptersAddresses")]
		internal static extern int GetAdaptersAddresses(IntPtr pFixedInfo, ref uint pBufOutLen);

		/// <summary>
		/// Reused across calls: its Index selects the interface on every GetIfEntry, so after
		/// detection it keeps pointing at the chosen adapter.
		/// </summary>
		private MIB_IFROW IfRow = new MIB_IFROW();
		/// <summary>
		/// Sizes passed by ref to the native calls. They may come back holding a required size and
		/// are reset to the struct size after errors, because the buffers are never reallocated.
		/// </summary>
		private long structSizeInterfaceInfo;
		private IntPtr pResultInterfaceInfo;
		private long structSizeIPAddrTable;
		private IntPtr pResultIPAddrTable;
		
		private StatisticsDataHolder bytesDataHolder;

		/// <summary>
		/// Trimmed registry entries, which may end in a '*' wildcard or carry '#'. They are used
		/// both for adapter detection and for the DNS lookup.
		/// </summary>
		private List<string> networkAdapterName = new List<string>();
		private const int ERROR_INSUFFICIENT_BUFFER = 122;
		private const int MAXLEN_PHYSADDR = 8;
		private const int MAX_ADAPTER_NAME = 128;
		private const int MAX_INTERFACE_NAME_LEN = 256;
		private const int MAXLEN_IFDESCR = 256;
		private const int NO_ERROR = 0;
		private const int HARDCODED_ARRAY_SIZE = 128;

		/// <summary>
		/// Keeps its own reference to the holder so raw counters can be fed in and the computed
		/// values read back for events.
		/// </summary>
		public StatisticsBytesThread(StatisticsDataHolder statDataHolder)
			: base(CalcStatIntervallMs, "StatisticsBytesThread", statDataHolder) {
			bytesDataHolder = statDataHolder;
		}

		/// <summary>
		/// An allocation failure is only logged and start-up continues. A failure escaping the
		/// adapter-name lookup returns false before base.Initialize runs.
		/// </summary>
		protected override bool Initialize() {
			try {
				structSizeInterfaceInfo = Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
				pResultInterfaceInfo = Marshal.AllocHGlobal(new IntPtr(structSizeInterfaceInfo));
				
				structSizeIPAddrTable = Marshal.SizeOf(typeof(MIB_IPADDRTABLE));
				pResultIPAddrTable = Marshal.AllocHGlobal(new IntPtr(structSizeIPAddrTable));
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception when allocationg memory.", Name);
			}

			try {
				GetNetworkAdapterName();
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Failed to GetNetworkAdapterName.", Name);
				return false;
			}

        	base.Initialize();

			return true;
		}

		// Get network adapter names from registry
		private void GetNetworkAdapterName() {
			try {
				RegistryKey rk = null;
				// The 32-bit view under Wow6432Node is tried when the native key is absent.
				rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WMCore");
				if (rk == null)
				{
					rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\WMCore");
				}

				// NdisDeviceList is read as a multi-string. If the key or value is missing, the
				// exception is logged below and the list stays empty, so no adapter can match.
				string[] nic_list = (string[])rk.GetValue("NdisDeviceList");
				for (int i = 0; i < nic_list.Length; i++) {
					networkAdapterName.Add(nic_list[i].Trim());
					MbmFramework.Debug.Log(Severity.Informational, "Adapter name: {0}", nic_list[i]);
				}
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception when try to get Network adapter names.", Name);
			}
		}

		/// <summary>
		/// Both buffers are freed before base cleanup, so no native call may use the pointers after
		/// this.
		/// </summary>
		protected override void OnClose() {
			// Free
			FreeHGlobal();

			base.OnClose();
		}

		// DeAllocate global memory
		private void FreeHGlobal() {
			try {
				Marshal.FreeHGlobal(pResultInterfaceInfo);
				Marshal.FreeHGlobal(pResultIPAddrTable);
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in FreeHGlobal.", Name);
			}
		}

	    /// <summary>
	    /// Keeps re-entering the base loop until ThreadStopped is set; an exception escaping
	    /// base.Execute is logged and ends the loop.
	    /// </summary>
	    protected override void Execute() {
	        while (!ThreadStopped) {
	            try {
                    base.Execute();
				} catch (Exception e) {
					MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in Thread Main Loop.", Name);
				    break;
				}
	        }
	    }

		protected override void HandleEvent(WaitHandle waitHandle) {
			try {
				// After resume, clearing IFDetected makes the next CalculateStatistics search the
				// adapters again, and clearing the addresses makes it fetch them again.
				if (waitHandle == EnterResumeState) {
					IFDetected = false;
					ResetIPAddresses();
					MbmFramework.Debug.Log(Severity.Informational, "EnterResumeState. IFDetected: false");
				}

				base.HandleEvent(waitHandle);
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in HandleEvent.", Name);
			}
		}

		protected override void HandleApiEvent(CalculateStatEventEnum eventType) {
			// Clearing the remembered addresses means the next session reports whatever addresses
			// it finds as changes.
			if (eventType == CalculateStatEventEnum.StopCalculating) {
				ResetIPAddresses();
			}

			base.HandleApiEvent(eventType);
		}

		/// <summary>
		/// Each call either reads counters for the detected adapter or runs detection, never both.
		/// </summary>
		protected override void CalculateStatistics() {
			try {
				if (IFDetected) {
					// Refreshes IfRow in place for the Index chosen during detection.
					GetIfEntry(ref IfRow);
					UpdateByteStatistics(IfRow.InOctets, IfRow.OutOctets);
                    
					// To get IP address and DNS address we must have the same condition as in void UpdateIPAddress()
                    if (MbmFramework.Registry.WMCoreCapability != WMCoreCaps.Uhip)
				    {
						// While the IPv4 or DNS address is unknown, the lookup runs on every call.
						// After that it runs on every 60th call: the counter is 1 after an update
						// and reaches 60 again 59 calls later.
						if (lastIPAddress == null || lastIPAddress == "" || lastDNSAdress1 == null || lastDNSAdress1 == String.Empty) {
				            UpdateIPAddress(IfRow.Index);
				        } else {
				            if (getIpAddressCounter % 60 == 0) {
				                UpdateIPAddress(IfRow.Index);
				                getIpAddressCounter = 0;
				            }
				        }
				        getIpAddressCounter++;

				        if (getIPv6IpAddressCounter > -1) {
				            if (lastIPv6IPAddress == null || lastIPv6IPAddress == "") {
				                UpdateIPv6Properties();
                                // Don't bother keep tring to get IPv6-address, you already get ipv4-address.
                                if (getIPv6IpAddressCounter == 10)
                                {
                                    // Stop tring to get IPv6-address.
                                    getIPv6IpAddressCounter = -1;
                                }
				            } else {
				                // Once an IPv6 address is known, it is refreshed on every 60th
				                // call, as for IPv4.
				                if (getIPv6IpAddressCounter % 60 == 0) {
				                    UpdateIPv6Properties();
				                    getIPv6IpAddressCounter = 0;
				                }
				            }
				            getIPv6IpAddressCounter++;
				        }
				    }
				} else {
					// Detection path: lists all adapters and scores each description against the
					// registry names.
					int rc = GetInterfaceInfo(pResultInterfaceInfo, ref structSizeInterfaceInfo);
					if (rc == NO_ERROR) {
						IP_INTERFACE_INFO InterfaceInfo = (IP_INTERFACE_INFO)Marshal.PtrToStructure(pResultInterfaceInfo, typeof(IP_INTERFACE_INFO));
						// nicNameLen holds the longest matched name length so far. Only a strictly
						// longer match replaces the best, so ties keep the earlier adapter.
						int nicNameLen = -1;
						int bestMatchIndex = -1;
						for (int i = 0; i < InterfaceInfo.NumAdapters && !IFDetected; ++i) {
							// Setting Index before GetIfEntry selects which interface row comes
							// back.
							IfRow.Index = InterfaceInfo.Array[i].Index;
							GetIfEntry(ref IfRow);

							// Decodes Descr as ASCII and keeps its first DescrLen - 1 characters.
							string adapterDescr = System.Text.Encoding.ASCII.GetString(IfRow.Descr).Substring(0, (int)IfRow.DescrLen - 1);
							bool perfektMatch = false;
							int tmpLen = FindNetworkAdapter(adapterDescr, ref perfektMatch);
							if (tmpLen > 0) {
								if (tmpLen > nicNameLen) {
									bestMatchIndex = i;
									nicNameLen = tmpLen;
									// Stored for UpdateIPv6Properties, which finds the managed
									// interface by this trimmed description.
									mbmbModuleName = adapterDescr.Trim();
								}
							}

							// An exact name match ends the search at once; wildcard matches keep
							// scanning for a longer one.
							if (perfektMatch) {
								break;
							}
						}

						if (nicNameLen > 0) {
							// get ifrow data for active network adapter
							IfRow.Index = InterfaceInfo.Array[bestMatchIndex].Index;
							GetIfEntry(ref IfRow);
							
							IFDetected = true;
							string s = System.Text.Encoding.ASCII.GetString(IfRow.Descr).Substring(0, (int)IfRow.DescrLen - 1);
							MbmFramework.Debug.Log(Severity.Informational, "Network adapter found: {0}", s);
						}

						if (!IFDetected) {
							MbmFramework.Debug.Log(Severity.Error, "ERROR. Could not find network adapter!!!!!!!!");
						}
					} else if (rc == ERROR_INSUFFICIENT_BUFFER) {
						MbmFramework.Debug.Log(Severity.Error, "GetInterfaceInfo() error ERROR_INSUFFICIENT_BUFFER. Buffersize: {0}", structSizeInterfaceInfo);
						// The buffer is not grown. The requested size is only logged, then the
						// size is put back to the allocated size so the next call does not claim
						// more room than pResultInterfaceInfo has.
						structSizeInterfaceInfo = Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
					} else {
						MbmFramework.Debug.Log(Severity.Error, "GetInterfaceInfo() error: {0}.", rc);
						IFDetected = false;
					}
				}
            } catch (Exception e) {
            	MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in CalculateStatistics.", Name);
			}
		}

		// Find length of the network adapter name which match the specified adapter
		// "PerfectMatch" is true if a exactly matching network adapter is found
		// return value is length of adapter name from registry
		private int FindNetworkAdapter(string ifRowDescr, ref bool perfektMatch) {
			// Stays -1 when no entry matches.
			int retLenMatch = -1;
            
			// remove whitespace from adapter descr
			string ifRowDescr_noWhitespace = ifRowDescr.Trim();
			
            // Stops at the first entry that gives a length above zero, so entry order decides the
            // result. Example: entry "Abc #2*" against description "Abc Modem #3": "Abc #2" is not
            // a prefix, so both are cut at '#', and "Abc Modem" starts with "Abc", giving 3.
            foreach (string s in networkAdapterName) {
				if (s.Equals(ifRowDescr_noWhitespace)) {
					perfektMatch = true;
					retLenMatch = s.Length;
				} else if (s.Contains('*')) {
					// The text before '*' must prefix the description: entry "Abc Net*" against
					// "Abc Net Adapter" gives 7.
					string s1 = s.Substring(0, s.IndexOf('*')).Trim();
					if (ifRowDescr_noWhitespace.StartsWith(s1)) {
						retLenMatch = s1.Length;
					} else if (s1.Contains('#') && ifRowDescr_noWhitespace.Contains('#')) {
						s1 = s1.Substring(0, s1.IndexOf('#')).Trim();
						string s3 = ifRowDescr_noWhitespace.Substring(0, ifRowDescr_noWhitespace.IndexOf('#')).Trim();
						if (s3.StartsWith(s1)) {
							retLenMatch = s1.Length;
						}
					}
				}

				if (retLenMatch > 0) {
					break;
				}
			}

			return retLenMatch;
		}

		public void UpdateByteStatistics(uint InOctets, uint OutOctets) {
            // The holder turns the raw counters into totals and rates. The event then carries its
            // current values, with 0 as the last argument.
            bytesDataHolder.CalculateByteStatistics(InOctets, OutOctets);
            
            if (StatisticsByte != null)
            {
                StatisticsByte(new ConnectionStatisticsEventArgs(bytesDataHolder.TxBytes, bytesDataHolder.RxBytes, bytesDataHolder.TxRate, 
                    bytesDataHolder.RxRate, bytesDataHolder.Milliseconds, bytesDataHolder.AccumulateTxBytes, 
                    bytesDataHolder.AccumulateRxBytes, bytesDataHolder.AccumulateTime, 0));
            }
		}

		/// <summary>
		/// Last reported values; a difference from them triggers a CoreEvent. Empty forces a lookup
		/// on the next pass.
		/// </summary>
		private string lastIPAddress;
		private string lastDNSAdress1;
		private string lastIPv6IPAddress = "";
		private string lastIPv6DnsAddress = "";
		/// <summary>
		/// Throttling counters for the IPv4 and IPv6 lookups, reset to 0 by ResetIPAddresses.
		/// </summary>
		private int getIpAddressCounter;
		private int getIPv6IpAddressCounter;

		/// <summary>
		/// Two independent steps. The IPv4 address comes from the native address table for
		/// InterfaceIndex, and the IPv4 DNS servers come from managed interfaces matched by
		/// registry name.
		/// </summary>
		private void UpdateIPAddress(uint InterfaceIndex) {
			try {
				int rc = GetIpAddrTable(pResultIPAddrTable, ref structSizeIPAddrTable, false);
				if (rc == NO_ERROR) {
					MIB_IPADDRTABLE ipInfoTable = (MIB_IPADDRTABLE)Marshal.PtrToStructure(pResultIPAddrTable, typeof(MIB_IPADDRTABLE));
					// Only the first row for the interface is used; the loop breaks after it
					// whether or not it is IPv4.
					for (int i = 0; i < ipInfoTable.NumEntries; ++i) {
                        if (ipInfoTable.Table[i].Index == InterfaceIndex) {
							var mbmAdapterIP = new IPAddress(ipInfoTable.Table[i].Addr);
							string s = mbmAdapterIP.ToString();

						    if (mbmAdapterIP.AddressFamily == AddressFamily.InterNetwork) {
						        // An event is raised only when the text differs from the last
						        // reported address.
						        if (s != lastIPAddress) {
						            MbmFramework.Debug.Log(Severity.Informational, "NewIP = {0}, LastIP = {1}", s, lastIPAddress);
						            lastIPAddress = s;
						            if (CoreEvent != null)
						            {
									    // event to invoke changePublicApi(IP)
										CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.IPAddressChanged, s)));
								    }
						        }
						    }
                            break;
						}
					}
				} else {
					MbmFramework.Debug.Log(Severity.Error, "GetIpAddrTable() error: {0}.", rc);
					// The call may have overwritten the size with what it needs, while the buffer
					// keeps its original size.
					structSizeIPAddrTable = Marshal.SizeOf(typeof(MIB_IPADDRTABLE));
				}				
                
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach(NetworkInterface networkInterface in networkInterfaces)
                {
                    foreach (string s in networkAdapterName)
                    {
                        // An exact match, or a match with "*" and "#"
                        string matchString = "";
                        // Here a description must equal the entry, or the text before '*' or '#';
                        // when both occur, the part before '#' wins. Example: "Abc Net #2*" must
                        // equal "Abc Net".
                        if(  s.Contains('*')) {
                            matchString = s.Substring(0, s.IndexOf('*')).Trim();
                        }
                        if(  s.Contains('#')) {
                            matchString = s.Substring(0, s.IndexOf('#')).Trim();
                        }

                        if (networkInterface.Description.Equals(s) || networkInterface.Description.Equals(matchString))
                        {
                            var ipProperties = networkInterface.GetIPProperties();

                            if (ipProperties.DnsAddresses.Count <= 0)
                            {
                                MbmFramework.Debug.Log(Severity.Informational, "No DNS adresses available, DNSAddresses.Count = {0}", ipProperties.DnsAddresses.Count);
                            }

                            string[] dnsAddress = new string[2] { string.Empty, string.Empty };
                            var enumIpProperties = ipProperties.DnsAddresses.Where(p => p.AddressFamily == AddressFamily.InterNetwork);
                    
                            // Without an IPv4 DNS server, only the registry loop ends; the next
                            // interface is still checked.
                            if (enumIpProperties.Count() <= 0) {
                                break;
                            }

                            int dnsPosition = 0;
                            // Up to two servers are copied, and if either equals lastDNSAdress1
                            // nothing is reported. Example: with last X and current list Y then X,
                            // isChanged ends false and lastDNSAdress1 stays X.
                            bool isChanged = true;
                            var listOfIpAdresses = enumIpProperties.ToList();

                            foreach (var ip in listOfIpAdresses)
                            {
                                var currentDnsAdress = ip.ToString();
                                dnsAddress[dnsPosition] = currentDnsAdress;
                                dnsPosition++;
                                if (currentDnsAdress == lastDNSAdress1)
                                {
                                    isChanged = false;
                                }
                                if (dnsPosition >= 2)
                                {
                                    break; // only expect two entries in lastIPvXDnsAdresses
                                }
                            }
                            if (isChanged)
                            {
                                MbmFramework.Debug.Log(Severity.Informational, "NewDNS1 = {0}, LastDNS1 = {1}", dnsAddress[0], lastDNSAdress1);
                                lastDNSAdress1 = dnsAddress[0];
                                if (CoreEvent != null)
                                {
                                    // event to invoke changePublicApi(Dns1, Dns2)
                                    CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent, new GenericUpdaterEventArgs(GenericUpdaterEventType.DNSAddressChanged, dnsAddress)));
                                }
                            }
                            // This leaves only the registry loop. Later interfaces matching a name
                            // are processed too, and each can replace lastDNSAdress1.
                            break;
                        }
                    }
                }
                   
			} catch (Exception e) {
				MbmFramework.Debug.LogException(e, "Thread: {0} . Exception in UpdateIPAddress.", Name);
			}
		}

		private void ResetIPAddresses() {
			// Empty values make the next pass fetch the addresses and report any value it finds,
			// since it differs.
			lastIPAddress = string.Empty;
			lastDNSAdress1 = string.Empty;
			lastIPv6IPAddress = "";
			lastIPv6DnsAddress = "";
			getIpAddressCounter = 0;
			getIPv6IpAddressCounter = 0;
		}

		/// <summary>
		/// Get IPv6 addresses and DNS addresses
		/// </summary>
		private void UpdateIPv6Properties() {
			// Needs the description stored during detection; before detection nothing happens.
			if (!string.IsNullOrEmpty(mbmbModuleName)) {
				NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

				NetworkInterface mbmModule = null;
				foreach (NetworkInterface networkInterface in networkInterfaces) {
					// Compared after trimming because mbmbModuleName was trimmed when stored.
					if (networkInterface.Description.Trim().Equals(mbmbModuleName)) {
						mbmModule = networkInterface;
						break;
					}
				}

				if (mbmModule != null) {
					GetIPv6IpAddress(mbmModule);
					// DNS is queried only when an IPv6 address was found.
					if (lastIPv6IPAddress != "") {
						GetIPv6DnsAddress(mbmModule);
					}
				}
			}
		}

		/// <summary>
		/// Try to get IPv6 IP address for the module
		/// </summary>
		/// <param name="mbmModule">The WMCore module</param>
		private void GetIPv6IpAddress(NetworkInterface mbmModule) {
			// Stays empty when no suitable address exists. Then an empty value is reported as a
			// change if an address was known before.
			string Address = "";

			if (mbmModule != null) {
				UnicastIPAddressInformationCollection IpAddresses = mbmModule.GetIPProperties().UnicastAddresses;
				foreach (UnicastIPAddressInformation addr in IpAddresses) {
					// IP address should be IPv6 and not Local-Link
					if (addr.Address.AddressFamily == AddressFamily.InterNetworkV6 && ! addr.Address.IsIPv6LinkLocal ) {
						string s = addr.Address.ToString();

						// Remove SCOPE "%"
						if (s.Contains('%')) {
							Address = s.Substring(0, s.IndexOf('%'));
						} else {
							Address = s;
						}

						MbmFramework.Debug.Log(Severity.Informational, "IPv6 IP address: {0}", Address);
						break;
					}
				}
			}

			if (Address != lastIPv6IPAddress) {
				lastIPv6IPAddress = Address;

				if (CoreEvent != null) {
					CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent,
						new GenericUpdaterEventArgs(GenericUpdaterEventType.IPv6IPAddressChanged, Address)));
				}
			}
		}

		/// <summary>
		/// Try to get IPv6 DNS address for the module
		/// </summary>
		/// <param name="mbmModule">The WMCore module</param>
		private void GetIPv6DnsAddress(NetworkInterface mbmModule) {
			IPInterfaceProperties IPProperties = mbmModule.GetIPProperties();

			IPAddressCollection DnsAddresses = IPProperties.DnsAddresses;

			// Filled in order with up to two IPv6 servers; slots without a server stay empty.
			var DnsAddress = new String[] { String.Empty, String.Empty };

			int dnsPosition = 0;
			for (int i = 0; i < DnsAddresses.Count; ++i) {
				IPAddress ip = DnsAddresses[i];
				if (ip.AddressFamily == AddressFamily.InterNetworkV6) {
					try {
						string tmp = IPProperties.DnsAddresses[i].ToString();
						// Remove SCOPE "%"
						if (tmp.Contains('%')) {
							DnsAddress[dnsPosition] = tmp.Substring(0, tmp.IndexOf('%'));
						} else {
							DnsAddress[dnsPosition] = tmp;
						}
						MbmFramework.Debug.Log(Severity.Informational, "IPv6 DNS address: {0}", DnsAddress[dnsPosition]);
						dnsPosition++;
					} catch (Exception ex) {
						MbmFramework.Debug.LogException(ex, "Exception when parsing IPv6 DNS addresses. DNS addresses: {0}, dnsPosition: {1}, index: {2}", DnsAddresses.Count, dnsPosition, i);
					}
				}
				if (dnsPosition >= 2)
					break; // only expect two entries in lastIPvXDnsAdresses
			}

			// First IPv6 DNS address should be unique
			if (lastIPv6DnsAddress != DnsAddress[0]) {
				// The stored value changes even when no server was found, but the event needs at
				// least one.
				lastIPv6DnsAddress = DnsAddress[0];

				if (CoreEvent != null && dnsPosition > 0) {
					CoreEvent(this, new CoreEventArgs(EventType.GenericUpdaterEvent,
						new GenericUpdaterEventArgs(GenericUpdaterEventType.IPv6DNSAddressChanged, DnsAddress)));
				}
			}
		}
        /// <summary>
        /// Trimmed description of the detected adapter, set during detection and read by the IPv6
        /// lookup.
        /// </summary>
        private string mbmbModuleName = "";
	}
}
