using System;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event NetworkStatusChanged.
    /// </summary>
    /// <remarks>
    /// The relevant values are read from the network. The values can
    /// be accessed by the properties.
    /// If the HasService property is true the Service, Registration,
    /// OperatorName and NetworkCode are specified, otherwise
    /// they are not.
    /// </remarks>
    public class NetworkStatusEventArgs : EventArgs
    {
        private bool myHasService;
        private ServiceType myService;
        private RegistrationType myRegistration;
        private string myOperatorName;
        private string myNetworkCode;
        private int myErrorCode;

        /// <summary>
        /// The error code comes first here, unlike most other event argument classes, where it is
        /// the last parameter.
        /// </summary>
        internal NetworkStatusEventArgs(int error, bool bService, ServiceType sType, RegistrationType regType, string opName, string netCode)
        {
            // Service, registration, operator name and network code are only meaningful when
            // bService is true; they are stored regardless.
            myHasService = bService;
            myService = sType;
            myRegistration = regType;
            myOperatorName = opName;
            // The network code is kept as a string so that leading zeros in the codes are
            // preserved.
            myNetworkCode = netCode;
            myErrorCode = error;
        }

        /// <summary>
        /// True if the module has a service connection to the network.
        /// </summary>
        public bool HasService
        {
            get { return myHasService; }
        }

        /// <summary>
        /// Current type of service.
        /// Possible service types are: 
        ///     ServiceType.Null
        ///     ServiceType.Gsm
        ///     ServiceType.Cdma
        ///     ServiceType.AutomaticSwitching
        /// </summary>
        public ServiceType Service
        {
            get { return myService; }
        }

        /// <summary>
        /// Current network registration status.
        /// Possible types are:
        ///     RegistrationType.Null
        ///     RegistrationType.NotSearching
        ///     RegistrationType.Searching
        ///     RegistrationType.Busy
        ///     RegistrationType.Denied
        ///     RegistrationType.HomeNetwork
        ///     RegistrationType.RoamingNetwork
        ///     RegistrationType.PartnerNetwork
        ///     RegistrationType.RoamingPartnerNetwork
        ///     RegistrationType.RegisteredTemporary
        /// </summary>
        public RegistrationType Registration
        {
            get { return myRegistration; }
        }

        /// <summary>
        /// Operator name.
        /// </summary>
        public string OperatorName
        {
            get { return myOperatorName; }
        }

        /// <summary>
        /// The network code is the MCC and MNC codes concatinated and does not 
        /// contain any blank characters.
        /// </summary>
        public string NetworkCode
        {
            get { return myNetworkCode; }
        }

        /// <summary>
        /// ErrorCode is set to 0 if request succeeded.
        /// </summary>
        public int ErrorCode
        {
            get { return myErrorCode; }
        }
    }
}
