/*
 * Loads and answers the permission flags of one authority group. Call LoadAllAuthority first: it
 * runs the AuthorityPatch check, then fills m_data with one flag set per item code from
 * authority_set and fills m_itemNames from the translated authority_item table. GetValue decides
 * each query in a fixed order: group 1 always gets the admin value, group 2 gets it for all but
 * three item codes, then the stored flag, and last the default. CheckAuth adds a warning box on
 * denial, which uses m_itemNames for the item's name. The many properties are fixed GetValue
 * queries, some with their own shortcut for groups 1 and 2.
 */
using static Fenvonix.Modules.FillComboBoxUtil;
using ZalneVia;
using ZalneVia.DB;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Authority : 권한
    /// </summary>
    class Authority
    {
        /// <summary>
        /// 권한 설정 데이타
        /// </summary>
        Dictionary<string, AuthoritySetting> m_data;
        /// <summary>
        /// Maps an item code to its display name. It is filled by the second query in
        /// LoadAllAuthority and is read only by GetItemName for warning text.
        /// </summary>
        Dictionary<string, string> m_itemNames;
        /// <summary>
        /// Set once in the constructor. It picks the authority_set rows to load, and the values 1
        /// and 2 also drive the IsAdmin and IsOfficeAdmin shortcuts.
        /// </summary>
        public int AuthGroupCode { get; private set; }
        Database m_db = null;
        /// <summary>
        /// Nothing is read here. Until LoadAllAuthority succeeds, m_data is empty, so queries from
        /// other groups fall through to their default values.
        /// </summary>
        public Authority(Database _db, int _authGroupCode)
        {
            m_db = _db;
            AuthGroupCode = _authGroupCode;
            m_data = new Dictionary<string, AuthoritySetting>();
            m_itemNames = new Dictionary<string, string>();
        }

        /// <summary>
        /// An unknown code gives an empty string, so the warning still formats, with empty
        /// brackets.
        /// </summary>
        private string GetItemName(string _authItemCode)
        {
            string authItemName;
            if (!m_itemNames.TryGetValue(_authItemCode, out authItemName)) return string.Empty;

            return authItemName;
        }
        /// <summary>
        /// 최고관리자 여부
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                if (AuthGroupCode == 1) return true;

                return false;
            }
        }
        /// <summary>
        /// 지사관리자 여부
        /// </summary>
        public bool IsOfficeAdmin
        {
            get
            {
                if (AuthGroupCode == 2) return true;

                return false;
            }
        }
        /// <summary>
        /// 최고관리자,지사관리자 여부
        /// </summary>
        public bool IsAdminOrOfficeAdmin
        {
            get
            {
                if (AuthGroupCode == 1 || AuthGroupCode == 2) return true;

                return false;
            }
        }
        /// <summary>
        /// 권한 정보를 호출하여 변수에 저장
        /// </summary>
        /// <returns></returns>
        public bool LoadAllAuthority()
        {
            // If the patch check fails, the method returns before the Clear, so any flags loaded
            // earlier stay in m_data.
            AuthorityPatch authPatch = new AuthorityPatch(m_db);
            if (!authPatch.CheckPatch())
            {
                return false;
            }
            #region Data
            m_data.Clear();

            // Group 1 needs no stored flags because GetValue returns the admin value before it
            // looks at m_data. For this group m_itemNames is also left as it was.
            if (IsAdmin) return true;

            // AuthGroupCode is an int, so only digits are added to the statement.
            string sql = @"SELECT auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow FROM authority_set WHERE auth_group_code = " + AuthGroupCode.ToString();

            try
            {
                DbDataReader dr;
                if (!m_db.ExecuteReader(sql, out dr, true)) { return false; }

                while (dr.Read())
                {
                    // Columns are read by position in SELECT order: 1 view, 2 input, 3 edit, 4
                    // delete. A value that is not a boolean makes the cast throw, and the catch
                    // then returns false.
                    AuthoritySetting setting = new AuthoritySetting();

                    setting.AllowView = (bool)dr[1];
                    setting.AllowInput = (bool)dr[2];
                    setting.AllowEdit = (bool)dr[3];
                    setting.AllowDel = (bool)dr[4];

                    // Dictionary.Add throws on a repeated item code. The whole load then returns
                    // false through the catch, with m_data only partly filled.
                    m_data.Add(dr[0].ToString(), setting);
                }
                // The reader is closed before the same out variable is reused for the name query.
                dr.Close();  
                m_itemNames.Clear();
                sql = "SELECT code, name FROM " + GMod.GetTransTable("authority_item");
                // The filter text from GetTransWhr is added with " AND " rewritten as " WHERE ",
                // so it opens the clause by itself.
                sql += GMod.GetTransWhr(string.Empty).Replace(" AND ", " WHERE ");
                if (!m_db.ExecuteReader(sql, out dr, true)) { return false; }

                while (dr.Read())
                {
                    // A repeated code here also throws and ends in the catch.
                    m_itemNames.Add(dr[0].ToString(), dr[1].ToString());
                }
                dr.Dispose();
            }
            catch (Exception e)
            {
                // Any exception from either query or a cast is reported through
                // GMod.ExceptionCommon and makes the load return false.
                GMod.ExceptionCommon(e, true, "");
                return false;
            }

            return true;

            #endregion
        }
        /// <summary>
        /// 권한정보를 가져옴
        /// </summary>
        /// <param name="_authItemCode">권한구분항목</param>
        /// <param name="_authType">권한분류</param>
        /// <param name="_defaultValue">해당권한코드를 가져올수 없을경우 기본값</param>
        /// <param name="_adminValue">관리자권한일경우 리턴값</param>
        /// <returns></returns>
        public bool GetValue(string _authItemCode, AuthorityType _authType, bool _defaultValue = false, bool _adminValue = true)
        {
            // Group 1 gets _adminValue for every item, even one with no stored row.
            if (IsAdmin) return _adminValue;

            // Group 2 gets _adminValue for any code except the three listed. For example,
            // "(GV)BuyPriceShow" returns true at once, while "mnuASManagement" is read from m_data
            // like an ordinary group.
            if (IsOfficeAdmin)
            {
                switch (_authItemCode)
                {
                    case "(GV)AllOfficeStockView":
                    case "(GV)OfficeComboBoxEnabledView":
                    case "mnuASManagement":
                        break;
                    default:
                        return _adminValue;
                }
            }
            
            AuthoritySetting setting;
            // A code with no stored row gives _defaultValue, whatever the _authType.
            if (!m_data.TryGetValue(_authItemCode, out setting)) return _defaultValue;


            bool result;

            switch (_authType)
            {
                case AuthorityType.VIEW_OR_USE:
                    result = setting.AllowView;
                    break;
                case AuthorityType.INPUT:
                    result = setting.AllowInput;
                    break;
                case AuthorityType.EDIT:
                    result = setting.AllowEdit;
                    break;
                case AuthorityType.DEL:
                    result = setting.AllowDel;
                    break;
                default:
                    result =_defaultValue;
                    break;
            }

            return result;

        }
        /// <summary>
        /// 권한정보를 가져옴(코드2개 전달)
        /// </summary>
        /// <param name="_authItemCode">권한구분항목</param>
        /// <param name="_authItemSubCode">권한세부항목(상세)코드</param>
        /// <param name="_authType">권한분류</param>
        /// <param name="_defaultValue">해당권한코드를 가져올수 없을경우 기본값</param>
        /// <param name="_adminValue">관리자권한일경우 리턴값</param>
        /// <returns></returns>
        public bool GetValue(string _authItemCode, string _authItemSubCode, AuthorityType _authType, bool _defaultValue = false, bool _adminValue = true)
        {
            // The two codes are joined with an underscore, so "A" and "B" look up "A_B". Stored
            // item codes must use exactly this form.
            return GetValue(_authItemCode + "_" + _authItemSubCode, _authType, _defaultValue, _adminValue);
        }
        /// <summary>
        /// 권한을 체크(단일코드)
        /// </summary>
        /// <param name="_authItemCode">권한구분항목</param>
        /// <param name="_authType">권한분류</param>
        /// <param name="_defaultValue">해당권한코드를 가져올수 없을경우 기본값</param>
        /// <param name="_adminValue">관리자권한일경우 리턴값</param>
        /// <param name="_isShowMsg">미설정시 경고메세지 표시여부</param>
        /// <returns></returns>
        public bool CheckAuth(string _authItemCode, AuthorityType _authType, bool _defaultValue = false, bool _adminValue = true, bool _isShowMsg = true)
        {
            // A granted permission returns at once, so the warning only ever shows on denial.
            if (GetValue(_authItemCode, _authType, _defaultValue, _adminValue)) return true;

            string authTypeName;
            switch (_authType)
            {
                case AuthorityType.VIEW_OR_USE:
                    authTypeName = "조회/사용";
                    break;
                case AuthorityType.INPUT:
                    authTypeName = "입력(등록)";
                    break;
                case AuthorityType.EDIT:
                    authTypeName = "수정";
                    break;
                case AuthorityType.DEL:
                    authTypeName = "삭제";
                    break;
                default:
                    authTypeName = string.Empty;
                    break;
            }

            // When _isShowMsg is false, the denial is silent and only false is returned.
            if (_isShowMsg)
            {
                // The name comes from the joined code for the two-code overload. It is empty when
                // names were not loaded or the code is unknown.
                MsgBox.ShowExclamation(string.Format("[{0}] {1} 권한이 없습니다. 프로그램 관리자에게 사용권한에 대해 문의바랍니다"
                                    , GetItemName(_authItemCode), authTypeName), "");
            }

            return false;
        }
        /// <summary>
        /// 권한을 체크(코드2개가 필요)
        /// </summary>
        /// <param name="_authItemCode">권한구분항목</param>
        /// <param name="_authItemSubCode">권한세부항목(상세)코드</param>
        /// <param name="_authType">권한분류</param>
        /// <param name="_defaultValue">해당권한코드를 가져올수 없을경우 기본값</param>
        /// <param name="_adminValue">관리자권한일경우 리턴값</param>
        /// <param name="_isShowMsg">미설정시 경고메세지 표시여부</param>
        /// <returns></returns>
        public bool CheckAuth(string _authItemCode, string _authItemSubCode, AuthorityType _authType, bool _defaultValue = false, bool _adminValue = true, bool _isShowMsg = true)
        {
            return CheckAuth(_authItemCode + "_" + _authItemSubCode, _authType, _defaultValue, _adminValue, _isShowMsg);
        }
        /// <summary>
        /// 권한을 체크(단일코드, 조회/사용, 메세지 없음)
        /// </summary>
        public bool CheckAuth(string _authItemCode)
        {
            // Shorthand for a view/use check: default false, admin true, no message.
            return CheckAuth(_authItemCode, AuthorityType.VIEW_OR_USE, false, true, false);
        }
        /// <summary>
        /// 매입가격 보기
        /// </summary>
        public bool IsShowBuyPrice
        {
            get
            {
                // No shortcut of its own: groups 1 and 2 get true from GetValue's admin paths.
                return GetValue("(GV)BuyPriceShow", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// 매입가격 수정
        /// </summary>
        public bool IsEditBuyPrice
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 전지점재고 조회
        /// </summary>
        public bool AllOfficeStockView
        {
            get
            {
                // This is one of the three codes excluded from the group 2 shortcut, so group 2
                // reads its stored flag here.
                return GetValue("(GV)AllOfficeStockView", AuthorityType.VIEW_OR_USE);
            }
        }
        #region POS판매관련
        /// <summary>
        /// POS 판매 및 POS 집계 제한, POS회수입력제한
        /// </summary>
        public bool PosLimitFuntion
        {
            get
            {
                // For these limit properties, true means restricted. Groups 1 and 2 return false,
                // meaning unrestricted, before any lookup. Other groups with no row also get false
                // from the default.
                if (IsAdminOrOfficeAdmin) return false;

                return GetValue("PosLimitFunction", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS판매 보이지않도록 숨김
        /// </summary>
        public bool SumTotalInVisible
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;

                return GetValue("PosSumtotalInvisible", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-거래처검색 제한
        /// </summary>
        public bool CustomerSearchLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosCustomerSerchLimit", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-날짜변환제한
        /// </summary>
        public bool PosDataChangeLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosDateChangeLimit", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-신규거래처제한
        /// </summary>
        public bool PosNewSaleLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosNewSaleLimit", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-채권결재탭제
        /// </summary>
        public bool PosCreditLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosCreditLimit", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-손익집계표조회여부
        /// </summary>
        public bool ProfitCashBookYn
        {
            get
            {
                // For these allow properties the shortcut is the opposite: groups 1 and 2 return
                // true.
                if (IsAdminOrOfficeAdmin) return true;
                return GetValue("ProfitCashBookYn", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-재고조사-전상품제로세팅
        /// </summary>
        public bool StockCheckInitDiff
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("StockCheckInitDiff", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-재고추가-입출고창고변경여부
        /// </summary>
        public bool StockMoveStoreFix
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("StockMoveStoreFix", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-타지점입금결재매입원가보이지 않기 
        /// </summary>
        public bool OtherOfficeBPriceHide
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("OtherOfficeBPriceHide", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-보류의뢰서 (전체/입력지점/처리지점) 조회 제한   
        /// </summary>
        public bool PosHoldLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosHoldLimit", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// POS-거래처잔액,마수(일/월/연/전일) 보이기  
        /// </summary>
        public bool PosMoneyYn
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return true;
                return GetValue("PosMoneyYn", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// POS-고객선택시 거래처 수령액여부화면 오픈  
        /// </summary>
        public bool PosWorkShiftYn
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return true;
                return GetValue("PosWorkShiftYn", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS-가격수정(혼합,정비입력,계약정비입력)메뉴숨김  
        /// </summary>
        public bool PosPriceChangeYn
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return true;
                return GetValue("PosPriceChangeYn", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS- 수금/지급 출력 제한
        /// </summary>
        public bool PosLimitCashrcpt
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosLimitCashrcpt", AuthorityType.VIEW_OR_USE);
            }
        }
        /// <summary>
        /// POS - 포인트 수정 제한
        /// </summary>
        public bool PointEditLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PointEditLimit", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// POS - 신규거래처기초잔액 수정
        /// </summary>
        public bool CustomerEditBalance
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return true;
                return GetValue("CustomerEditBaseBalance", AuthorityType.VIEW_OR_USE);
            }
        }

        public bool IsEnabledOfficeComboBox
        {
            get
            {
                // Only group 1 is forced to true. This code is excluded from the group 2 shortcut
                // in GetValue, so group 2 reads its stored flag.
                if (IsAdmin) return true;
                return GetValue("(GV)OfficeComboBoxEnabledView", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// 판매분 매입 다른지점재고 사용유무
        /// </summary>
        public bool IsEnabledOfficeSlipSaleBuyYn
        {
            get
            {
                // Group 2 still gets true here, from GetValue's shortcut, because this code is not
                // one of the three exceptions.
                if (IsAdmin) return true;
                return GetValue("(GV)SLIP_SALE_BUY_OFFICE", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// 전체고객 관리 사용유무
        /// </summary>
        public bool IsEnabledTotalCustomerYn
        {
            get
            {
                if (IsAdmin) return true;
                return GetValue("(GV)TOTAL_CUSTOMER_MARSA", AuthorityType.VIEW_OR_USE);
            }
        }
        public bool IsEnabledTermEditYn
        {
            get
            {
                // Group 1 returns false here, unlike its sibling properties. Group 2 still gets
                // true from GetValue's shortcut.
                if (IsAdmin) return false;
                return GetValue("(GV)FRMSLIP_MARSA_TERM_EDIT", AuthorityType.VIEW_OR_USE);
            }
        }

        public bool IsVisibleCustBuyInfo
        {
            get
            {
                if (IsAdmin) return true;
                // Default true: a non-admin group with no stored row for this code is allowed to
                // see the information.
                return GetValue("VisibleCustBuyInfo", AuthorityType.VIEW_OR_USE, true);
            }
        }

        public bool IsPosDeleteCreditLimit
        {
            get
            {
                // Groups 1 and 2 are unrestricted. Other groups follow the stored view flag, or
                // false when there is none.
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosDeleteCreditLimit", AuthorityType.VIEW_OR_USE);
            }
        }

        /// <summary>
        /// POS - 수금DC 제한
        /// </summary>
        public bool IsPosRecvDC
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("PosRecvDC", AuthorityType.VIEW_OR_USE);
            }
        }

        public bool IsSalePriceUpdateLimit
        {
            get
            {
                if (IsAdminOrOfficeAdmin) return false;
                return GetValue("(GV)SalePriceUpdateLimit", AuthorityType.VIEW_OR_USE);
            }
        }
        #endregion
        /// <summary>
        /// 공통적으로 사용되는 항목 제한에 대한 메세지 보기
        /// </summary>
        /// <param name="_authItemCode"></param>
        /// <param name="_authType"></param>
        public void AuthLimitMsgShow(string _authItemCode, AuthorityType _authType)
        {
            // Shows the same warning that CheckAuth shows on denial, but checks no permission
            // first. The caller decides that access is denied.
            string authTypeName;
            switch (_authType)
            {
                case AuthorityType.VIEW_OR_USE:
                    authTypeName = "조회/사용";
                    break;
                case AuthorityType.INPUT:
                    authTypeName = "입력(등록)";
                    break;
                case AuthorityType.EDIT:
                    authTypeName = "수정";
                    break;
                case AuthorityType.DEL:
                    authTypeName = "삭제";
                    break;
                default:
                    authTypeName = string.Empty;
                    break;
            }
            MsgBox.ShowExclamation(string.Format("[{0}] {1} 권한이 없습니다. 프로그램 관리자에게 사용권한에 대해 문의바랍니다"
                            , GetItemName(_authItemCode), authTypeName), "");
        }

        /// <summary>
        /// Holds the four flags from one authority_set row. It is private to Authority and keyed by
        /// item code in m_data.
        /// </summary>
        class AuthoritySetting
        {
            public bool AllowView { get; set; }
            public bool AllowInput { get; set; }
            public bool AllowEdit { get; set; }
            public bool AllowDel { get; set; }
        }
    }
}
