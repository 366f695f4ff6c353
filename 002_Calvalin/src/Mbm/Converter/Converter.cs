using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MbnApi;

namespace Calvalin.Mbm.Converter
{
    /// <summary>
    /// Contains conversion methods.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// Converts value from Mbn range (0-30) to Mbm(WEC mode) range (0-5).
        /// </summary>
        /// <returns>RSSI in Mbm (WEC Mode) range</returns>
        internal static int ConvertSignalStrength(int s)
        {
            // Scales 0-30 to 0-5 with banker's rounding. For example, 9 gives 1.5 which rounds to
            // 2, and 15 gives 2.5 which rounds to 2. Inputs above 30 give values above 5 and are
            // not clamped.
            return (int) Math.Round((s/30d)*5d, 0, MidpointRounding.ToEven);
        }

        /// <summary>
        /// Converts ProviderList to PLMNList.
        /// </summary>
        internal static ArrayList ProviderListToPLMNList(List<MBN_PROVIDER> providers)
        {
            MbmFramework.Debug.Log(Mbm.Debug.Severity.FULLDEBUG, "Start Converting Provider List");

            ArrayList retVal = new ArrayList();
           
            foreach (var p in providers)
            {
                // This method checks if networkcode contains multiple RAT types like 7 or 3 meaning that 
                // a networkcode can contain both GSM and UMTS.
                var networkCode = p.dataClass;
                do
                {
                    var highestAvailableNetworkCode = (uint)ContainsMoreThanOneNetwork(networkCode);
                    
                    Calvalin.MBM.NetworkData network = new Calvalin.MBM.NetworkData()
                        {
                            name = p.providerName,
                            availability = ConvertEnum.ProviderStateToAvailability(p.providerState),
                            networkCode = p.providerID,
                            rat = ConvertEnum.DataClassToPLMNRat(highestAvailableNetworkCode)
                        };
                    retVal.Add(network);

                    MbmFramework.Debug.Log(Mbm.Debug.Severity.FULLDEBUG, 
                        "Added new Provider: Name = {0}, NetworkCode = {1}, Availability = {2}, Rat = {3}, ProviderState = {4}, DataClass = {5}, HighestAvailableCode = {6}", 
                        network.name, network.networkCode, network.availability, network.rat,p.providerState, p.dataClass, highestAvailableNetworkCode);

                    // Subtracting the peeled bit ends the loop once every bit is used. A dataClass
                    // of 0 still adds one entry with rat 0 because the loop body runs before the
                    // test.
                    networkCode = networkCode - highestAvailableNetworkCode;
                } while (networkCode > 0);
            }
            return retVal;
        }

        /// <summary>
        /// Checks if network code contains more than one network code.
        /// </summary>
        private static MBN_DATA_CLASS ContainsMoreThanOneNetwork(uint networkCode)
        {
            if (IsPowerOfTwo(networkCode))
            {
                return (MBN_DATA_CLASS) networkCode;
            }

            return FindHighestPowerOfTwo(networkCode);
        }

        /// <summary>
        /// Checks if value i a power of 2, such as 1, 2, 4, 8, 16 and so on.
        /// </summary>
        /// <returns>Returns TRUE if value is a power of 2</returns>
        private static bool IsPowerOfTwo(uint x)
        {
            // Also true for 0, so a zero code is returned unchanged.
            return (x & (x-1)) == 0;
        }

        /// <summary>
        /// Finds the highest powerOf2 in a given value.
        /// <remarks>if networkCode = 7 -> then highest power of 2 is 4</remarks>
        /// </summary>
        private static MBN_DATA_CLASS FindHighestPowerOfTwo(uint x)
        {
            // Assumes the enum values come back in ascending order, which Enum.GetValues gives by
            // unsigned magnitude. The loop stops at the first value above x and steps back one.
            var allValues = Enum.GetValues(typeof (MBN_DATA_CLASS));
            var index = 0;

            // Compared unsigned, so the custom class bit counts as the highest value.
            for (; index < allValues.Length && x >= (uint)(int) allValues.GetValue(index); index++)
            {
            }

            return (MBN_DATA_CLASS) allValues.GetValue(index -1);
        }
    }
}
