/*
 * Defines the user-scoped settings the SMS program keeps between runs: saved login values with
 * their save and auto-login flags, the recent and stored message lists, and the URL for the server
 * address list. All access goes through the single Default instance. Each property reads and
 * writes the base indexer under its own name. Changes stay in memory until Save is called, as
 * MainWindow does after adding a recent message.
 */
namespace lorlano.Properties
{
    /// <summary>
    /// 사용자 환경설정 (로그인 정보, 보관/최근 문자, 서버주소 확인 url)
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one instance so that property access is serialized across
        /// threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User-scoped, so each Windows user gets a separate stored value. The default is an empty
        /// string, not null.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LoginId
        {
            get { return ((string)(this["LoginId"])); }
            set { this["LoginId"] = value; }
        }

        /// <summary>
        /// Holds the password exactly as assigned, because this class applies no encoding of its
        /// own.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LoginPw
        {
            get { return ((string)(this["LoginPw"])); }
            set { this["LoginPw"] = value; }
        }

        /// <summary>
        /// These flags default to false, so nothing is remembered or applied automatically until
        /// they are set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoginIdSave
        {
            get { return ((bool)(this["LoginIdSave"])); }
            set { this["LoginIdSave"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoginPwSave
        {
            get { return ((bool)(this["LoginPwSave"])); }
            set { this["LoginPwSave"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoLogin
        {
            get { return ((bool)(this["AutoLogin"])); }
            set { this["AutoLogin"] = value; }
        }

        /// <summary>
        /// 최근 보낸 문자를 최근순으로 보기
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Recent
        {
            // Only a stored flag. The ordering it names is applied wherever it is read.
            get { return ((bool)(this["Recent"])); }
            set { this["Recent"] = value; }
        }

        /// <summary>
        /// 최근 보낸 문자 (보낸 순서대로 추가)
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection MyRecentSmsContents
        {
            // The default is an empty serialized string array, so the getter yields an empty
            // collection and MainWindow can call Add without a null check. An entry with a title
            // is stored as a bracketed title prefix followed by the body.
            get { return ((global::System.Collections.Specialized.StringCollection)(this["MyRecentSmsContents"])); }
            set { this["MyRecentSmsContents"] = value; }
        }

        /// <summary>
        /// 내 문자함에 보관한 문자
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection MySaveSmsContents
        {
            // Uses the same empty-array default, so it starts as an empty collection.
            get { return ((global::System.Collections.Specialized.StringCollection)(this["MySaveSmsContents"])); }
            set { this["MySaveSmsContents"] = value; }
        }

        /// <summary>
        /// 서버주소 목록을 받아오는 url (ServerAddressUtil)
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/serverinfo/server-address-checker.php")]
        public string ServerAddressCheckerUrl
        {
            // Because it is user-scoped, a saved value overrides the built-in default for the
            // current user only.
            get { return ((string)(this["ServerAddressCheckerUrl"])); }
            set { this["ServerAddressCheckerUrl"] = value; }
        }
    }
}
