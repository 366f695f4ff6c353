/*
 * Adjusts a reported network status for particular combinations of serving network code and SIM
 * IMSI prefix. Each match turns a roaming registration into a home one, and two of the matches
 * also replace the operator name.
 */
using System;
using Calvalin.MBM;

namespace Calvalin.Mbm.Converter
{
    internal static class ConverterCommon
    {
        /// <summary>
        /// Changes the caller's NetworkStatus in place through ref, and a null imsi leaves it
        /// untouched. Every block requires Roaming, so a status that is already Home is left as it
        /// is.
        /// </summary>
        internal static void ApplyNetworkStatusWorkaround(ref NetworkStatus networkStatus, string imsi)
        {
            if (imsi != null)
            {
                // Telenor In Sweden Workaround. 
                if (networkStatus.networkCode == "24004" &&
                    networkStatus.registration == RegistrationType.Roaming && imsi.StartsWith("24002"))
                {
                    networkStatus.registration = RegistrationType.Home;
                    networkStatus.OperatorName = "3";
                    MbmFramework.Debug.Log(Mbm.Debug.Severity.FULLDEBUG, "Registration {0}, OperatorName {1}", networkStatus.registration, networkStatus.OperatorName);
                }
                if (networkStatus.networkCode == "24004" &&
                    networkStatus.registration == RegistrationType.Roaming && imsi.StartsWith("24008"))
                {
                    networkStatus.registration = RegistrationType.Home;
                    networkStatus.OperatorName = "Telenor SE";
                    MbmFramework.Debug.Log(Mbm.Debug.Severity.FULLDEBUG, "Registration {0}, OperatorName {1}", networkStatus.registration, networkStatus.OperatorName);
                }

                // Telus
                if (networkStatus.networkCode.StartsWith("302") &&
                    networkStatus.registration == RegistrationType.Roaming)
                {
                    // Only these three IMSI prefixes switch the registration to Home; the operator
                    // name reported by the network is kept.
                    if (imsi.StartsWith("302610") ||
                        imsi.StartsWith("302640") ||
                        imsi.StartsWith("302651"))
                    {
                        networkStatus.registration = RegistrationType.Home;
                    MbmFramework.Debug.Log(Mbm.Debug.Severity.FULLDEBUG, "Registration {0}", networkStatus.registration);
                    }
                }
            }
        }
    }
}
