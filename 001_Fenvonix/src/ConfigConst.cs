namespace Fenvonix
{
    /// <summary>
    /// 화면 설정(IConfigManager)에 쓰는 키 이름
    /// </summary>
    public static class ConfigConst
    {
        /// <summary>전자세금계산서관리: 로그인 후 자동 조회를 하지 않음 (ETaxV3ManageUC 가 같은 키로 읽는다)</summary>
        public const string 국세청_전자세금계산서_로그인_자동조회_사용안함 = "국세청_전자세금계산서_로그인_자동조회_사용안함";
    }
}
