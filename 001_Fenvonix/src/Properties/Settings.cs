// Fenvonix.Properties.Settings: the per-user settings the program reads and writes
// (Settings.Default.X), with a default value for each, on ApplicationSettingsBase so that
// Upgrade(), Save(), SettingChanging and the indexer work.
namespace Fenvonix.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this one instance so that reads and writes through the indexer take a
        /// lock, and returns that same object, which is why the cast back to Settings holds. The
        /// static initializer runs once, when the type is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Default hands out that one shared instance, so every Settings.Default.X in the program
        /// reads and writes the same values, and a change made in one window is seen everywhere at
        /// once, before any Save().
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Unlike the other bool settings here, this one defaults to True, so a user with nothing
        /// stored reads true until false is assigned and saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired
        {
            // The indexer key must match the property name exactly, because the base class builds
            // its list of settings from the property names. A key that matches none fails when it
            // is looked up at run time, not when compiled.
            get { return ((bool)(this["UpgradeRequired"])); }
            // Assigning through the indexer raises SettingChanging first. If a handler cancels,
            // the old value stays. An accepted value lives only in memory until Save() writes it
            // to the user's settings file.
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>
        /// UserScopedSetting makes each property in this class per user and writable. Stored values
        /// are loaded on first read, and the DefaultSettingValue text is used only when the user
        /// has no stored value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAllowMultipleInstances
        {
            // The cast unboxes whatever the indexer returns, so the stored value must be a bool.
            // The same holds for every int, double and DateTime property below.
            get { return ((bool)(this["IsAllowMultipleInstances"])); }
            set { this["IsAllowMultipleInstances"] = value; }
        }

        /// <summary>
        /// When no stored value exists, the type's converter turns the attribute text into a
        /// DateTime, so that text must stay in a form the converter parses.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2014-02-06")]
        public global::System.DateTime LastRunDate
        {
            get { return ((global::System.DateTime)(this["LastRunDate"])); }
            // Assigning a new date changes only the shared in-memory instance; the file keeps the
            // earlier value until Save() runs.
            set { this["LastRunDate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DB_PASSWD
        {
            // String settings come back through a plain cast, with no parsing: the getter returns
            // exactly the text last assigned or loaded.
            get { return ((string)(this["DB_PASSWD"])); }
            set { this["DB_PASSWD"] = value; }
        }

        /// <summary>
        /// The default text "0" is parsed as an int, so a user with nothing stored reads 0. Writing
        /// a value of another type through the indexer would make this cast fail on the next read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DB_NetworkSvType
        {
            get { return ((int)(this["DB_NetworkSvType"])); }
            set { this["DB_NetworkSvType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DB_NetworkPath
        {
            get { return ((string)(this["DB_NetworkPath"])); }
            set { this["DB_NetworkPath"] = value; }
        }

        /// <summary>
        /// DB_NetworkSvType, DB_NetworkPath and this setting share the DB_Network prefix. Each is
        /// stored and read on its own, so nothing here keeps them consistent with one another.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DB_NetworkDrive
        {
            get { return ((string)(this["DB_NetworkDrive"])); }
            set { this["DB_NetworkDrive"] = value; }
        }

        /// <summary>
        /// The culture name is kept as plain text, with default "ko-KR". Any code that reads it
        /// must turn it into a culture itself.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ko-KR")]
        public string Language
        {
            get { return ((string)(this["Language"])); }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// The Login1 keys and the Login2 keys after them are two sets of five settings. Each set
        /// has the same suffixes (ID, Passwd, PasswdSaved, Auto, IdRecent), the same types and the
        /// same defaults.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login1ID
        {
            get { return ((string)(this["Login1ID"])); }
            set { this["Login1ID"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login1Passwd
        {
            get { return ((string)(this["Login1Passwd"])); }
            set { this["Login1Passwd"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Login1PasswdSaved
        {
            // The bool settings in each login set start false, so a new user begins with both
            // flags off for both sets.
            get { return ((bool)(this["Login1PasswdSaved"])); }
            set { this["Login1PasswdSaved"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Login1Auto
        {
            get { return ((bool)(this["Login1Auto"])); }
            set { this["Login1Auto"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login1IdRecent
        {
            // Login1IdRecent is a separate key from Login1ID. Writing one never changes the other.
            get { return ((string)(this["Login1IdRecent"])); }
            set { this["Login1IdRecent"] = value; }
        }

        /// <summary>
        /// Login2ID begins the second set, which mirrors Login1 key for key.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login2ID
        {
            get { return ((string)(this["Login2ID"])); }
            set { this["Login2ID"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login2Passwd
        {
            get { return ((string)(this["Login2Passwd"])); }
            set { this["Login2Passwd"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Login2PasswdSaved
        {
            get { return ((bool)(this["Login2PasswdSaved"])); }
            set { this["Login2PasswdSaved"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Login2Auto
        {
            get { return ((bool)(this["Login2Auto"])); }
            set { this["Login2Auto"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login2IdRecent
        {
            get { return ((string)(this["Login2IdRecent"])); }
            set { this["Login2IdRecent"] = value; }
        }

        /// <summary>
        /// AppIntroSkip, AppQuitSkip and QuickMenuSkip all default to False, so each reads false
        /// until it is set and saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AppIntroSkip
        {
            get { return ((bool)(this["AppIntroSkip"])); }
            set { this["AppIntroSkip"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AppQuitSkip
        {
            get { return ((bool)(this["AppQuitSkip"])); }
            set { this["AppQuitSkip"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool QuickMenuSkip
        {
            get { return ((bool)(this["QuickMenuSkip"])); }
            set { this["QuickMenuSkip"] = value; }
        }

        /// <summary>
        /// An int counter kept per user. Because writes stay in memory until Save(), a count raised
        /// but never saved is lost when the program ends.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CSLogin_SuccCnt
        {
            get { return ((int)(this["CSLogin_SuccCnt"])); }
            set { this["CSLogin_SuccCnt"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CSLogin_SuccKey
        {
            // A string setting that is read and written on its own, independent of CSLogin_SuccCnt
            // above.
            get { return ((string)(this["CSLogin_SuccKey"])); }
            set { this["CSLogin_SuccKey"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BRegistration
        {
            // BRegistration, Serialnum and UseDay are three separate string settings. Any format
            // they follow is set by the code that writes them, not by this class.
            get { return ((string)(this["BRegistration"])); }
            set { this["BRegistration"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Serialnum
        {
            get { return ((string)(this["Serialnum"])); }
            set { this["Serialnum"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UseDay
        {
            get { return ((string)(this["UseDay"])); }
            set { this["UseDay"] = value; }
        }

        /// <summary>
        /// Declared as a string although its default text is "0", so readers get the string "0",
        /// not a number, and must convert it themselves.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string UsePosMac
        {
            get { return ((string)(this["UsePosMac"])); }
            set { this["UsePosMac"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ExcelExtension
        {
            // The default "0" is parsed into the int 0 for a user with nothing stored.
            get { return ((int)(this["ExcelExtension"])); }
            set { this["ExcelExtension"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImportExcelPath_Employee
        {
            get { return ((string)(this["ImportExcelPath_Employee"])); }
            set { this["ImportExcelPath_Employee"] = value; }
        }

        /// <summary>
        /// The default text "96" is converted to the double 96.0. A stored value must be a double
        /// for the unboxing cast in the getter to succeed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("96")]
        public double PrintControl
        {
            get { return ((double)(this["PrintControl"])); }
            set { this["PrintControl"] = value; }
        }

        /// <summary>
        /// Printer_ETax, Printer_Tax and the printer groups that follow each keep a printer name as
        /// text, one setting per document kind.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer_ETax
        {
            get { return ((string)(this["Printer_ETax"])); }
            set { this["Printer_ETax"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer_Tax
        {
            get { return ((string)(this["Printer_Tax"])); }
            set { this["Printer_Tax"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer_Estimate
        {
            get { return ((string)(this["Printer_Estimate"])); }
            set { this["Printer_Estimate"] = value; }
        }

        /// <summary>
        /// The left and up margins of each printer group are strings with default "0", so a caller
        /// that uses them as numbers has to parse them first.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_Estimate_LeftMargin
        {
            get { return ((string)(this["Printer_Estimate_LeftMargin"])); }
            set { this["Printer_Estimate_LeftMargin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_Estimate_UpMargin
        {
            get { return ((string)(this["Printer_Estimate_UpMargin"])); }
            set { this["Printer_Estimate_UpMargin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer_WorkOrd
        {
            get { return ((string)(this["Printer_WorkOrd"])); }
            set { this["Printer_WorkOrd"] = value; }
        }

        /// <summary>
        /// The WorkOrd margins follow the same string pattern as the Estimate margins above.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_WorkOrd_LeftMargin
        {
            get { return ((string)(this["Printer_WorkOrd_LeftMargin"])); }
            set { this["Printer_WorkOrd_LeftMargin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_WorkOrd_UpMargin
        {
            get { return ((string)(this["Printer_WorkOrd_UpMargin"])); }
            set { this["Printer_WorkOrd_UpMargin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer_WorkReceipt
        {
            get { return ((string)(this["Printer_WorkReceipt"])); }
            set { this["Printer_WorkReceipt"] = value; }
        }

        /// <summary>
        /// The WorkReceipt margins again are strings, each defaulting to the text "0".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_WorkReceipt_LeftMargin
        {
            get { return ((string)(this["Printer_WorkReceipt_LeftMargin"])); }
            set { this["Printer_WorkReceipt_LeftMargin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string Printer_WorkReceipt_UpMargin
        {
            get { return ((string)(this["Printer_WorkReceipt_UpMargin"])); }
            set { this["Printer_WorkReceipt_UpMargin"] = value; }
        }

        /// <summary>
        /// The port name is kept as text, with default COM1. Receipt_Rate below is also text,
        /// "9600", not an int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string Receipt_ComPort
        {
            get { return ((string)(this["Receipt_ComPort"])); }
            set { this["Receipt_ComPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9600")]
        public string Receipt_Rate
        {
            get { return ((string)(this["Receipt_Rate"])); }
            set { this["Receipt_Rate"] = value; }
        }

        /// <summary>
        /// Unlike the rate, the print type is an int, so its default text "0" becomes 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Receipt_PrintType
        {
            get { return ((int)(this["Receipt_PrintType"])); }
            set { this["Receipt_PrintType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CustomerMemo_Printer
        {
            get { return ((string)(this["CustomerMemo_Printer"])); }
            set { this["CustomerMemo_Printer"] = value; }
        }

        /// <summary>
        /// The CustomerMemo group repeats the Receipt group's shape (port COM1, rate "9600" as
        /// text, print type as int) and adds CustomerMemo_CC_Type.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string CustomerMemo_ComPort
        {
            get { return ((string)(this["CustomerMemo_ComPort"])); }
            set { this["CustomerMemo_ComPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9600")]
        public string CustomerMemo_Rate
        {
            get { return ((string)(this["CustomerMemo_Rate"])); }
            set { this["CustomerMemo_Rate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CustomerMemo_PrintType
        {
            get { return ((int)(this["CustomerMemo_PrintType"])); }
            set { this["CustomerMemo_PrintType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CustomerMemo_CC_Type
        {
            // CustomerMemo_CC_Type is an int with default 0, read through the same unboxing cast
            // as the other int settings.
            get { return ((int)(this["CustomerMemo_CC_Type"])); }
            set { this["CustomerMemo_CC_Type"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HomeTaxCompSn
        {
            // The HomeTax group is four strings plus a bool. Each is stored separately, so saving
            // one does not save or clear the rest.
            get { return ((string)(this["HomeTaxCompSn"])); }
            set { this["HomeTaxCompSn"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HomeTaxPwd
        {
            get { return ((string)(this["HomeTaxPwd"])); }
            set { this["HomeTaxPwd"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HomeTaxTinNo
        {
            get { return ((string)(this["HomeTaxTinNo"])); }
            set { this["HomeTaxTinNo"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HomeTaxCookies
        {
            // The cookie data is held as one string. Any structure inside it belongs to the code
            // that writes and reads it.
            get { return ((string)(this["HomeTaxCookies"])); }
            set { this["HomeTaxCookies"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HomeTaxLocation
        {
            get { return ((string)(this["HomeTaxLocation"])); }
            set { this["HomeTaxLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsHomeTax_Chrome
        {
            // IsHomeTax_Chrome is the only bool in the HomeTax group, and it starts false.
            get { return ((bool)(this["IsHomeTax_Chrome"])); }
            set { this["IsHomeTax_Chrome"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindowBackgroundImg
        {
            // The MainWindowBackground group pairs an image path and a color, both strings, with a
            // bool flag and an int tile mode.
            get { return ((string)(this["MainWindowBackgroundImg"])); }
            set { this["MainWindowBackgroundImg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindowBackgroundImgClear
        {
            get { return ((bool)(this["MainWindowBackgroundImgClear"])); }
            set { this["MainWindowBackgroundImgClear"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindowBackgroundColor
        {
            get { return ((string)(this["MainWindowBackgroundColor"])); }
            set { this["MainWindowBackgroundColor"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MainWindowBackgroundTileMode
        {
            // The tile mode is an int, with default 0.
            get { return ((int)(this["MainWindowBackgroundTileMode"])); }
            set { this["MainWindowBackgroundTileMode"] = value; }
        }

        /// <summary>
        /// A stored user value always overrides this attribute default. So changing the default
        /// text here reaches only users who have nothing stored for this key.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/serverinfo/server-address-checker.php")]
        public string ServerAddressCheckerUrl
        {
            get { return ((string)(this["ServerAddressCheckerUrl"])); }
            // As with every setter here, the new value is in memory only until Save() is called on
            // Default.
            set { this["ServerAddressCheckerUrl"] = value; }
        }
    }
}
