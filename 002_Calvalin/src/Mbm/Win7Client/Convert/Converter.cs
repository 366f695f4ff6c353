/*
 * Converts modem readings into the application's forms: it scales signal strength to a 0 to 5
 * range and expands a provider list into one NetworkData entry per data class. For each provider
 * the data-class mask is split by peeling off the largest MBN_DATA_CLASS value that fits. That
 * value is subtracted and the loop repeats until nothing is left. Each piece yields an entry with
 * the provider's name, ID and availability, plus a rat from ConvertEnum.DataClassToPLMNRat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MbnApi;
using Calvalin.MBM.Debug;

namespace Calvalin.MBM.Win7Client.Convert
{
    static class Converter
    {
        /// <summary>
        /// Scales so that 30 maps to 5, rounding halves to even: 15 gives 2.5, which rounds to 2,
        /// and 9 gives 1.5, which rounds to 2.
        /// </summary>
        internal static int ConvertSignalStrength(int s)
        {
            return (int)Math.Round(((s / 30.0d) * 5.0d), 0, MidpointRounding.ToEven);
        }

        internal static ArrayList ProviderListToPLMNList(List<MBN_PROVIDER> providers)
        {
            MbmDbg.Logg(Severity.Info, Block.API, "Converter.ProviderListToPLMNList",
            "Start Converting Provider List");

            ArrayList rtnList = new ArrayList();
            uint felInt;
            NetworkData data;
            NetworkData felNwd;
            
            foreach (MBN_PROVIDER provider in providers)
            {
                felInt = provider.dataClass;
                // With dataClass 7 the first pass takes 4 (UMTS), then 2 (EDGE), then 1 (GPRS),
                // giving three entries. A dataClass of 0 counts as a power of two, so it yields
                // one entry with rat TWOG and the loop ends.
                do
                {
                    uint drg = (uint)ContainsMoreThanOneNetwork(felInt);

                    felNwd = new NetworkData();
                    felNwd.name = provider.providerName;
                    
                    felNwd.availability = ConvertEnum.ProviderStateToAvailability(provider.providerState);
                    
                    felNwd.networkCode = provider.providerID;
                    felNwd.rat = ConvertEnum.DataClassToPLMNRat(drg);
                    data = felNwd;
                    rtnList.Add(data);
                    
                    MbmDbg.Logg(Severity.Info, Block.API, "Converter.ProviderListToPLMNList",
                                            "Added new Provider: Name = {0}, NetworkCode = {1}, Availability = {2}, Rat = {3}, ProviderState = {4}, DataClass = {5}, HighestAvailableCode = {6}",
                                            data.name, data.networkCode, data.availability, data.rat, provider.providerState, provider.dataClass, drg);

                    // Subtracting the single class taken this pass clears exactly that bit, so
                    // every pass shrinks the mask until it reaches 0.
                    felInt -= drg;
                } while (felInt > 0);
            }
            return rtnList;
        }

        private static MBN_DATA_CLASS ContainsMoreThanOneNetwork(uint networkCode)
        {
            if (IsPowerOfTwo(networkCode))
            {
                return (MBN_DATA_CLASS)networkCode;
            }
            else
            {
                return FindHighestPowerOfTwo(networkCode);
            }
        }

        private static bool IsPowerOfTwo(uint x)
        {
            // Also true for 0, because 0 & anything is 0.
            return (x & (x - 1)) == 0;
        }

        private static MBN_DATA_CLASS FindHighestPowerOfTwo(uint x)
        {
            Array vals = Enum.GetValues(typeof(MBN_DATA_CLASS));
            int i = 0;
            i = 0;
            // Enum.GetValues returns the values sorted by their unsigned magnitude, so the walk
            // stops at the first value above x. The one before it is the largest enum value not
            // greater than x.
            while (i < vals.Length && x >= (uint)(int)vals.GetValue(i))
            {
                i++;
            }
            return (MBN_DATA_CLASS)vals.GetValue(i - 1);
        }
    }
}
