using System;
using System.Collections.Generic;
using Calvalin.Mbm.Profile;

namespace Calvalin.Mbm.Messaging
{
    /// <summary>
    /// Persists SMS defaults as string values under the user data path; typed properties below
    /// parse them back on every read.
    /// </summary>
    internal class SmsSettings : Calvalin.Mbm.Settings.SettingsBase
    {
        /// <summary>
        /// Settings filename
        /// </summary>
        protected override string SettingsFileName
        {
            get { return ProfileManager.UserDataPath + "SmsSettings.xml"; }
        }

        /// <summary>
        /// Name of the settings XML root tag
        /// </summary>
        protected override string SettingsRootTagName
        {
            get { return "SmsSettings"; }
        }
       
        /// <summary>
        /// The Object we lock the access for when someone wants to read/write.
        /// </summary>
        protected override object LockSettingsObject
        {
            get { return mLockObject; }
        }
        private object mLockObject = new object();
     
        /// <summary>
        /// Default Values
        /// </summary>
        protected override Dictionary<string, object> DefaultValues
        {
            get
            {
                // Built once on first access and reused; the keys here are the only names Get and
                // Set are given by the properties below.
                if (mDefaultValues == null)
                {
                    mDefaultValues = new Dictionary<string,object>();
                    mDefaultValues.Add("ServiceCenterNumber", "init");
                    // Stored as a string because every value is read back through int.Parse; it
                    // must stay a valid integer of the SMSValidityPeriod enum.
                    mDefaultValues.Add("ValidityPeriod", 38102400.ToString());
                    mDefaultValues.Add("DeliveryReport", bool.FalseString);
                    mDefaultValues.Add("RequestReply", bool.FalseString);
                    // Kept as the integer form of SMSConnectionType, parsed by the ConnectionType
                    // getter.
                    mDefaultValues.Add("ConnectionType", 2.ToString());
                }

                return mDefaultValues;
            }
        }
        private Dictionary<string, object> mDefaultValues;

        /// <summary>
        /// Servicecenter Number
        /// </summary>
        public string ServiceCenterNumber
        {
            get { return Get("ServiceCenterNumber"); }
            set { Set("ServiceCenterNumber", value); }
        }

        /// <summary>
        /// Validity period for all outgoing messages
        /// </summary>
        public MBM.SMSValidityPeriod ValidityPeriod
        {
            // A stored value that is not an integer makes this getter throw FormatException.
            get { return (MBM.SMSValidityPeriod)int.Parse(Get("ValidityPeriod")); }
            set { Set("ValidityPeriod", ((int)value).ToString()); }
        }

        /// <summary>
        /// Is delivery report requested for all outgoing messages.
        /// </summary>
        public bool DeliveryReport
        {
            // bool.Parse accepts only "True" or "False" in any case, so the stored text must come
            // from bool.ToString or FalseString.
            get { return bool.Parse(Get("DeliveryReport")); }
            set { Set("DeliveryReport", value.ToString()); }
        }

        /// <summary>
        /// Reply path
        /// </summary>
        internal bool RequestReply
        {
            get { return bool.Parse(Get("RequestReply")); }
            set { Set("RequestReply", value.ToString()); }
        }

        /// <summary>
        /// SMS Connection Type
        /// </summary>
        internal MBM.SMSConnectionType ConnectionType
        {
            get { return (MBM.SMSConnectionType)int.Parse(Get("ConnectionType")); }
            set { Set("ConnectionType", ((int)value).ToString()); }
        }
    }
}
