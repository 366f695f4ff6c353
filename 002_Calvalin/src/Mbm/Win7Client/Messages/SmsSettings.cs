/*
 * Keeps SMS preferences as named string values in the Settings base class, which this class
 * configures with a per-user XML file name, a root tag, a lock object and a default table. Each
 * typed property converts on the way in and out: enums are stored as their integer text and bools
 * as Boolean text.
 */
using System;
using System.Collections.Generic;
using Calvalin.MBM.Common;
using Calvalin.MBM.Win7Client.Profiles;

namespace Calvalin.MBM.Win7Client.Messages {
internal class SmsSettings : Settings {
    /// <summary>
    /// One lock object per instance, handed to the base class through LockSettingsObject.
    /// </summary>
    private object mLockObject = new object();
    private Dictionary<string, object> mDefaultValues;
    internal string ServiceCenterNumber {
        get { return this.Get("ServiceCenterNumber"); }
        set { this.Set("ServiceCenterNumber", value); }
    }
    internal SMSValidityPeriod ValidityPeriod {
        // Int32.Parse throws on non-numeric text, and the cast does not check the range, so a
        // stored "99" yields an undefined enum value.
        get { return ((SMSValidityPeriod)Int32.Parse(this.Get("ValidityPeriod"))); }
        set { this.Set("ValidityPeriod", ((int)value).ToString()); }
    }
    internal bool DeliveryReport {
        // Boolean.Parse accepts "True" or "False" in any letter case and throws on anything else.
        get { return Boolean.Parse(this.Get("DeliveryReport")); }
        set { this.Set("DeliveryReport", value.ToString()); }
    }
    internal bool RequestReply {
        get { return Boolean.Parse(this.Get("RequestReply")); }
        set { this.Set("RequestReply", value.ToString()); }
    }
    internal SMSConnectionType ConnectionType {
        get { return ((SMSConnectionType)Int32.Parse(this.Get("ConnectionType"))); }
        set { this.Set("ConnectionType", ((int)value).ToString()); }
    }
    internal override string SettingsFileName {
        get { return ProfileManager.UserDataPath + "SmsSettings.xml"; } 
    }
    internal override string SettingsRootTagName {
        get { return "SmsSettings"; }
    }
    internal override object LockSettingsObject {
        get { return mLockObject; }
    }
    internal override Dictionary<string, object> DefaultValues {
        get {
            // The table is built on first access and then reused; the build is not done under the
            // lock.
            if (this.mDefaultValues == null) {
                this.mDefaultValues = new Dictionary<string, object>();
                this.mDefaultValues.Add("ServiceCenterNumber", "init");
                this.mDefaultValues.Add("ValidityPeriod", ((int)SMSValidityPeriod.MAX).ToString());
                this.mDefaultValues.Add("DeliveryReport", Boolean.FalseString);
                this.mDefaultValues.Add("RequestReply", Boolean.FalseString);
                this.mDefaultValues.Add("ConnectionType", ((int)SMSConnectionType.CONNECTION_TYPE_MBM).ToString());
            }
            return this.mDefaultValues;
        }
    }
}
}
