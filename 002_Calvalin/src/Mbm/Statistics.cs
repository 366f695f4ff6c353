using System;

namespace Calvalin.MBM {
	/// <summary>
	/// Represent a activation state
	/// </summary>
	public enum AssistedGpsDataEventState {
		/// <summary>
		/// AssistedGpsData is disabled
		/// </summary>
		Disabled = 0,
		/// <summary>
		/// AssistedGpsData is enabled
		/// </summary>
		Enabled
	}

	/// <summary>
	/// Handler for assisted GPS data events
	/// </summary>
	public delegate void AssistedGpsDataEventhandler(object sender, AssistedGpsDataEventArgs e);

	/// <summary>
	/// Represent an availibility.
	/// </summary>
	public enum Availability {
		/// <summary>
		/// Unknown availibility
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// The network is available
		/// </summary>
		Available,
		/// <summary>
		/// The network is the current network
		/// </summary>
		Current,
		/// <summary>
		/// The network is forbidden
		/// </summary>
		Forbidden
	}

	/// <summary>
	/// Type of Application using certificate
	/// </summary>
	public enum CertificateUnknownAppIdType {
		/// <summary>
		/// Unknown type of Application using this certificate
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// SUPL is the application using certificate
		/// </summary>
		Supl = 1
	}

	/// <summary>
	/// Handler for unknown certificate events
	/// </summary>
	public delegate void CertificateUnknownEventhandler(object sender, CertificateUnknownEventArgs e);

	/// <summary>
	/// Handler for channel update events
	/// </summary>
	public delegate void ChannelUpdateEventHandler(object sender, ChannelUpdateEventArgs e);

	/// <summary>
	/// The mode the MBM Connection Manager uses when establishing a connection
	/// </summary>
	public enum ConnectionMode {
		/// <summary>
		/// Manual Mode
		/// </summary>
		Manual, 
		/// <summary>
		/// Auto Mode. Always on.
		/// </summary>
		Auto,
		/// <summary>
		/// Auto home mode
		/// </summary>
		AutoHome
	}

	/// <summary>
	/// Represent the current state of the connection
	/// </summary>
	public enum ConnectionState {
		/// <summary>
		/// Disconnected
		/// </summary>
		Disconnected,
		/// <summary>
		/// Connected to the internet
		/// </summary>
		Connected,
		/// <summary>
		/// Opening the device
		/// </summary>
		ConnectingOpen,
		/// <summary>
		/// Dialing, creating the virtual device
		/// </summary>
		ConnectingDevice,
		/// <summary>
		/// Authenticating
		/// </summary>
		ConnectingAuthenticating,
		/// <summary>
		/// Authenticated
		/// </summary>
		ConnectingAuthenticated,
		/// <summary>
		/// Disconnecting
		/// </summary>
		Disconnecting,
		/// <summary>
		/// Disconnected because of an error
		/// </summary>
		Error,
	    /// <summary>
	    /// Unknown state
	    /// </summary>
	    Unkonown,
        /// <summary>
        /// Seeking the network
        /// </summary>
        ConnectingStart,
		/// <summary>
		/// Activating the profile
		/// </summary>
		Activating
	}

	/// <summary>
	/// Handler for connection statistics events
	/// </summary>
	public delegate void ConnectionStatisticsEventhandler(object sender, ConnectionStatisticsEventArgs e);

	/// <summary>
	/// Handler for connection status events
	/// </summary>
	public delegate void ConnectionStatusEventhandler(object sender, ConnectionStatusEventArgs e);

	/// <summary>
	/// The type of connection
	/// </summary>
	public enum ConnectionType {
		/// <summary>
		/// Network Device Interface Specification, Internet Protocol Sockets
		/// </summary>
		Ndis,
		/// <summary>
		/// Remote Access Service, an internal Microsoft dial-up networking interface
		/// </summary>
		Ras
	}

	/// <summary>
	/// Handler for internal core events
	/// </summary>
	internal delegate void CoreEventhandler(object sender, CoreEventArgs e);

	/// <summary>
	/// Data container with accumulative statistics data
	/// </summary>
	public struct AccumulativeStatistics {
		/// <summary>
		/// TxBytes
		/// </summary>
		public ulong TxBytes;
		/// <summary>
		/// RxBytes
		/// </summary>
		public ulong RxBytes;
		/// <summary>
		/// Duration of the connection
		/// </summary>
		public ulong Milliseconds;
	}

	/// <summary>
	/// Container for current profile state
	/// </summary>
	public struct CurrentProfile {
		/// <summary>
		/// The profile id
		/// </summary>
		public int id;
		/// <summary>
		/// The name of the profile
		/// </summary>
		public string profileName;
		/// <summary>
		/// The username
		/// </summary>
		public string name;
		/// <summary>
		/// The password
		/// </summary>
		public string password;
		/// <summary>
		/// The APN
		/// </summary>
		public string apn;
		/// <summary>
		/// The primary Domain Name Server adress
		/// </summary>
		public string dns1;
		/// <summary>
		/// The Secondary Domain Name Server adress
		/// </summary>
		public string dns2;
		/// <summary>
		/// The static Internet Protocol address
		/// </summary>
		public string staticIP;
		/// <summary>
		/// The secondary Access Point Name
		/// </summary>
		public string apn2;
		/// <summary>
		/// The country of the profile
		/// </summary>
		public string country;
	}

    /// <summary>
    /// Data container for connection time
    /// </summary>
	public struct DataCount {
        /// <summary>
        /// Downlink data in bytes
        /// </summary>
		public ulong TxBytes;
        /// <summary>
        /// Uplink data in bytes
        /// </summary>
		public ulong RxBytes;
        /// <summary>
        /// The duration of the connection
        /// </summary>
		public ulong Milliseconds;
	}
}
