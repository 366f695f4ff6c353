using System;
using System.Xml.Linq;

namespace Calvalin.Mbm.Profile {
/// <summary>
/// Represents MbnProfile class, maintain profile info in xml file
/// </summary>
internal class MbnProfile {
    static XName PROFILE_XML_NAME = XName.Get("Name", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_DESCRIPTION = XName.Get("Description", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_ICON_FILE_PATH = XName.Get("ICONFilePath", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_IS_DEFAULT = XName.Get("IsDefault", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_PROFILE_CREATION_TYPE = XName.Get("ProfileCreationType", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_SUBSCRIBER_ID = XName.Get("SubscriberID", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_SIM_ICCID = XName.Get("SimIccID", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_HOME_PROVIDER_NAME = XName.Get("HomeProviderName", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_AUTO_CONNECT_ON_INTERNET = XName.Get("AutoConnectOnInternet", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_CONNECTION_MODE = XName.Get("ConnectionMode", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_CONTEXT = XName.Get("Context", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_ACCESS_STRING = XName.Get("AccessString", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_USER_LOG_ON_CRED = XName.Get("UserLogonCred", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_USER_NAME = XName.Get("UserName", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_IGNORE_PASSWORD = XName.Get("IgnorePassword", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_PASSWORD = XName.Get("Password", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_COMPRESSION = XName.Get("Compression", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_AUTH_PROTOCOL = XName.Get("AuthProtocol", "http://www.microsoft.com/networking/WWAN/profile/v1");
    static XName PROFILE_XML_ROOT = XName.Get("MBNProfile", "http://www.microsoft.com/networking/WWAN/profile/v1");

    /// <summary>
    /// Same namespace as the XName fields; elements without it are not found by any accessor.
    /// </summary>
    private const string PROFILE_XML_NAMESPACE = "http://www.microsoft.com/networking/WWAN/profile/v1";
    private string m_xml;
    public string XML {
        get { return m_xml; }
        set { this.m_xml = value; }
    }
    public string Name {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_NAME); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_NAME, value); }
    }
    public string Description {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_DESCRIPTION); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_DESCRIPTION, value); }
    }
    public string ICONFilePath {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_ICON_FILE_PATH); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_ICON_FILE_PATH, value); }
    }
    public bool IsDefault {
        // A missing element or text other than "true"/"false" (case-insensitive) reads as false.
        get { bool isDefault = false; string isdefault = this.GetMbnProfileValue(MbnProfile.PROFILE_XML_IS_DEFAULT); Boolean.TryParse(isdefault, out isDefault); return isDefault; }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_IS_DEFAULT, value == true ? "true" : "false"); }
    }
    public Profilecreationtype ProfileCreationType {
        // Matches the stored text against enum names, case-sensitive; a missing or unknown value
        // reads as UserProvisioned.
        get { Profilecreationtype profileCreationType = Profilecreationtype.UserProvisioned; string creationType = this.GetMbnProfileValue(MbnProfile.PROFILE_XML_PROFILE_CREATION_TYPE); foreach (Profilecreationtype value in Enum.GetValues(typeof(Profilecreationtype))) { if (value.ToString().Equals(creationType)) { profileCreationType = value; break; } } return profileCreationType; }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_PROFILE_CREATION_TYPE, value.ToString()); }
    }
    public string SubscriberID {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_SUBSCRIBER_ID); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_SUBSCRIBER_ID, value); }
    }
    public string SimIccID {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_SIM_ICCID); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_SIM_ICCID, value); }
    }
    public string HomeProviderName {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_HOME_PROVIDER_NAME); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_HOME_PROVIDER_NAME, value); }
    }
    public bool AutoConnectOnInternet {
        get { bool autoconnect = false; string autoconnecton = this.GetMbnProfileValue(MbnProfile.PROFILE_XML_AUTO_CONNECT_ON_INTERNET); Boolean.TryParse(autoconnecton, out autoconnect); return autoconnect; }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_AUTO_CONNECT_ON_INTERNET, value == true ? "true" : "false"); }
    }
    public string ConnectionMode {
        get { return this.GetMbnProfileValue(MbnProfile.PROFILE_XML_CONNECTION_MODE); }
        set { this.SetMbnProfileValue(MbnProfile.PROFILE_XML_CONNECTION_MODE, value); }
    }
    public string AccessString {
        // Access string, compression and auth protocol live under the Context element, not the
        // root.
        get { return this.GetContextValue(MbnProfile.PROFILE_XML_ACCESS_STRING); }
        set { this.SetContextValue(MbnProfile.PROFILE_XML_ACCESS_STRING, value); }
    }
    public string UserName {
        // User name, password and the ignore flag live two levels down, under Context then
        // UserLogonCred.
        get { return this.GetUserCredValue(MbnProfile.PROFILE_XML_USER_NAME); }
        set { this.SetUserCredValue(MbnProfile.PROFILE_XML_USER_NAME, value); }
    }
    public bool IgnorePassword {
        get { bool issave = false; string ignorepassword = this.GetUserCredValue(MbnProfile.PROFILE_XML_IGNORE_PASSWORD); Boolean.TryParse(ignorepassword, out issave); return issave; }
        set { this.SetUserCredValue(MbnProfile.PROFILE_XML_IGNORE_PASSWORD, value == true ? "true" : "false"); }
    }
    public string Password {
        get { return this.GetUserCredValue(MbnProfile.PROFILE_XML_PASSWORD); }
        set { this.SetUserCredValue(MbnProfile.PROFILE_XML_PASSWORD, value); }
    }
    public Compressions Compression {
        // An unknown or missing value reads as DISABLE, so reading then writing back replaces it
        // with DISABLE.
        get { Compressions compression = Compressions.DISABLE; string compr = this.GetContextValue(MbnProfile.PROFILE_XML_COMPRESSION); foreach (Compressions c in Enum.GetValues(typeof(Compressions))) { if (c.ToString().Equals(compr)) { compression = c; break; } } return compression; }
        set { this.SetContextValue(MbnProfile.PROFILE_XML_COMPRESSION, value.ToString()); }
    }
    public AuthProtocols AuthProtocol {
        // An unknown or missing value reads as NONE; matching is case-sensitive on the enum name.
        get { AuthProtocols authProtocol = AuthProtocols.NONE; string ap = this.GetContextValue(MbnProfile.PROFILE_XML_AUTH_PROTOCOL); foreach (AuthProtocols p in Enum.GetValues(typeof(AuthProtocols))) { if (p.ToString().Equals(ap)) { authProtocol = p; break; } } return authProtocol; }
        set { this.SetContextValue(MbnProfile.PROFILE_XML_AUTH_PROTOCOL, value.ToString()); }
    }

    /// <summary>
    /// MbnProfile class contructor
    /// </summary>
    public MbnProfile() {
        // Starts as an empty MBNProfile root in the profile namespace; setters add child elements
        // on demand.
        this.m_xml = new XElement(MbnProfile.PROFILE_XML_ROOT).ToString();
    }

    /// <summary>
    /// MbnProfile class contructor
    /// </summary>
    /// <param name="xml">The input profile xml string</param>
    public MbnProfile(string xml) {
        // The string is not checked here; malformed XML only throws on the first property access.
        this.m_xml = xml;
    }

    /// <summary>
    /// Define == operator to compare Name, IsDefault, and ConnectionMode of two MbnProfile objects
    /// </summary>
    /// <param name="p1">The first MbnProfile to be compared</param>
    /// <param name="p2">The second MbnProfile to be compared</param>
    public static bool operator ==(MbnProfile p1, MbnProfile p2) {
        if (object.ReferenceEquals(p1, p2)) return true;
        if (object.ReferenceEquals(p1, null) || object.ReferenceEquals(p2, null)) return false;
        return (p1.ConnectionMode == p2.ConnectionMode && p1.IsDefault == p2.IsDefault && p1.Name == p2.Name);
    }

    /// <summary>
    /// Define != operator to compare Name, IsDefault, and ConnectionMode of two MbnProfile objects
    /// </summary>
    /// <param name="p1">The first MbnProfile to be compared</param>
    /// <param name="p2">The second MbnProfile to be compared</param>
    public static bool operator !=(MbnProfile p1, MbnProfile p2) {
        return !(p1 == p2);
    }

    /// <summary>
    /// Get the hash code for this object
    /// </summary>
    /// <returns>The hash code</returns>
    public override int GetHashCode() {
        // Hash code and Equals stay reference-based, so they can disagree with ==; collections
        // keyed on MbnProfile use identity, not these three fields.
        return base.GetHashCode();
    }

    /// <summary>
    /// Determines whether the given object is this same instance
    /// </summary>
    /// <param name="obj">The object to be compared with</param>
    public override bool Equals(object obj) {
        return base.Equals(obj);
    }

    /// <summary>
    /// Get the MBN profile tag value
    /// </summary>
    /// <param name="tag">The MBN profile xml tag</param>
    /// <returns>The tag value</returns>
    private string GetMbnProfileValue(XName tag) {
        // Parsed fresh on each call, so a change made to XML from outside is seen at once.
        XElement root = XElement.Parse(this.m_xml);
        // A missing element reads as an empty string, not null.
        if (root.Element(tag) == null) return string.Empty;
        return root.Element(tag).Value;
    }

    /// <summary>
    /// Set the MBN profile tag value
    /// </summary>
    /// <param name="tag">The MBN profile xml tag</param>
    /// <param name="value">The tag value</param>
    private void SetMbnProfileValue(XName tag, string value) {
        XElement root = XElement.Parse(this.m_xml);
        // Only the first matching element is read or updated; duplicates are left as they are.
        if (root.Element(tag) != null) root.Element(tag).Value = value;
        else root.Add(new XElement(tag, value));
        this.m_xml = root.ToString();
    }

    /// <summary>
    /// Get the MBN profile context tag value
    /// </summary>
    /// <param name="tag">The MBN profile context xml tag</param>
    /// <returns>The tag value</returns>
    private string GetContextValue(XName tag) {
        XElement root = XElement.Parse(this.m_xml);
        XElement context = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        // No Context element reads as an empty string, like a missing tag.
        if (context == null) return "";
        if (context.Element(tag) == null) return string.Empty;
        return context.Element(tag).Value;
    }

    /// <summary>
    /// Set the MBN profile context tag value
    /// </summary>
    /// <param name="tag">The MBN profile context xml tag</param>
    /// <param name="value">The tag value</param>
    private void SetContextValue(XName tag, string value) {
        XElement root = XElement.Parse(this.m_xml);
        XElement context = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        // Context is created only when a value is written, so reads never add elements.
        if (context == null) {
            root.Add(new XElement(MbnProfile.PROFILE_XML_CONTEXT));
            context = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        }
        if (context.Element(tag) != null) context.Element(tag).Value = value;
        else context.Add(new XElement(tag, value));
        this.m_xml = root.ToString();
    }

    /// <summary>
    /// Get the MBN profile user credential value
    /// </summary>
    /// <param name="tag">The MBN profile usercredential xml tag</param>
    /// <returns>The tag value</returns>
    private string GetUserCredValue(XName tag) {
        XElement root = XElement.Parse(this.m_xml);
        // root is reused to walk down Context then UserLogonCred; each missing level returns an
        // empty string.
        root = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        if (root == null) return "";
        root = root.Element(MbnProfile.PROFILE_XML_USER_LOG_ON_CRED);
        if (root == null) return "";
        if (root.Element(tag) == null) return string.Empty;
        return root.Element(tag).Value;
    }

    /// <summary>
    /// Set the MBN profile user credential tag value
    /// </summary>
    /// <param name="tag">The MBN profile user credential xml tag</param>
    /// <param name="value">The tag value</param>
    private void SetUserCredValue(XName tag, string value) {
        XElement root = XElement.Parse(this.m_xml);
        XElement context = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        // Missing Context and UserLogonCred are both created before the value is set, so setting a
        // password on a fresh profile yields root/Context/UserLogonCred/Password.
        if (context == null) {
            root.Add(new XElement(MbnProfile.PROFILE_XML_CONTEXT));
            context = root.Element(MbnProfile.PROFILE_XML_CONTEXT);
        }
        XElement cred = context.Element(MbnProfile.PROFILE_XML_USER_LOG_ON_CRED);
        if (cred == null) {
            context.Add(new XElement(MbnProfile.PROFILE_XML_USER_LOG_ON_CRED));
            cred = context.Element(MbnProfile.PROFILE_XML_USER_LOG_ON_CRED);
        }
        if (cred.Element(tag) != null) cred.Element(tag).Value = value;
        else cred.Add(new XElement(tag, value));
        this.m_xml = root.ToString();

    }

    /// <summary>
    /// Set the given input xml string's IsDefault value
    /// </summary>
    /// <param name="xml">The input MBN profile xml string</param>
    /// <param name="value">True for setting IsDefault to true</param>
    /// <returns>The updated xml string</returns>
    public static string SetXmlIsDefault(string xml, bool value) {
        XElement root = XElement.Parse(xml);
        if (root.Element(MbnProfile.PROFILE_XML_IS_DEFAULT) != null) root.Element(MbnProfile.PROFILE_XML_IS_DEFAULT).Value =
            value ? "true" : "false";
        else root.Add(new XElement(MbnProfile.PROFILE_XML_IS_DEFAULT, value ? "true" : "false"));
        return root.ToString();
    }

    /// <summary>
    /// Indicating MBN profile ProfileCreationType
    /// </summary>
    internal enum Profilecreationtype {
        UserProvisioned,
        AdminProvisioned,
        OperatorProvisioned,
        DeviceProvisioned
    }
    /// <summary>
    /// Indicating MBN profile AuthProtocol
    /// </summary>
    internal enum AuthProtocols {
        NONE,
        PAP,
        CHAP,
        MsCHAPV2
    }
    /// <summary>
    /// Indicating MBN profile Compression
    /// </summary>
    internal enum Compressions {
        ENABLE,
        DISABLE
    }
}
}
