/*
 * Cancels transmission of selected electronic tax invoices and then cleans up the program
 * database. It also marks look-alike duplicate rows in the loaded result table, and builds send
 * and display tables from master/detail rows. btnDel_Click collects the eligible grid rows and
 * checks amended-invoice pairs through GetPairRow. After confirmation it sends one pipe-joined
 * cancel command and calls EtaxRemoveDBUpdate once per cancelled management number. The fields
 * m_bRemoveQuesion and m_bRemove carry one delete-or-keep answer across that loop, so the question
 * is asked once per batch. GetPairRow and btnDupCheck_Click both scan m_dtTable, so they depend on
 * RefreshSheet having filled it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Data;
using MjWpfForms;
using ZalneVia;
using MjWpfControls;
using System.Globalization;

using System.Linq;
using DevExpress.Xpf.Grid;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using MjWpfForms.ZipCode;
using System.Net.Http;
using MjWpfForms.PhpBridge;


namespace Fenvonix
{
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        /// <summary>
        /// Escapes text for use inside single quotes in hand-built SQL. Each backslash is doubled
        /// and each single quote is doubled, so O'K\x becomes O''K\\x. Null gives an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Cancels transmission for the selected rows that are still unsent or in a listed failure
        /// state. Rows in any other state are skipped without a message. If the command does not
        /// report full success, only the numbers the e-bill DB now shows with status 'D' are
        /// cleaned up locally.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Stops unless the user has delete authority for this screen, checked by its runtime
            // type name.
            if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL, false, true, true))
                return;

            // Selection index 1 of cmbDBtype is the past-DB mode, where cancelling is refused.
            if( cmbDBtype.SelectedIndex == 1 )
            {
                MessageBox.Show("과거DB는 지원하지 않는 기능입니다.");
                return;
            }
            // The OpenNet login must succeed before any row is read or any command is sent.
            if (!ModETax_OpenNet.OPNET_LogIn(Owner, false))
                return;
            
            // The first list is pipe-joined for the cancel command. The second holds comma-led
            // quoted numbers for an SQL IN clause. nChkCntr counts the rows that qualify.
            var sChkSrvcBusnMgmtNoList = string.Empty;
            string _strDbSrvcBusnNo = "";
	        int nChkCntr = 0;
            foreach (DataRowView rowv in dataGrid1.SelectedItems)
            {
                // A row qualifies when snd_status_cd is "I" or when nts_tx exactly matches one of
                // these failure texts. The texts are compared whole, including the code in
                // parentheses.
                if (rowv.Row["snd_status_cd"].ToString() == "I"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(SYN002)"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(SYN004)"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(ERR002)"
		            || rowv.Row["nts_tx"].ToString() == "전송실패(ERR005)"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(ERR006)"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(ERR007)"
                    || rowv.Row["nts_tx"].ToString() == "전송실패(ERR009)" 
                    || rowv.Row["nts_tx"].ToString() == "전송실패(ERR999)"
                    )
                {
                    // An unsent row with reason code "01" is half of an amended pair. If
                    // GetPairRow finds the partner, the partner must also be selected, or the
                    // whole cancel is aborted. If no partner is found (-1), the row is accepted on
                    // its own.
                    if (rowv.Row["snd_status_cd"].ToString() == "I" && rowv.Row["etaxbil_rvs_cs_cd"].ToString() == "01")
                    {
                        bool bFind = false;
                        int nPaitRow = this.GetPairRow(rowv);
                        if (nPaitRow != -1)
                        {
                            DataRow row = m_dtTable.Rows[nPaitRow];
                            foreach (DataRowView DelRowView in dataGrid1.SelectedItems)
                            {
                                if (row["srvc_busn_mgmt_no"].ToString() == DelRowView.Row["srvc_busn_mgmt_no"].ToString())
                                {
                                    bFind = true;
				                    break;
                                }
                            }
                            if (!bFind)
                            {
                                // The number shown is the partner's m_dtTable index plus one, so
                                // index 4 is reported as 5.
                                MessageBox.Show("수정계산서 [기재사항 착오 정정]은 2장 모두 한번에 전송취소를 해야 합니다.\n\n1장만 전송취소는 불가합니다.\n\n줄번호:" + (nPaitRow + 1).ToString(), "확인") ;
                                return;
                            }
                        }
                    }
                    // For selected numbers A1 and B2, the lists become "A1|B2|" and ", 'A1',
                    // 'B2'".
                    sChkSrvcBusnMgmtNoList = sChkSrvcBusnMgmtNoList + rowv.Row["srvc_busn_mgmt_no"].ToString() + "|";
                    _strDbSrvcBusnNo += ", '" + SqlText(rowv.Row["srvc_busn_mgmt_no"].ToString()) + "'";
                    nChkCntr++;
                }

            }
            // Reached when no selected row qualifies. The message lists the accepted failure
            // codes.
            if( nChkCntr == 0 )
            {
                MessageBox.Show("국세청 전송상태가 [미전송] 또는 [전송실패(SYN002,SYN004,ERR002, ERR005, ERR006, ERR007, ERR009, ERR999)]인 자료만 [전송취소]가 가능합니다.");
                return;

            }
            string _sMsg = String.Empty;
            // CheckPgm_Validation can veto the operation. A non-empty message it returns is
            // inserted into the confirmation text before the final question.
            if (!this.CheckPgm_Validation(true,out _sMsg))
                return;
            if (_sMsg != "")
            { 

                _sMsg = "[전송취소]는 국세청 전송을 취소하는 기능입니다.(이미 전송된 자료는 취소가 불가능합니다.)\n\n※ [전송취소]시 계산서 자료를 수정 후 재발행이 가능합니다.\n\n" + _sMsg +  "정말 처리하시겠습니까?";
            }
            else
            {
                _sMsg = "[전송취소]는 국세청 전송을 취소하는 기능입니다.(이미 전송된 자료는 취소가 불가능합니다.)\n\n※ [전송취소]시 계산서 자료를 수정 후 재발행이 가능합니다.\n\n정말 처리하시겠습니까?";

            }
            if(MessageBox.Show(_sMsg, "확인", MessageBoxButton.YesNo, MessageBoxImage.Question)== MessageBoxResult.No)
            {
                return;
            }

            // Trailing and leading separators are removed: "A1|B2|" becomes "A1|B2" and ", 'A1',
            // 'B2'" becomes " 'A1', 'B2'". This relies on nChkCntr being above zero, so neither
            // string is empty.
            sChkSrvcBusnMgmtNoList = sChkSrvcBusnMgmtNoList.Substring(0, sChkSrvcBusnMgmtNoList.Length - 1);
	        _strDbSrvcBusnNo = _strDbSrvcBusnNo.Substring(1, _strDbSrvcBusnNo.Length - 1);

            // Distinct makes each number get cleaned up only once, even if the same number appears
            // twice. The command itself still receives the full list.
            string[] strTargetRows = sChkSrvcBusnMgmtNoList.Split('|').Distinct().ToArray();

            // Sends every collected number in one call with the command code "04". Only the exact
            // result text "정상처리" is treated as full success below.
            string _strCallBackResult = ModETax_OpenNet.OPNET_Command(sChkSrvcBusnMgmtNoList, "04");
            string[] strPointSplit = new string[4];
            double dOldPoint = 0;
            string _strLastPoint = "0";
            // The point balance is read only when the restore flag is "1" and GetPrice succeeds.
            // The first comma-separated field of the returned text becomes dOldPoint. If the flag
            // is on but GetPrice fails, dOldPoint stays 0 and that 0 is still passed to FillPoint
            // later.
            if (GVar.ConfigDB.GetValue("전자세금계산서_전송취소시포인트복구", "0").ToString() == "1" &&
                PhpBridgeDialog.GetPrice(Owner, ModETax_OpenNet.OPNET_GetUserID(), 1, out _strLastPoint, false))
            {
                strPointSplit = _strLastPoint.Split(',');
                if (strPointSplit != null && strPointSplit.Length > 0)
                    dOldPoint = double.Parse(strPointSplit[0]);
            }


            // Full success. Setting m_bRemoveQuesion makes the first EtaxRemoveDBUpdate call ask
            // the delete question, and m_bRemove then carries that answer to the remaining
            // numbers.
            if (_strCallBackResult == "정상처리")
            {
                m_bRemoveQuesion = true;
                m_bRemove = true;
                // The optional notification mail is offered before any local rows are changed. The
                // per-user setting is stored as bool text, with "False" as the default.
                if (bool.Parse(GMod.GetUserConfig("SaleTaxManageUC", 1).GetValue("chkTaxCancelMail", false.ToString()))) 
                {
                    
                    string sTitle = "차포스Pro";
                    if (MsgBox.ShowYesNo("거래처 e메일로 국세청 전송취소 안내 메일을 전송 하시겠습니까?", sTitle, true) == MessageBoxResult.Yes)
                        SendMail(false, true);
                }

                // Each distinct number is cleaned up separately. A failure for one number shows a
                // message but does not stop the loop.
                for (int nJobRow = 0; nJobRow < strTargetRows.Length; nJobRow++)
                {
                    EtaxRemoveDBUpdate(strTargetRows[nJobRow]);
                }

                // The flag is read again here. FillPoint receives the balance captured before the
                // command. The refreshed total is then shown, or 0 if it cannot be read.
                if (GVar.ConfigDB.GetValue("전자세금계산서_전송취소시포인트복구", "0").ToString() == "1")
                {
                    PhpBridgeDialog.FillPoint(ModETax_OpenNet.OPNET_GetUserID(), dOldPoint, 0);

                    long nNewPoint = 0;

                    if (!PhpBridgeDialog.GetCurTotalPoint(Owner, ModETax_OpenNet.OPNET_GetUserID(), out nNewPoint, false))
                    {
                        MessageBox.Show("갱신된 잔여포인트를 가져오지 못하였습니다.", "확인");
                        nNewPoint = 0;
                    }
                    txtPoint.Text = nNewPoint.ToString("#.##0");
                }
            }
            else
            {
                // Partial-success path. The e-bill DB is asked which of the submitted numbers now
                // have status 'D', and only those are cleaned up locally.
                DataTable _dtError = new DataTable();
                string _strSql = "";
                _strSql += "select srvc_busn_mgmt_no";
                _strSql += " from tn_eaaa as a";
                _strSql += " where snd_status_cd = 'D'";
                _strSql = _strSql+ " and srvc_busn_mgmt_no in ("+ _strDbSrvcBusnNo + ")";
                // The stored database name, user and password are decrypted with GVar.CRYPT_KEY.
                // If the connection fails, the handler returns without refreshing the grid.
                if (!EtaxDb.OpenDB(ModETax_OpenNet.EBILL_DB_HOST, Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_NAME, GVar.CRYPT_KEY), Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY), ";allow user variables=true;"))
                {
                    EtaxDb.CloseDB(true);
                    return;
                }
                _dtError = EtaxDb.GetDataTable(_strSql);
                EtaxDb.CloseDB(true);
                // No cancelled rows were found. The handler reports an error and returns without
                // changing anything locally or refreshing the grid.
                if (_dtError.Rows.Count == 0)
                {
                    MessageBox.Show("[전송취소]처리도중 오류가 발생하였습니다. 다시 시도바랍니다.");
                    return;
                }
                else
                {
                    m_bRemoveQuesion = true;
                    m_bRemove = true;


                    for( int nJobRow =0; nJobRow < _dtError.Rows.Count; nJobRow ++)
                    {
                        DataRow row_error = _dtError.Rows[nJobRow];
                        EtaxRemoveDBUpdate(row_error["srvc_busn_mgmt_no"].ToString());
                    }
                }


            }
            // Reloads the grid after both the success and the partial-success paths.
            this.RefreshSheet("");
        }

        /// <summary>
        /// Applies a cancellation to the local data for one management number. If the user chose
        /// delete, the sale_tax_m master is removed and the sales detail rows are unlinked from it.
        /// If the user chose keep, the row's e-tax identifiers are cleared and its issue_state is
        /// set to 3.
        /// </summary>
        private void EtaxRemoveDBUpdate(string _sSrvcNo)
        {
            bool bRemove = false;
            string _strSql = string.Empty;

            // Returns before the question is asked, so m_bRemoveQuesion stays set and the next
            // call in the batch still asks.
            if (_sSrvcNo == "")
            {
                MessageBox.Show("전자계산서 관리번호가 공란입니다.");
	            return;
            }

            // Only the first call after the flag is set asks the user. The answer is stored in
            // m_bRemove and the flag is cleared, so later calls reuse the stored answer.
            if (m_bRemoveQuesion)
            {
                if (MessageBox.Show("프로그램DB에서 전송취소건에 해당하는 세금계산서를 삭제하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    bRemove = true;
                    m_bRemove = true;
                }
                else
                {
                    bRemove = false;
                    m_bRemove = false;
                }
                m_bRemoveQuesion = false;
            }
            else
            {
                bRemove = m_bRemove;
            }


            if (bRemove == true)
            {
                // Finds the local master row by etax_srvc_no. Only the first returned midx is
                // used.
                _strSql = " select midx from sale_tax_m where etax_srvc_no = '" + SqlText(_sSrvcNo) + "'";
                var _dtInfo = GVar.Db.GetDataTable(_strSql);
                if (_dtInfo.Rows.Count > 0)
                {
                    int _idmaxNo = int.Parse(_dtInfo.Rows[0]["midx"].ToString());

                    _strSql = "select immd_yn from sale_tax_m where midx = " + _idmaxNo.ToString();
                    GVar.Db.ExecuteScalar(_strSql);

                    _strSql = string.Empty;
                    // The steps run in this order: delete the master, then clear taxno on sale_d,
                    // then clear taxno on sale_d_prod. Each step runs only if the previous
                    // ExecuteNonQuery did not return a negative count. Steps that already ran are
                    // not reversed here.
                    _strSql = " delete from sale_tax_m ";
                    _strSql = _strSql + " where midx = " + _idmaxNo.ToString();
                    if (GVar.Db.ExecuteNonQuery(_strSql) < 0)
                    {
                        MessageBox.Show("프로그램DB의 세금계산서 삭제중 오류가 발생했습니다.");
                        return;
                    }

                    _strSql = string.Empty;
                    _strSql = " update sale_d set taxno = null ";
                    // Assigns data_updated its own value, so the column appears in the statement
                    // without its stored value changing.
                    _strSql += ", data_updated = data_updated";
                    _strSql = _strSql + " where taxno = " + _idmaxNo.ToString();
                    if (GVar.Db.ExecuteNonQuery(_strSql) < 0)
                    {
                        MessageBox.Show("매출(정비)데이터 업데이트중 오류가 발생했습니다.");
                        return;
                    }

                    _strSql = string.Empty;
                    _strSql = " update sale_d_prod set taxno = null ";
                    _strSql += ", data_updated = data_updated";
                    _strSql = _strSql + " where taxno = " + _idmaxNo.ToString();
                    if (GVar.Db.ExecuteNonQuery(_strSql) < 0)
                    {
                        MessageBox.Show("매출(부품)데이터 업데이트중 오류가 발생했습니다.");
                        return;
                    }



                }
                else
                {
	        		// No local master row carries this number. The message includes the number so
	        		// the user can look it up.
	        		MessageBox.Show("프로그램DB에서 전자계산서 관리번호에 해당하는 자료를 찾을 수 없습니다.관리번호:"+ _sSrvcNo, "확인");                
                    return;

	        	}
			}
			else
			{
                // Keep path. Every sale_tax_m row with this etax_srvc_no has etax_appv_no,
                // etax_srvc_no and cng_reason cleared and issue_state set to 3. After this the row
                // no longer matches the number.
                _strSql = string.Empty;
                _strSql = " update sale_tax_m set";
                _strSql += " etax_appv_no = '',";			
                _strSql += " etax_srvc_no = '',";
                _strSql += " cng_reason ='', ";
                _strSql += " issue_state = 3 ";
                _strSql += " where ";
                _strSql = _strSql + " etax_srvc_no = '" + SqlText(_sSrvcNo) + "'";

                if (GVar.Db.ExecuteNonQuery(_strSql) < 0)
                {
	        		MessageBox.Show("예기치않은 오류가 발생하였습니다!", "확인");	
	        		return;
	        	}


            }

        }

        /// <summary>
        /// Pressing Enter in this search box reruns the query with an empty argument. The two
        /// handlers below do the same for their boxes.
        /// </summary>
        private void txtAppvNo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                RefreshSheet("");
        }

        private void txtCCompSn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                RefreshSheet("");
        }

        private void txtCName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                RefreshSheet("");
        }

        /// <summary>
        /// Looks for the partner of an unsent amended row in m_dtTable. A partner is a row with a
        /// different management number, the same etaxbil_note, status "I", reason code "01", and an
        /// equal isu_date when both are parsed with Convert.ToDateTime. The loop does not break, so
        /// the last match wins. The result is -1 when there is no match.
        /// </summary>
        private int  GetPairRow(DataRowView  _rowv)
        {
            int nFind = -1;

            string _thngNm = string.Empty;
            string _findNum = string.Empty;
            string _status = string.Empty;
            string _MODSTAT_RVS_CD = string.Empty;

            _findNum = _rowv.Row["srvc_busn_mgmt_no"].ToString();
            _thngNm = _rowv.Row["etaxbil_note"].ToString();
            DateTime _dtWrite = System.Convert.ToDateTime(_rowv.Row["isu_date"].ToString());


            for ( int nRow =0; nRow< m_dtTable.Rows.Count; nRow ++)
            {
                DataRow row = m_dtTable.Rows[nRow];

                if (_findNum != row["srvc_busn_mgmt_no"].ToString())
                {
                    _status = row["snd_status_cd"].ToString();
                    _MODSTAT_RVS_CD = row["etaxbil_rvs_cs_cd"].ToString();
                    if (_thngNm == row["etaxbil_note"].ToString() 
                        && _status == "I"
                        && _MODSTAT_RVS_CD == "01" 
                        && _dtWrite == System.Convert.ToDateTime(row["isu_date"].ToString()))
                    {
                            // The return value is a row index into m_dtTable, not a position in
                            // the grid's current display order.
                            nFind = nRow;
                    }
                }

            }
            return nFind;





        }
        /// <summary>
        /// Shows fixed help text about common failure codes. Not every code it lists is one that
        /// btnDel_Click accepts for cancelling.
        /// </summary>
        private void btnSendErrHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("※ 자주 발생하는 전송실패 사유 안내\n\nSYN002: 전자서명 오류이며, 주로 공인인증서 갱신후 전송시 발생\n\nSYN004: 전자계산서 스키마(형식)오류\n\nERR002: 공급받는자 사업자번호가 국세청 미등록 번호인 경우 발생\n\nERR005: 발행일자 오류이며, 주로 미래일자로 발행된 경우 발생합니다.\n\nERR006: 작성일자 오류이며, 주로 과세이 지난 경우 발생(년도 확인요망)\n\nERR007: 공급가,세액 오류이며, 부호가 서로 다르거나 영세율에 부가세가 0이 아닌 경우 발생\n\nERR009: 폐업자 발급오류(공급자 폐업 후 발급)\n\nERR011: 당초승인번호 오류이며, 과세(영세)<->면세간 수정계산서 발급시 주로 발생\n\nERR011: 면세를 전송한 경우 발생", "전송실패사유");
        }

        /// <summary>
        /// Marks rows that look like duplicates by setting their "dupcheck" column to "1" in
        /// m_dtTable. The scan covers only rows already loaded on screen, and it runs only after
        /// the user confirms.
        /// </summary>
        private void btnDupCheck_Click(object sender, RoutedEventArgs e)
        {

            if (m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show("자료 조회후 [중복검사]를 하셔야 합니다.");
                return;
            }

            if (MessageBox.Show("화면내의 조회결과를 대상으로 중복자료를 검색하는 기능입니다.\n\n단순히 작성일자, 거래처, 공급가액, 부가세가 동일한 건을 찾아주기 때문에\n\n실제 중복여부는 직접판단하셔야 합니다.\n\n정말, 중복검사를 하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Two rows count as duplicates only if all seven of these columns have equal
                // string text. For example, "100" and "100.0" are treated as different.
                string[] strCheckKey = { "dmder_busnid", "write_dt", "txknd", "sup_amt_sm", "tx_sm", "thng_nm", "etaxbil_appv_no" };
                bool bSame = false;
                for (int nRow = 0; nRow < m_dtTable.Rows.Count; nRow++)
                {
                    DataRow row = m_dtTable.Rows[nRow];
                    // Only rows with a positive supply amount, a class code other than "02", and
                    // no existing mark are compared. sup_amt_sm must parse as a number.
                    if (double.Parse(row["sup_amt_sm"].ToString()) > 0 && row["etaxbil_cl_cd"].ToString() != "02" && row["dupcheck"].ToString() != "1")
                    {
                        for (int nRow2 = 0; nRow2 < m_dtTable.Rows.Count; nRow2++)
                        {
                            DataRow row2 = m_dtTable.Rows[nRow2];

                            // The comparison row must meet the same filter and must not be the
                            // outer row itself. A row marked in an earlier pass is skipped here.
                            if (double.Parse(row2["sup_amt_sm"].ToString()) > 0 && row2["etaxbil_cl_cd"].ToString() != "02" && nRow != nRow2 && row2["dupcheck"].ToString() != "1")
                            {
                                bSame = true;

                                for (int nKeyIndex = 0; nKeyIndex < strCheckKey.Length; nKeyIndex++)
                                {
                                    if (row[strCheckKey[nKeyIndex]].ToString() != row2[strCheckKey[nKeyIndex]].ToString())
                                    {
                                        bSame = false;
                                        break;
                    }
                                }


                                // Both rows of a match are marked. The outer row keeps scanning
                                // after its own mark is set, so with three identical rows all
                                // three end up marked. AcceptChanges stops the marks from showing
                                // as pending edits.
                                if (bSame)
                                {
                                    row["dupcheck"] = "1";
                                    row.AcceptChanges();


                                    row2["dupcheck"] = "1";
                                    row2.AcceptChanges();

                                }



                            }
                        }
                    }

                }

            }


        }


        /// <summary>
        /// Builds a send table in the shape returned by Get_EtaxSql. The query's first row is
        /// dropped, so the query must return at least one row or RemoveAt throws. One row is then
        /// appended for each input row. midx always comes from m_midx_change, and most other values
        /// are copied as strings.
        /// </summary>
        private DataTable GetEtaxChangeSendTable(DataTable _mDtTable)
        {
            DataTable dtDetilTable = null;
            String strSql = string.Empty;

            strSql = ModETax_OpenNet.Get_EtaxSql();
            dtDetilTable = GVar.Db.GetDataTable(strSql);
            dtDetilTable.Rows.RemoveAt(0);


            for (int nRow = 0; nRow < _mDtTable.Rows.Count; nRow++)
            {
                DataRow _drMian = _mDtTable.Rows[nRow];
                DataRow _drDetail = dtDetilTable.NewRow();

                _drDetail["midx"] = m_midx_change;
                _drDetail["pubcode"] = _drMian["pubcode"].ToString();
                // writedate is parsed with Convert.ToDateTime under the current culture and
                // rewritten as yyyyMMdd text.
                _drDetail["writedate"] = System.Convert.ToDateTime(_drMian["writedate"].ToString()).ToString("yyyyMMdd");
                _drDetail["changereason"] = m_sTaxCngReason;
                _drDetail["changebillappv"] = m_sTaxCngAPPV;
                _drDetail["changebilldate"] = m_sTaxCngDate;

                _drDetail["tax_type"] = _drMian["tax_type"].ToString();
                _drDetail["tax_type_real"] = _drMian["tax_type_real"].ToString();
                _drDetail["recved_yn"] = _drMian["recved_yn"].ToString();
                _drDetail["remarks_m"] = _drMian["remarks_m"].ToString();
                _drDetail["sup_amt_sum"] = _drMian["sup_amt_sum"].ToString();
                _drDetail["vat_sum"] = _drMian["vat_sum"].ToString();
                _drDetail["apptaxcode"] = _drMian["apptaxcode"];
                // This later assignment from the source row replaces the m_sTaxCngReason value set
                // above.
                _drDetail["changereason"] = _drMian["changereason"].ToString();

                _drDetail["o_comp_sn"] = _drMian["o_comp_sn"].ToString();
                _drDetail["o_sub_comp_sn"] = _drMian["o_sub_comp_sn"].ToString();
                _drDetail["o_ceo_name"] = _drMian["o_ceo_name"].ToString();
                _drDetail["o_comp_name"] = _drMian["o_comp_name"].ToString();
                _drDetail["o_biz_status"] = _drMian["o_biz_status"].ToString();
                _drDetail["o_biz_item"] = _drMian["o_biz_item"].ToString();
                _drDetail["o_addr"] = _drMian["o_addr"].ToString();
                _drDetail["o_tax_charge_name"] = _drMian["o_tax_charge_name"].ToString();
                _drDetail["o_tax_charge_hpno"] = _drMian["o_tax_charge_hpno"].ToString();
                _drDetail["o_tax_charge_email"] = _drMian["o_tax_charge_email"].ToString();

                _drDetail["c_comp_sn"] = _drMian["c_comp_sn"].ToString();
                _drDetail["c_sub_comp"] = _drMian["c_sub_comp"].ToString();
                _drDetail["c_ceo_name"] = _drMian["c_ceo_name"].ToString();
                _drDetail["c_comp_name"] = _drMian["c_comp_name"].ToString();
                _drDetail["c_biz_status"] = _drMian["c_biz_status"].ToString();
                _drDetail["c_biz_item"] = _drMian["c_biz_item"].ToString();
                _drDetail["c_addr"] = _drMian["c_addr"].ToString();
                _drDetail["c_tax_charge_name"] = _drMian["c_tax_charge_name"].ToString();
                _drDetail["c_tax_charge_hpno"] = _drMian["c_tax_charge_hpno"].ToString();
                _drDetail["c_tax_charge_email"] = _drMian["c_tax_charge_email"].ToString();
                _drDetail["c_tax_charge_name2"] = _drMian["c_tax_charge_name2"].ToString();
                _drDetail["c_tax_charge_hpno2"] = _drMian["c_tax_charge_hpno2"].ToString();
                _drDetail["c_tax_charge_email2"] = _drMian["c_tax_charge_email2"].ToString();



                _drDetail["seq"] = _drMian["seq"].ToString();
                // An empty deal date is skipped, so the new row keeps its default value for
                // dealdate.
                if (_drMian["dealdate"].ToString() != "")
                    _drDetail["dealdate"] = System.Convert.ToDateTime(_drMian["dealdate"].ToString()).ToString("yyyyMMdd");
                _drDetail["pname"] = _drMian["pname"].ToString();
                _drDetail["pnorm"] = _drMian["pnorm"].ToString();
                _drDetail["unit"] = _drMian["unit"].ToString();
                _drDetail["qty"] = _drMian["qty"].ToString();
                _drDetail["price"] = _drMian["price"].ToString();
                _drDetail["sup_amt"] = _drMian["sup_amt"].ToString();
                _drDetail["vat"] = _drMian["vat"].ToString();
                _drDetail["remarks_d"] = _drMian["remarks_d"].ToString();


                dtDetilTable.Rows.Add(_drDetail);
            }

            return dtDetilTable;
        }

        /// <summary>
        /// Builds a display table from Get_EtaxDisPlaySql, with typed writedate and dealdate
        /// columns added. As in the send builder, the first query row is dropped, so the query must
        /// return at least one row. Unlike the send builder, midx comes from each source row, and
        /// the change reason stays m_sTaxCngReason.
        /// </summary>
        private DataTable GetEtaxChangeDisPlayTable(DataTable _mDtTable)
        {
            DataTable dtDetilTable = null;
            String strSql = string.Empty;

            strSql = ModETax_OpenNet.Get_EtaxDisPlaySql();
            dtDetilTable = GVar.Db.GetDataTable(strSql);

            if (dtDetilTable != null)
            {
                var _newColW = new System.Data.DataColumn("writedate", typeof(DateTime));
                dtDetilTable.Columns.Add(_newColW);

                var _newColD = new System.Data.DataColumn("dealdate", typeof(DateTime));
                dtDetilTable.Columns.Add(_newColD);

            }
            


            dtDetilTable.Rows.RemoveAt(0);


            for (int nRow = 0; nRow < _mDtTable.Rows.Count; nRow++)
            {
                DataRow _drMian = _mDtTable.Rows[nRow];
                DataRow _drDetail = dtDetilTable.NewRow();

                _drDetail["midx"] = _drMian["midx"].ToString();
                _drDetail["pubcode"] = _drMian["pubcode"].ToString();
                // The source writedate must be exact yyyyMMdd text. It is parsed with the
                // invariant culture into a DateTime, and any other form throws.
                _drDetail["writedate"] = DateTime.ParseExact(_drMian["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture); ;
                _drDetail["changereason"] = m_sTaxCngReason;
                _drDetail["changebillappv"] = m_sTaxCngAPPV;
                _drDetail["changebilldate"] = m_sTaxCngDate;

                _drDetail["tax_type"] = _drMian["tax_type"].ToString();
                _drDetail["tax_type_real"] = _drMian["tax_type_real"].ToString();
                _drDetail["recved_yn"] = _drMian["recved_yn"].ToString();
                _drDetail["remarks_m"] = _drMian["remarks_m"].ToString();
                // Amounts, quantity and price are parsed with double.Parse, so each source value
                // must be numeric text.
                _drDetail["sup_amt_sum"] = double.Parse(_drMian["sup_amt_sum"].ToString());
                _drDetail["vat_sum"] = double.Parse(_drMian["vat_sum"].ToString());
                _drDetail["apptaxcode"] = (_drMian["apptaxcode"]);


                _drDetail["o_comp_sn"] = _drMian["o_comp_sn"].ToString();
                _drDetail["o_sub_comp_sn"] = _drMian["o_sub_comp_sn"].ToString();
                _drDetail["o_ceo_name"] = _drMian["o_ceo_name"].ToString();
                _drDetail["o_comp_name"] = _drMian["o_comp_name"].ToString();
                _drDetail["o_biz_status"] = _drMian["o_biz_status"].ToString();
                _drDetail["o_biz_item"] = _drMian["o_biz_item"].ToString();
                _drDetail["o_addr"] = _drMian["o_addr"].ToString();
                _drDetail["o_tax_charge_name"] = _drMian["o_tax_charge_name"].ToString();
                _drDetail["o_tax_charge_hpno"] = _drMian["o_tax_charge_hpno"].ToString();
                _drDetail["o_tax_charge_email"] = _drMian["o_tax_charge_email"].ToString();

                _drDetail["c_comp_sn"] = _drMian["c_comp_sn"].ToString();
                _drDetail["c_sub_comp"] = _drMian["c_sub_comp"].ToString();
                _drDetail["c_ceo_name"] = _drMian["c_ceo_name"].ToString();
                _drDetail["c_comp_name"] = _drMian["c_comp_name"].ToString();
                _drDetail["c_biz_status"] = _drMian["c_biz_status"].ToString();
                _drDetail["c_biz_item"] = _drMian["c_biz_item"].ToString();
                _drDetail["c_addr"] = _drMian["c_addr"].ToString();
                _drDetail["c_tax_charge_name"] = _drMian["c_tax_charge_name"].ToString();
                _drDetail["c_tax_charge_hpno"] = _drMian["c_tax_charge_hpno"].ToString();
                _drDetail["c_tax_charge_email"] = _drMian["c_tax_charge_email"].ToString();
                _drDetail["c_tax_charge_name2"] = _drMian["c_tax_charge_name2"].ToString();
                _drDetail["c_tax_charge_hpno2"] = _drMian["c_tax_charge_hpno2"].ToString();
                _drDetail["c_tax_charge_email2"] = _drMian["c_tax_charge_email2"].ToString();


                _drDetail["seq"] = _drMian["seq"].ToString();
                if (_drMian["dealdate"].ToString() != "")
                    _drDetail["dealdate"] = DateTime.ParseExact(_drMian["dealdate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                _drDetail["pname"] = _drMian["pname"].ToString();
                _drDetail["pnorm"] = _drMian["pnorm"].ToString();
                _drDetail["unit"] = _drMian["unit"].ToString();
                _drDetail["qty"] = double.Parse(_drMian["qty"].ToString());
                _drDetail["price"] = double.Parse(_drMian["price"].ToString());
                _drDetail["sup_amt"] = double.Parse(_drMian["sup_amt"].ToString());
                _drDetail["vat"] = double.Parse(_drMian["vat"].ToString());
                _drDetail["remarks_d"] = _drMian["remarks_d"].ToString();


                dtDetilTable.Rows.Add(_drDetail);
            }

            return dtDetilTable;
        }

    }
}
