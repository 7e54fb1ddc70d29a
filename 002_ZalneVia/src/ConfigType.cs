namespace ZalneVia
{
    /// <summary>
    /// 설정 저장 방식 (GetUserConfig 의 int 설정종류 인자)
    /// </summary>
    public enum ConfigType : int
    {
        /// <summary>파일(XmlConfig, *.dat)에 저장</summary>
        Dat = 0,
        /// <summary>DB 사용자설정(통합설정)에 저장</summary>
        Integrated = 1
    }

    /// <summary>
    /// 설정 저장 방식 (ConfigType 과 같은 값)
    /// </summary>
    public enum UserConfigSaveType : int
    {
        /// <summary>파일에 저장 (= ConfigType.Dat)</summary>
        IniFile = ConfigType.Dat
    }

    /// <summary>
    /// 설정 관련 정의
    /// </summary>
    public static class MjConfig
    {
        /// <summary>
        /// 설정 저장 방식 (ConfigType 과 같은 값)
        /// </summary>
        public enum MjConfigType : int
        {
            /// <summary>DB 사용자설정 (= ConfigType.Integrated)</summary>
            CONFIG = ConfigType.Integrated
        }
    }
}
