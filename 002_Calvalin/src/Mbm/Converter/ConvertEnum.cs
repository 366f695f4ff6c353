/*
 * Translates between Windows Mobile Broadband API values and the program's own enums, in both
 * directions where the program writes settings back. The values covered are activation state,
 * registration state, data class, PIN type, provider state and message status. Every method is a
 * stateless switch or bit test that starts from a fallback value and returns it for anything it
 * does not match, so unknown inputs never throw. Data classes arrive as raw uint bit masks; some
 * methods compare them against single flag values, others test whole 2G or 3G groups of bits, and
 * RatToDataClass and PLMNRatToDataClass build those same groups for the reverse direction.
 */
using System;
using Calvalin.MBM;
using MbnApi;

namespace Calvalin.Mbm.Converter
{
    internal static class ConvertEnum
    {
        /// <summary>
        /// NONE and any value outside the listed cases both fall back to Unkonown, so callers
        /// cannot tell an explicit NONE from an unexpected value.
        /// </summary>
        internal static ConnectionState MbnActivationStateToConnectionState(MBN_ACTIVATION_STATE aState)
        {
            ConnectionState nState = ConnectionState.Unkonown;
            switch (aState)
            {
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED:
                    {
                        nState = ConnectionState.Connected;
                        break;
                    }
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING:
                    {
                        nState = ConnectionState.ConnectingStart;
                        break;
                    }
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED:
                    {
                        nState = ConnectionState.Disconnected;
                        break;
                    }
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATING:
                    {
                        nState = ConnectionState.Disconnecting;
                        break;
                    }
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_NONE:
                    {
                        nState = ConnectionState.Unkonown;
                        break;
                    }
                default:
                    break;
            }
            return nState;
        }

        /// <summary>
        /// PARTNER is reported as Home and DEREGISTERED as None, while NONE or any unlisted value
        /// yields Unknown. Whether there is service is decided separately from the same state by
        /// MbnReqistrationStateToHasService.
        /// </summary>
        internal static RegistrationType MbnReqistrationStateToRegistrationType(MBN_REGISTER_STATE state)
        {
            RegistrationType regtype = RegistrationType.Unknown;
            switch (state)
            {
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED:
                    {
                        regtype = RegistrationType.Denied;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED:
                    {
                        regtype = RegistrationType.None;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME:
                    {
                        regtype = RegistrationType.Home;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_NONE:
                    {
                        regtype = RegistrationType.Unknown;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER:
                    {
                        regtype = RegistrationType.Home;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING:
                    {
                        regtype = RegistrationType.Roaming;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING:
                    {
                        regtype = RegistrationType.Searching;
                        break;
                    }
                default:
                    break;
            }
            return regtype;
        }

        /// <summary>
        /// Service is reported only for HOME, PARTNER and ROAMING; DENIED, DEREGISTERED, NONE,
        /// SEARCHING and any unlisted value give false. Example: a ROAMING state gives
        /// RegistrationType.Roaming from the method above and true here.
        /// </summary>
        internal static bool MbnReqistrationStateToHasService(MBN_REGISTER_STATE state)
        {
            bool hasService = false;
            switch (state)
            {
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED:
                    {
                        hasService = false;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED:
                    {
                        hasService = false;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME:
                    {
                        hasService = true;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_NONE:
                    {
                        hasService = false;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER:
                    {
                        hasService = true;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING:
                    {
                        hasService = true;
                        break;
                    }
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING:
                    {
                        hasService = false;
                        break;
                    }
                default:
                    break;
            }
            return hasService;
        }

        /// <summary>
        /// The raw mask is cast and compared to single flag values, so only a mask holding exactly
        /// one listed class is recognised. A combined mask such as GPRS|EDGE, or any class without
        /// a case, returns Unknown.
        /// </summary>
        internal static ServiceType MbnDataClassToServiceType(uint mbnDataClass)
        {
            var dataClass = (MBN_DATA_CLASS)mbnDataClass;
            ServiceType serviceType = ServiceType.Unknown;

            switch (dataClass)
            {
                case MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM:
                    serviceType = ServiceType.HspaPlus;
                    break;
                case MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS:
                    serviceType = ServiceType.Gprs;
                    break;
                case MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA:
                    serviceType = ServiceType.Hsdpa;
                    break;
                case MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA:
                    serviceType = ServiceType.Hsdpa;
                    break;
                case MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS:
                    serviceType = ServiceType.Umts;
                    break;
                case MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE:
                    serviceType = ServiceType.Edge;
                    break;
                default:
                    serviceType = ServiceType.Unknown;
                    break;
            }

            return serviceType;
        }

        /// <summary>
        /// Pin and Puk both resolve to PIN1. Extended and any unlisted value resolve to CUSTOM,
        /// because CUSTOM is the starting value.
        /// </summary>
        internal static MBN_PIN_TYPE SimUnlockTypeToMbnPinType(SimUnlockType type)
        {
            MBN_PIN_TYPE pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM;
            switch (type)
            {
                case SimUnlockType.Pin:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1;
                        break;
                    }
                case SimUnlockType.Puk:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1;
                        break;
                    }
                case SimUnlockType.Phone:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_SIM_PIN;
                        break;
                    }
                case SimUnlockType.Network:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN;
                        break;
                    }
                case SimUnlockType.NetworkSubset:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_SUBSET_PIN;
                        break;
                    }
                case SimUnlockType.ServiceProvider:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_SVC_PROVIDER_PIN;
                        break;
                    }
                case SimUnlockType.Corporate:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_CORPORATE_PIN;
                        break;
                    }
                case SimUnlockType.Extended:
                    {
                        pinType = MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM;
                        break;
                    }
                default:
                    break;
            }
            return pinType;
        }

        /// <summary>
        /// Converts the PIN type the device reports into a LockType. NONE becomes Ready; CUSTOM,
        /// DEVICE_FIRST_SIM_PIN and SUBSIDY_LOCK all collapse to Other; any value without a case
        /// becomes Unknown.
        /// </summary>
        internal static LockType MbnPinTypeToLockType(MBN_PIN_TYPE type)
        {
            LockType lockType = LockType.Unknown;

            switch (type)
            {
                case MBN_PIN_TYPE.MBN_PIN_TYPE_CORPORATE_PIN:
                    {
                        lockType = LockType.Corporate;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM:
                    {
                        lockType = LockType.Other;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN:
                    {
                        lockType = LockType.Other;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_SIM_PIN:
                    {
                        lockType = LockType.Phone;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN:
                    {
                        lockType = LockType.Network;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_SUBSET_PIN:
                    {
                        lockType = LockType.NetworkSubset;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NONE:
                    {
                        lockType = LockType.Ready;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1:
                    {
                        lockType = LockType.Pin;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_PIN2:
                    {
                        lockType = LockType.PinTwo;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_SUBSIDY_LOCK:
                    {
                        lockType = LockType.Other;
                        break;
                    }
                case MBN_PIN_TYPE.MBN_PIN_TYPE_SVC_PROVIDER_PIN:
                    {
                        lockType = LockType.ServiceProvider;
                        break;
                    }
                default:
                    lockType = LockType.Unknown;
                    break;
            }

            return lockType;
        }

        /// <summary>
        /// Extension method on the message status. DRAFT and any status not listed map to
        /// MessageType.All, while NEW, OLD and SENT map to unread, read and sent-stored.
        /// </summary>
        internal static Calvalin.Mbm.Messaging.MessageType MbnSMSStatusToMessageType(this MBN_MSG_STATUS status)
        {
            Calvalin.Mbm.Messaging.MessageType messageType = Calvalin.Mbm.Messaging.MessageType.All;

            switch (status)
            {
                case MBN_MSG_STATUS.MBN_MSG_STATUS_DRAFT:
                    messageType = Calvalin.Mbm.Messaging.MessageType.All;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_NEW:
                    messageType = Calvalin.Mbm.Messaging.MessageType.ReceivedUnread;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_OLD:
                    messageType = Calvalin.Mbm.Messaging.MessageType.ReceivedRead;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_SENT:
                    messageType = Calvalin.Mbm.Messaging.MessageType.SentStored;
                    break;
                default:
                    break;
            }
            return messageType;
        }

        /// <summary>
        /// Provider state bit flags, declared here so ProviderStateToAvailability can test the raw
        /// uint value bit by bit; one value may carry several flags at once.
        /// </summary>
        private enum MBN_PROVIDER_STATE
        {
            MBN_PROVIDER_STATE_NONE = 0x0,
            MBN_PROVIDER_STATE_HOME = 0x1,
            MBN_PROVIDER_STATE_FORBIDDEN = 0x2,
            MBN_PROVIDER_STATE_PREFERRED = 0x4,
            MBN_PROVIDER_STATE_VISIBLE = 0x8,
            MBN_PROVIDER_STATE_REGISTERED = 0x10
        }

        /// <summary>
        /// Flags are checked in a fixed priority: FORBIDDEN wins over everything, then REGISTERED,
        /// then any of PREFERRED, HOME or VISIBLE. Example: HOME|REGISTERED (0x11) gives Current,
        /// FORBIDDEN|VISIBLE (0xA) gives Forbidden, and 0 or a value with none of these bits stays
        /// Unknown.
        /// </summary>
        internal static Availability ProviderStateToAvailability(uint p)
        {
            Availability availability = Availability.Unknown;
            var state = (MBN_PROVIDER_STATE) p;

            if ((state & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_FORBIDDEN) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_FORBIDDEN)
            {
                availability = Availability.Forbidden;
            }
            else if ((state & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_REGISTERED) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_REGISTERED)
            {
                availability = Availability.Current;
            }
            else if (
                (state & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_PREFERRED) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_PREFERRED ||
                (state & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_HOME) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_HOME ||
                (state & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_VISIBLE) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_VISIBLE)
            {
                availability = Availability.Available;
            }

            return availability;
        }

        /// <summary>
        /// Returns 1 only when the mask holds at least one of UMTS, HSDPA or HSUPA and no other
        /// bit. Every other mask returns 0, including pure GPRS/EDGE, mixes of 2G and 3G bits, and
        /// 0 itself. ProviderListToPLMNList passes one split-off class at a time, so mixed masks
        /// normally do not reach it.
        /// </summary>
        internal static int DataClassToPLMNRat(uint p)
        {
            int rat = 0;
            var dataclass = p;

            // The second test masks with the complement of the group, so it holds only when no bit
            // outside GPRS|EDGE is set. A uint is never below zero, so <= 0 here means == 0.
            if ((dataclass & (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS|MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE)) > 0 &&
                (dataclass & ~(uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS|MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE)) <= 0)
            {
                rat = 0;
            }
            else if ((dataclass & (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA)) > 0 &&
                (dataclass & ~(uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA)) <= 0)
            {
                rat = 1;
            }

            return rat;
        }

        /// <summary>
        /// Inverse of DataClassToPLMNRat: 1 yields the 3G group UMTS|HSDPA|HSUPA, and any other
        /// number, not just 0, yields the 2G group GPRS|EDGE.
        /// </summary>
        internal static uint PLMNRatToDataClass(int p)
        {
            MBN_DATA_CLASS dataclass;

            if (p == 1)
            {
                dataclass = MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS |
                            MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                            MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA;
            }
            else
            {
                dataclass = MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE;
            }

            return (uint)dataclass;
        }

        /// <summary>
        /// Returns the union of the 2G and 3G groups, which is the same mask RatToDataClass builds
        /// for ThreeGPreferred.
        /// </summary>
        internal static uint TwoGAndThreeGToDataClass()
        {
            MBN_DATA_CLASS dataclass = MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS |
                                       MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE |
                                       MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS |
                                       MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                                       MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA;
            return (uint) dataclass;
        }

        /// <summary>
        /// Classifies a mask by group. Only 2G bits gives TwoG, and only 3G bits gives ThreeG.
        /// Anything else keeps the ThreeGPreferred default, for example GPRS|UMTS, a mask with bits
        /// outside these groups, or 0.
        /// </summary>
        internal static RadioMode DataClassToRat(uint p)
        {
            var mode = RadioMode.ThreeGPreferred;
            var dataclass = p;

            if ((dataclass & (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE)) > 0 &&
                (dataclass & ~(uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE)) <= 0)
            {
                mode = RadioMode.TwoG;
            }
            else if (
                (dataclass &
                 (uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                  MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA)) > 0 &&
                (dataclass &
                 ~(uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                   MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA)) <= 0)
            {
                mode = RadioMode.ThreeG;
            }
            else if (
                (dataclass & unchecked((uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM |
                 MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                 MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA))) > 0 &&
                (dataclass &
                 ~unchecked((uint)(MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM |
                   MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                   MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA))) <= 0)
            {
                // Reached when every set bit lies within CUSTOM plus the 3G group, which includes
                // the custom bit on its own. The custom class is the enum's high bit, and the
                // unchecked casts let the constant masks that contain it convert to uint without a
                // compile-time overflow error.
                mode = RadioMode.ThreeG;
            }

            return mode;
        }

        /// <summary>
        /// Reverse of DataClassToRat: for each handled mode, the mask built here is read back by
        /// DataClassToRat as the same mode. Example: ThreeGPreferred builds a mix of 2G and 3G
        /// bits, which fails all three tests there and returns the default ThreeGPreferred. A
        /// RadioMode not handled by the switch returns 0, an empty mask.
        /// </summary>
        internal static uint RatToDataClass(RadioMode mode)
        {
            uint p = 0;

            switch (mode)
            {
                case RadioMode.ThreeGPreferred:
                {
                    p = (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA;
                    break;
                }
                case RadioMode.TwoG:
                {
                    p = (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE;
                    break;
                }
                case RadioMode.ThreeG:
                {
                    p = (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA |
                               (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA;
                    break;
                }
            }
            return p;
        }

        /// <summary>
        /// Extension on the SMS validity setting. NetworkMaximum and any unlisted value both map to
        /// Maximum, so an out-of-range input is not reported.
        /// </summary>
        public static Messaging.MessageValidityPeriod SMSValidityPeriodToMessageValidityPeriod(this SMSValidityPeriod sMSValidityPeriod)
        {
            switch (sMSValidityPeriod)
            {
                case SMSValidityPeriod.OneHour:
                    return Mbm.Messaging.MessageValidityPeriod.OneHour;
                case SMSValidityPeriod.TwelveHour:
                    return Mbm.Messaging.MessageValidityPeriod.TwelveHours;
                case SMSValidityPeriod.OneDay:
                    return Mbm.Messaging.MessageValidityPeriod.OneDay;
                case SMSValidityPeriod.OneWeek:
                    return Mbm.Messaging.MessageValidityPeriod.OneWeek;
                case SMSValidityPeriod.NetworkMaximum:
                    return Mbm.Messaging.MessageValidityPeriod.Maximum;
                default:
                    return Mbm.Messaging.MessageValidityPeriod.Maximum;
            }
        }
    }
}
