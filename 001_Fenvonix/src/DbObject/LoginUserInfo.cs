/*
 * Holds the logged-in user's identity, office, storehouse and permission flags as settable
 * properties; the two string codes are computed from their integer counterparts.
 */
namespace Fenvonix.DbObject
{
    /// <summary>
    /// 로그인 사용자 용 객체
    /// </summary>
    class LoginUserInfo
    {
        public int UserCode { get; set; }
        public string UserName { get; set; }
        public string UserID { get; set; }
        public int OfficeCode { get; set; }
        /// <summary>
        /// Computed on each read, so an OfficeCode of 12 reads as "12".
        /// </summary>
        public string OfficeCodeStr { get { return OfficeCode.ToString(); } }
        public string OfficeName { get; set; }
        public int StoreHouseCode { get; set; }
        public string StoreHouseCodeStr { get { return StoreHouseCode.ToString(); } }
        public string StoreHouseName { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsOfficeAdmin { get; set; }
        /// <summary>
        /// A separate stored flag, not derived from IsAdmin or IsOfficeAdmin; whoever sets those
        /// must set it too.
        /// </summary>
        public bool IsAdminOrOfficeAdmin { get; set; }
        public bool IsWeblinkLimitYn { get; set; }
        public bool IsPriceInfoLimit { get; set; }

    }
}
