namespace ZalneVia
{
    /// <summary>
    /// 프로그램 종류. 값은 서버(DB, 웹)에서 쓰는 프로그램 코드이다.
    /// </summary>
    public enum AppKinds : int
    {
        /// <summary>정비 관리 프로그램 (Fenvonix, 프로그램 코드 20)</summary>
        CS = 20
    }
}
