/******************************************************************************
 * 다음 주소 검색 API의 반환 정보
 * https://postcode.map.daum.net/guide#About
 ******************************************************************************/

namespace MjWpfForms.ZipCode
{
    ////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 다음 주소 검색 API의 반환 정보
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////
    public struct PostCodeData
    {
        /// <summary>
        /// All members are public string fields of a value type, so assigning a PostCodeData copies
        /// every reference, and a default instance leaves each field null.
        /// </summary>
        public string zonecode;
        public string address;
        /// <summary>
        /// Each address field with an English counterpart sits beside it under the same name plus
        /// the English suffix.
        /// </summary>
        public string addressEnglish;
        public string addressType;
        public string userSelectedType;
        public string noSelected;
        public string userLanguageType;
        public string roadAddress;
        public string roadAddressEnglish;
        public string jibunAddress;
        public string jibunAddressEnglish;
        public string autoRoadAddress;
        public string autoRoadAddressEnglish;
        public string autoJibunAddress;
        public string autoJibunAddressEnglish;
        public string buildingCode;
        public string buildingName;
        /// <summary>
        /// Values such as apartment, noSelected and the code fields are kept as text, so any check
        /// on them is a string comparison.
        /// </summary>
        public string apartment;
        public string sido;
        public string sigungu;
        public string sigunguCode;
        public string roadnameCode;
        public string bcode;
        public string roadname;
        public string bname;
        public string bname1;
        public string bname2;
        public string hname;
        public string query;
        /// <summary>
        /// postcode, postcode1, postcode2 and postcostSeq are independent fields; nothing here
        /// joins or checks them against each other.
        /// </summary>
        public string postcode;
        public string postcode1;
        public string postcode2;
        public string postcodeSeq;


    } // PostCodeData
}
