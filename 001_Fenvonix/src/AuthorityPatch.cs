/*
 * Brings the permission tables up to LAST_AUTH_DB_VER_NO and records the upgrade. A caller builds
 * the class with a Database and calls CheckPatch. CheckPatch reads the stored 'auth' version from
 * db_version and claims the upgrade with an 'auth_' marker row in db_version_history. It then runs
 * PatchStart, which runs each versioned patch the stored number is below. Afterwards it stores the
 * new version and renames the marker to 'auth'. UpdateAuthorityItem and DeleteAuthorityItem add,
 * update or remove one permission item together with its group grants in authority_set.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using ZalneVia.DB;

namespace Fenvonix
{
    ///버젼에 따른 권한DB를 업데이트하는 부분입니다.
    class AuthorityPatch
    {
        /// <summary>
        /// Target version. CheckPatch does nothing once the stored version reaches it, and it is
        /// written to both db_version and the marker row. Raising it needs a matching branch in
        /// PatchStart.
        /// </summary>
        private const int LAST_AUTH_DB_VER_NO = 2;
        /// <summary>
        /// Stored only in the ver_name column of the marker row.
        /// </summary>
        private const string LAST_AUTH_DB_VER_NAME = "26.04.15";

        /// <summary>
        /// Every query in this class goes through this connection, set once by the constructor.
        /// </summary>
        Database m_db;

        /// <summary>
        /// 권한 DB 버젼을 업데이트 및 초기화 하는 코드입니다.
        /// 
        /// 업데이트 방법
        /// 1. m_db.ExecuteNonQuerySilent() : query문 실행 (에러나도 실행 넘기기)
        /// 2. m_db.ExecuteNonQuery() : query문 실행
        /// 3. m_db.IsExistTable() : 테이블 존재 체크
        /// 4. m_db.AddTableField() : 필드 추가
        /// 5. ALTER TABLE 테이블명 DROP 불필요필드명 : 불필요 필드 삭제
        /// </summary>
        public AuthorityPatch(Database _db)
        {
            m_db = _db;
        }

        /// <summary>
        /// 권한 DB 버젼체크 및 업데이트
        /// </summary>
        public bool CheckPatch()
        {
            string query_temp;
            int ver = 0;

            query_temp = "SELECT ver FROM db_version WHERE code='auth'";
            DataRow dr = m_db.GetDataRow(query_temp);
            // With no 'auth' row, one is inserted at version 0 so the UPDATE after patching has a
            // row to change, and ver stays 0 so every patch runs. If that insert affects no rows,
            // nothing is patched.
            if (dr == null)
            {
                query_temp = string.Format("INSERT INTO db_version (code, ver) VALUES ('{0}', {1})", "auth", 0);
                if (m_db.ExecuteNonQuery(query_temp) <= 0) return false;
            }
            else
            {
                ver = (int)dr["ver"];
            }

            // For example, a stored 2 against a constant 2 returns true at once, while a stored 0
            // or 1 continues to the lock and patch steps.
            if (ver >= LAST_AUTH_DB_VER_NO) return true;


            // The 'auth_' row acts as an in-progress lock. Any value other than an empty string
            // stops the update, whichever PC wrote it, and that value is the PC name shown in the
            // message.
            string WorkerPC = m_db.ExecuteScalar("SELECT worker_pc_name FROM db_version_history WHERE code='auth_'", false);
            //이미 내 PC에서 DB업데이트를 시도하려고 했는지 체크
            if (WorkerPC != string.Empty)
            {
                MessageBox.Show(string.Format("[{0}] 컴퓨터에서 권한관리DB 업데이트를 진행중입니다. 잠시후 다시 시작바랍니다.", WorkerPC));
                return false;
            }

            // This machine's name goes into the marker so that a later run on another PC can
            // report who holds the update.
            string my_pc = ZalneVia.MyPC.GetMyComputerName();
            //DB필드가 50자임. 자른다.
            if (my_pc.Length > 50)
                my_pc = my_pc.Substring(0, 50);

            // The fifth placeholder is not quoted, so the database evaluates NOW() itself; only
            // the PC name passes through AddSlashes.
            query_temp = string.Format("INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('{0}', {1}, '{2}', '{3}', {4})",
                            "auth_", LAST_AUTH_DB_VER_NO, LAST_AUTH_DB_VER_NAME, m_db.AddSlashes(my_pc), "NOW()");
            // Without the marker, no patch runs, so at most one PC can be past this point.
            if (m_db.ExecuteNonQuery(query_temp) <= 0)
            {
                MessageBox.Show("DB 업데이트 준비 중 오류가 발생했습니다.");
                return false;
            }

            //실제 Patch!
            if (!PatchStart(ver)) return false;

            // Reached only when PatchStart succeeded. On failure the version stays unchanged and
            // the 'auth_' marker remains, so later runs stop at the marker check. The results of
            // these two updates are not checked.
            query_temp = "UPDATE db_version SET ver = " + LAST_AUTH_DB_VER_NO.ToString() + " WHERE code = 'auth'";
            m_db.ExecuteNonQuery(query_temp);

            // Renaming the marker from 'auth_' to 'auth' releases the lock and leaves the row as
            // the record of the finished upgrade.
            query_temp = "UPDATE db_version_history SET code = 'auth' WHERE code = 'auth_'";
            m_db.ExecuteNonQuery(query_temp);

            return true;
        }

        #region 공통함수

        /// <summary>
        /// AuthorityItem을 DB에 수정/추가합니다.
        /// Insert인 경우에는 기존 Group들의 권한을 한번씩 추가합니다.
        /// </summary>
        private int UpdateAuthorityItem(string _authItemCode, string _authName, int _category, bool _inputEnabled, bool _editEnabled, bool _deleteEnabled, bool _usePda, bool _useAndroid, string _remarks, string _expressionExistUsers = "")
        {
            string query_temp;
            // Existence is decided by the code column. The update path returns the affected row
            // count clamped to at most 1, the insert path returns 2, and a failed insert returns
            // -1.
            if (m_db.IsExistRow("authority_item", string.Format("code='{0}'", m_db.AddSlashes(_authItemCode))))
            {
                System.Text.StringBuilder sb_update = new System.Text.StringBuilder();

                // The SET list is built with UpdateAppendA for text and UpdateAppendN for numbers.
                // View permission is always set to 1, and the others come from the flags as 1 or
                // 0.
                query_temp = "UPDATE authority_item SET ";
                m_db.UpdateAppendA(sb_update, "name", _authName);
                m_db.UpdateAppendN(sb_update, "auth_cate_code", _category);
                m_db.UpdateAppendN(sb_update, "view_auth_able", 1);
                m_db.UpdateAppendN(sb_update, "input_auth_able", _inputEnabled ? 1 : 0);
                m_db.UpdateAppendN(sb_update, "edit_auth_able", _editEnabled ? 1 : 0);
                m_db.UpdateAppendN(sb_update, "del_auth_able", _deleteEnabled ? 1 : 0);
                m_db.UpdateAppendN(sb_update, "use_pda", _usePda ? 1 : 0);
                m_db.UpdateAppendN(sb_update, "use_android", _useAndroid ? 1 : 0);
                m_db.UpdateAppendA(sb_update, "remarks", _remarks);

                sb_update.AppendFormat(" WHERE code = '{0}'", m_db.AddSlashes(_authItemCode));

                query_temp += sb_update.ToString();

                int result = m_db.ExecuteNonQuery(query_temp);
                // For example, an update reporting 3 affected rows returns 1, one reporting 1
                // returns 1, and one reporting 0 returns 0.
                if (result <= 1) return result;
                return 1;
            }
            else
            {
                System.Text.StringBuilder sb_insert = new System.Text.StringBuilder();

                // The eleven values appended below must follow this column order exactly, since
                // they are matched by position.
                query_temp = "INSERT INTO authority_item"
                             + " (code, name, auth_cate_code, view_auth_able, input_auth_able, edit_auth_able, del_auth_able, use_pda, use_android, remarks, data_created)"
                             + " VALUES (";

                m_db.InsertAppendA(sb_insert, _authItemCode);
                m_db.InsertAppendA(sb_insert, _authName);
                m_db.InsertAppendN(sb_insert, _category);
                m_db.InsertAppendN(sb_insert, 1);
                m_db.InsertAppendN(sb_insert, _inputEnabled ? 1 : 0);
                m_db.InsertAppendN(sb_insert, _editEnabled ? 1 : 0);
                m_db.InsertAppendN(sb_insert, _deleteEnabled ? 1 : 0);
                m_db.InsertAppendN(sb_insert, _usePda ? 1 : 0);
                m_db.InsertAppendN(sb_insert, _useAndroid ? 1 : 0);
                m_db.InsertAppendA(sb_insert, _remarks);
                m_db.InsertAppendN(sb_insert, "NOW()");
                sb_insert.Append(")");

                query_temp += sb_insert.ToString();
                // If the insert fails, -1 is returned before any group receives a grant.
                if (m_db.ExecuteNonQuery(query_temp) <= 0) return -1;

                //기존 회원들에게 권한 부여
                if (_expressionExistUsers == "ALL_USERS") //전부
                {
                    // With "ALL_USERS", every group that already has at least one row in
                    // authority_set gets a grant for the new item. Each grant has view 1 and
                    // input, edit and delete copied from the enabled flags. Groups with no rows
                    // there get nothing.
                    sb_insert.Clear();
                    sb_insert.Append("INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)");

                    // DISTINCT is needed because authority_set holds one row per group per item,
                    // so without it a group would be inserted once per item it already has.
                    sb_insert.AppendFormat("SELECT DISTINCT auth_group_code");
                    sb_insert.AppendFormat(", '{0}'", m_db.AddSlashes(_authItemCode));
                    sb_insert.Append(", " + 1);//VIEW
                    sb_insert.AppendFormat(", {0}", _inputEnabled ? 1 : 0);//입력
                    sb_insert.AppendFormat(", {0}", _editEnabled ? 1 : 0);//수정
                    sb_insert.AppendFormat(", {0}", _deleteEnabled ? 1 : 0);//삭제
                    sb_insert.Append(", NOW()");//data_created
                    sb_insert.Append(" FROM authority_set");

                    m_db.ExecuteNonQuery(sb_insert.ToString());
                }
                else if (_expressionExistUsers != string.Empty) //표현식은 그 표현식에 해당.
                {
                    // Any other non-empty string is placed as-is after WHERE over authority_set.
                    // There is no DISTINCT, so one row is inserted for each matching authority_set
                    // row. An empty string grants nothing.
                    sb_insert.Clear();
                    sb_insert.Append("INSERT INTO `authority_set` (auth_group_code, auth_item_code, view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, data_created)");
                    sb_insert.AppendFormat("SELECT auth_group_code");
                    sb_insert.AppendFormat(", '{0}'", m_db.AddSlashes(_authItemCode));
                    sb_insert.Append(", " + 1);//VIEW
                    sb_insert.AppendFormat(", {0}", _inputEnabled ? 1 : 0);//입력
                    sb_insert.AppendFormat(", {0}", _editEnabled ? 1 : 0);//수정
                    sb_insert.AppendFormat(", {0}", _deleteEnabled ? 1 : 0);//삭제
                    sb_insert.Append(", NOW()");//data_created
                    sb_insert.Append(" FROM authority_set");
                    sb_insert.AppendFormat(" WHERE {0}", _expressionExistUsers);
                    m_db.ExecuteNonQuery(sb_insert.ToString());
                }
                // The result of the grant insert is ignored, so 2 is returned even if it added no
                // rows.
                return 2;
            }
        }

        /// <summary>
        /// 권한 아이템 삭제
        /// </summary>
        private void DeleteAuthorityItem(string _authItemCode)
        {
            // Grants are removed before the item itself, so no authority_set row is left pointing
            // at a deleted code. Neither result is checked.
            System.Text.StringBuilder sb_delete = new System.Text.StringBuilder();
            
            sb_delete.AppendFormat("DELETE FROM authority_set WHERE auth_item_code = '{0}'", m_db.AddSlashes(_authItemCode));
            m_db.ExecuteNonQuery(sb_delete.ToString());

            sb_delete.Clear();
            sb_delete.AppendFormat("DELETE FROM authority_item WHERE code = '{0}'", m_db.AddSlashes(_authItemCode));
            m_db.ExecuteNonQuery(sb_delete.ToString());
        }
        #endregion 공통함수

        #region Patch & Version별 Patch

        /// <summary>
        /// Each branch runs when the stored version is below its number, so a database at 0 or 1
        /// runs Patch_v2. A later version would add its own check after this one, keeping ascending
        /// order.
        /// </summary>
        private bool PatchStart(int _curVer)
        {
            if (_curVer < 2)
                if (!Patch_v2()) return false;

            return true;
        }

        private bool Patch_v2()
        {

            // Category 27 and its entries are deleted first, so rerunning this patch after an
            // interrupted attempt leaves a single copy instead of duplicates.
            string query_temp = "SELECT * FROM code_dict_category WHERE code = 27 ";
            DataTable dt = m_db.GetDataTable(query_temp, true, false);
            if (dt != null && dt.Rows.Count > 0)
            {
                m_db.ExecuteNonQuery("DELETE FROM code_dictionary WHERE cate_code = 27 ");
                m_db.ExecuteNonQuery("DELETE FROM code_dict_category WHERE code = 27 ");
            }
            // Runs whether or not the category existed, since any earlier copy was just removed.
            m_db.ExecuteNonQuery("INSERT INTO `code_dict_category` (`code`, `name`, `remarks`) VALUES (27, '화면명', '')");

            // A single multi-row insert adds entries 1 to 11 of category 27, each row giving a
            // code, a name and a remark.
            query_temp = "INSERT INTO code_dictionary (cate_code, code, name, remarks) VALUES ";
            query_temp += " (27, 1, 'CustomersImportUC', '거래처 엑셀 가져오기')";
            query_temp += ", (27, 2, 'CustomersManageUC', '매입처 관리')";
            query_temp += ", (27, 3, 'CustomersMultiSaveWindow', '매입처 다중 수정창')";
            query_temp += ", (27, 4, 'CustomersSaveWindow', '매입처 수정창')";
            query_temp += ", (27, 5, 'BuySaveUC', '매입전표 등록 화면')";
            query_temp += ", (27, 6, 'CustomerMemoWindow', '거래처 메모창')";
            query_temp += ", (27, 7, 'ProductSaveWindow', '부품수정화면')";
            query_temp += ", (27, 8, 'ProductCategoryMoveWindow', '부품 분류 이동 화면')";
            query_temp += ", (27, 9, 'CarMoveWindow', '차량 소분류 이동 화면')";
            query_temp += ", (27, 10, 'ProductMoveWindow', '부품 소분류 이동 화면')";
            query_temp += ", (27, 11, 'SaleSaveUC', '매출전표 등록 화면')";

            m_db.ExecuteNonQuery(query_temp);

            // These renames use the silent call, so a failure does not stop the patch.
            m_db.ExecuteNonQuerySilent("UPDATE authority_user_group SET name = '관리자' WHERE code = 1");
            m_db.ExecuteNonQuerySilent("UPDATE authority_user_group SET name = '직원' WHERE code = 2");

            //종합 권한추가
            query_temp = "INSERT IGNORE INTO `authority_set` (`auth_group_code`, `auth_item_code`, `view_auth_allow`, `input_auth_allow`, `edit_auth_allow`, `del_auth_allow`, `data_created`) VALUES ";
            // Rows for group 2, with columns in the order view, input, edit, delete. INSERT IGNORE
            // skips rows whose key already exists instead of failing the whole statement, so
            // grants an administrator already set are kept.
            query_temp += "(2, '(GV)BuyPriceShow', 0, 0, 0, 0, NOW()), ";
            query_temp += "(2, '(GV)ExcelExp', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, '(GV)OfficeComboBoxEnabledView', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, '(GV)PrintYn', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'AuthorityUserGroupManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CarCategoryManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CarEstimateManageUC', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'CarOptionsManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CarWorkOrdManageUC', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'CashBookSaveUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CustomerCarManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CustomerEditBaseBalance', 1, 0, 0, 1, NOW()), ";
            query_temp += "(2, 'CustomerOfficesManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'CustomersManageUC_BUY', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'CustomersManageUC_SALE', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'DataRepairWindow', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'DepartManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'EmployeesManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'FixCategoryManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'FixPresetManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'FixSettingManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'InsuranceManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'OfficeCategoryManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'OfficesManageUC', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'Office_X_storehouseWindow', 1, 1, 0, 0, NOW()), ";
            query_temp += "(2, 'OptionsWindow_DB', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'PointEditLimit', 0, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'ProductCategoryGroupManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'ProductCategoryManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'ProductMakerManageWindow', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'ProductManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'RecvPayManageUC_BUY', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'RecvPayManageUC_SALE', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'RecvPayPastDay_BUY', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'RecvPayPastDay_SALE', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'ReserveListReportUC', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'ReserveSaveUC', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'SaleImmdTaxManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'SaleManageUC', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveNotRegisterForNoStock', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_BUY', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_PastDay_BUY', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_PastDay_SALE', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_SALE', 1, 1, 1, 1, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_ShowSum_BUY', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_ShowSum_SALE', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleSaveUC_TAXED_EDIT_SALE', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'SaleTaxManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'Sale_Enable_MOLIT', 1, 0, 0, 0, NOW()), ";
            query_temp += "(2, 'ScheduleManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'StockCheckManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'StoreHouseManageUC', 1, 1, 0, 1, NOW()), ";
            query_temp += "(2, 'WeeklyPlanUC', 1, 1, 0, 1, NOW()), ";
            // The last row carries no trailing comma; any row added must keep the list ending this
            // way.
            query_temp += "(2, 'WorkReceiptListManageUC', 1, 0, 0, 0, NOW())";
            m_db.ExecuteNonQuerySilent(query_temp);

            // Patch_v2 returns true no matter how its statements went, so CheckPatch then records
            // the version as done.
            m_db.ExecuteNonQuerySilent("UPDATE authority_category SET name = '업무관리' WHERE code = 50");
            return true;
        }

         #endregion Patch & Version별 Patch
    }
}
