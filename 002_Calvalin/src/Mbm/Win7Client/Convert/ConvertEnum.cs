/*
 * Translates Windows Mobile Broadband API (MbnApi) enums and data-class bit masks into the
 * application's own enums, and translates radio modes back into masks. Most methods start from a
 * preset result and switch over the input, so any unlisted value returns that preset instead of
 * throwing. The data-class helpers treat their uint as a bit mask in which 3 is GPRS|EDGE (2G) and
 * 28 is UMTS|HSDPA|HSUPA (3G). A mask counts as one generation only when it is nonzero and has no
 * bits outside that group. The provider-state helper reads a flag set and picks one availability
 * by fixed precedence.
 */
using System;
using Calvalin.MBM.Debug;
using MbnApi;
using Calvalin.MBM.Win7Client.Convert;
using Calvalin.MBM.Win7Client.Convert.PduParser;

namespace Calvalin.MBM.Win7Client.Convert
{
    static class ConvertEnum
    {
        /// <summary>
        /// NONE and any value not listed leave the preset Unkonown.
        /// </summary>
        internal static ConnectionState MbnActivationStateToConnectionState(MBN_ACTIVATION_STATE aState)
        {
            ConnectionState rtnState = ConnectionState.Unkonown;
            switch (aState)
            {
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED:
                    rtnState = ConnectionState.Connected;
                    break;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING:
                    rtnState = ConnectionState.ConnectingStart;
                    break;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED:
                    rtnState = ConnectionState.Disconnected;
                    break;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATING:
                    rtnState = ConnectionState.Disconnecting;
                    break;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_NONE:
                    rtnState = ConnectionState.Unkonown;
                    break;
            }
            return rtnState;
        }
        /// <summary>
        /// DEREGISTERED and NONE both become None, PARTNER is reported as Home, and any unlisted
        /// state gives Unknown.
        /// </summary>
        internal static RegistrationType MbnReqistrationStateToRegistrationType(MBN_REGISTER_STATE state)
        {
            RegistrationType rtnType = RegistrationType.Unknown;
            switch (state)
            {
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED:
                    rtnType = RegistrationType.Denied;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED:
                    rtnType = RegistrationType.None;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME:
                    rtnType = RegistrationType.Home;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_NONE:
                    rtnType = RegistrationType.None;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER:            //same as roaming partner not used by newer devices
                    rtnType = RegistrationType.Home;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING:
                    rtnType = RegistrationType.Roaming;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING :
                    rtnType = RegistrationType.Searching;
                    break;
            }
            return rtnType;
        }

        /// <summary>
        /// Returns true only for HOME, PARTNER and ROAMING, the same states that
        /// MbnReqistrationStateToRegistrationType turns into Home or Roaming; every other state,
        /// listed or not, returns false.
        /// </summary>
        internal static bool MbnReqistrationStateToHasService(MBN_REGISTER_STATE state)
        {
            bool returnValue = false;
            switch (state)
            {
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED:
                    returnValue = false;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED:
                    returnValue = false;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME:
                    returnValue = true;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_NONE:
                    returnValue = false;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER:            //same as roaming partner not used by newer devices
                    returnValue = true;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING:
                    returnValue = true;
                    break;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING:
                    returnValue = false;
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// The raw uint is cast and matched against single classes only, so a combined mask such as
        /// 3 (GPRS|EDGE) matches no case and returns Unknown.
        /// </summary>
        internal static ServiceType MbnDataClassToServiceType(uint p)
        {

            MBN_DATA_CLASS dataClass = (MBN_DATA_CLASS)p;
            ServiceType srvType = ServiceType.Unknown;
            switch (dataClass)
            {
                case MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE:
                {
                    srvType = ServiceType.Edge;
                    break;
                }

                case MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS:
                {
                    srvType = ServiceType.Gprs;
                    break;
                }
                case MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA:
                {
                    srvType = ServiceType.Hsdpa;
                    break;
                }

                case MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA:
                {
                    srvType = ServiceType.Hsdpa;
                    break;
                }
                case MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS:
                {
                    srvType = ServiceType.Umts;
                    break;
                }
            }
            return srvType;
        }
        /// <summary>
        /// Starts from CUSTOM, so Extended and any unlisted unlock type both give
        /// MBN_PIN_TYPE_CUSTOM.
        /// </summary>
        internal static MBN_PIN_TYPE SimUnlockTypeToMbnPinType(SimUnlockType type)
        {
            MBN_PIN_TYPE rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM;

            switch (type)
            {
                case SimUnlockType.Pin:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1;
                    break;
                }

                case SimUnlockType.Puk:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1;
                    break;
                }
                case SimUnlockType.Phone:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_SIM_PIN;
                    break;
                }

                case SimUnlockType.Network:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN;
                    break;
                }
                case SimUnlockType.NetworkSubset:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_SUBSET_PIN;
                    break;
                }
                case SimUnlockType.ServiceProvider:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_SVC_PROVIDER_PIN;
                    break;
                }
                case SimUnlockType.Corporate:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_CORPORATE_PIN;
                    break;
                }
                case SimUnlockType.Extended:
                {
                    rtnValue = MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM;
                    break;
                }
            }
            return rtnValue;
        }
        /// <summary>
        /// NONE means no PIN is pending and maps to Ready; CUSTOM, DEVICE_FIRST_SIM_PIN and
        /// SUBSIDY_LOCK all collapse to Other, and unlisted types give Unknown.
        /// </summary>
        internal static LockType MbnPinTypeToLockType(MBN_PIN_TYPE type)
        {
            LockType rtnValue = LockType.Unknown;
            switch (type)
            {
                case MBN_PIN_TYPE.MBN_PIN_TYPE_CORPORATE_PIN:
                    rtnValue = LockType.Corporate;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_CUSTOM:
                    rtnValue = LockType.Other;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN:
                    rtnValue = LockType.Other;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_DEVICE_SIM_PIN:
                    rtnValue = LockType.Phone;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_PIN:
                    rtnValue = LockType.Network;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NETWORK_SUBSET_PIN:
                    rtnValue = LockType.NetworkSubset;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_NONE:
                    rtnValue = LockType.Ready;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1:
                    rtnValue = LockType.Pin;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_PIN2:
                    rtnValue = LockType.PinTwo;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_SUBSIDY_LOCK:
                    rtnValue = LockType.Other;
                    break;
                case MBN_PIN_TYPE.MBN_PIN_TYPE_SVC_PROVIDER_PIN:
                    rtnValue = LockType.ServiceProvider;
                    break;
            }
            return rtnValue;
        }
        /// <summary>
        /// DRAFT and any unlisted status fall back to All, because neither has a matching received
        /// or sent type.
        /// </summary>
        internal static PduParser.MessageType MbnSMSStatusToMessageType(MBN_MSG_STATUS status)
        {
            PduParser.MessageType msgType = PduParser.MessageType.All;
            switch (status)
            {
                case MBN_MSG_STATUS.MBN_MSG_STATUS_DRAFT:
                    msgType = PduParser.MessageType.All;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_NEW:
                    msgType = PduParser.MessageType.ReceivedUnread;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_OLD:
                    msgType = PduParser.MessageType.ReceivedRead;
                    break;
                case MBN_MSG_STATUS.MBN_MSG_STATUS_SENT:
                    msgType = PduParser.MessageType.SentStored;
                    break;
            }
            return msgType;
        }

        /// <summary>
        /// Local flag values, each a distinct power of two, so one provider state can hold several
        /// of them at once.
        /// </summary>
        private enum MBN_PROVIDER_STATE
        {
            MBN_PROVIDER_STATE_NONE = 0,
            MBN_PROVIDER_STATE_HOME = 1,
            MBN_PROVIDER_STATE_FORBIDDEN = 2,
            MBN_PROVIDER_STATE_PREFERRED = 4,
            MBN_PROVIDER_STATE_VISIBLE = 8,
            MBN_PROVIDER_STATE_REGISTERED = 16
        }

        /// <summary>
        /// Checks the flags in a fixed order: Forbidden beats Registered, which beats Preferred,
        /// Home or Visible. For example 17 (HOME|REGISTERED) gives Current and 3 (HOME|FORBIDDEN)
        /// gives Forbidden. A value with none of these bits, such as 0, stays Unknown.
        /// </summary>
        internal static Availability ProviderStateToAvailability(uint p)
        {
            Availability availability = Availability.Unknown;
            MBN_PROVIDER_STATE ps = (MBN_PROVIDER_STATE)(int)p;
            if ((ps & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_FORBIDDEN) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_FORBIDDEN)
            {
                availability = Availability.Forbidden;
            }
            else if ((ps & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_REGISTERED) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_REGISTERED)
            {
                availability = Availability.Current;
            }
            else if ((ps & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_PREFERRED) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_PREFERRED || (ps & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_HOME) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_HOME || (ps & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_VISIBLE) == MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_VISIBLE)
            {
                availability = Availability.Available;
            }
            return availability;
        }

        /// <summary>
        /// The result is PlmnRat cast to int. For a uint, (p &amp; ~3) &lt;= 0 means no bit outside
        /// 3 is set. So 2 gives TWOG and 12 gives THREEG, while 0 or a mixed mask such as 5 fails
        /// both tests and keeps TWOG.
        /// </summary>
        internal static int DataClassToPLMNRat(uint p)
        {
            int rat = (int)PlmnRat.TWOG;
            if ((p & 3) > 0 && (p & ~(uint)3) <= 0)
            {
                rat = (int)PlmnRat.TWOG;
            }
            else if ((p & 28) > 0 && (p & ~(uint)28) <= 0)
            {
                rat = (int)PlmnRat.THREEG;
            }
            return rat;
        }

        /// <summary>
        /// An argument of 1 selects the 3G classes, 28, and any other value selects the 2G classes,
        /// 3.
        /// </summary>
        internal static uint PLMNRatToDataClass(int p)
        {
            MBN_DATA_CLASS dc;
            if (p == 1)
            {
                dc = MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS;
            }
            else
            {
                dc = MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE | MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS;
            }
            return (uint)dc;
        }

        /// <summary>
        /// Combines all five 2G and 3G classes, 31, the same mask RatToDataClass uses for
        /// ThreeGPreferred.
        /// </summary>
        internal static uint TwoGAndThreeGToDataClass()
        {

            MBN_DATA_CLASS dc = MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE | MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS | MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA | MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA | MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS;
            return (uint)dc;
        }

        /// <summary>
        /// Uses the same tests as DataClassToPLMNRat, but a mixed or zero mask falls back to
        /// ThreeGPreferred. For example 31 gives ThreeGPreferred, 3 gives TwoG and 24 gives ThreeG.
        /// </summary>
        internal static RadioMode DataClassToRat(uint p)
        {
            RadioMode rat = RadioMode.ThreeGPreferred;
            if ((p & 3) > 0 && (p & ~(uint)3) <= 0)
            {
                rat = RadioMode.TwoG;
            }
            else if ((p & 28) > 0 && (p & ~(uint)28) <= 0)
            {
                rat = RadioMode.ThreeG;
            }
            return rat;
        }

        /// <summary>
        /// The reverse of DataClassToRat: 31, 3 and 28 each map back to the mode they came from,
        /// and any other mode yields 0.
        /// </summary>
        internal static uint RatToDataClass(RadioMode mode)
        {
            uint dataClass = 0;
            switch (mode)
            {
                case RadioMode.ThreeGPreferred:
                {
                    dataClass = 31;
                    break;
                }
                case RadioMode.TwoG:
                {
                    dataClass = 3;
                    break;
                }
                case RadioMode.ThreeG:
                {
                    dataClass = 28;
                    break;
                }
            }
            return dataClass;
        }

        /// <summary>
        /// NetworkMaximum and any unlisted period both give Maximum.
        /// </summary>
        public static MessageValidityPeriod SMSValidityPeriodToMessageValidityPeriod(SMSValidityPeriod sMSValidityPeriod)
        {
            switch (sMSValidityPeriod)
            {
                case SMSValidityPeriod.OneHour: return MessageValidityPeriod.OneHour;
                case SMSValidityPeriod.TwelveHour: return MessageValidityPeriod.TwelveHours;
                case SMSValidityPeriod.OneDay: return MessageValidityPeriod.OneDay;
                case SMSValidityPeriod.OneWeek: return MessageValidityPeriod.OneWeek;
                case SMSValidityPeriod.NetworkMaximum: return MessageValidityPeriod.Maximum;
                default: return MessageValidityPeriod.Maximum;
            }
        }
    }
}
