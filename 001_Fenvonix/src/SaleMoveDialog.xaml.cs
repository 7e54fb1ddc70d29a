/*
 * Lets the user move selected sale or buy detail lines either to a new date or onto an existing
 * slip of the same customer, all inside one database transaction. The constructor receives the
 * source master rows and detail rows. The OK button runs DoMove, which fixes the target date,
 * checks it in IsValid and then calls DataMoveMain. DataMoveMain picks or creates the target
 * master, then either copies the lines with DataMoveDetail or only restamps their updater with
 * UpdateDetailUpdater, and logs each line. A -1 from any step rolls the transaction back, and the
 * dialog rejects pending changes on the detail table.
 */
using DevExpress.Xpf.Editors;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    public partial class SaleMoveDialog : Window
    {
        /// <summary>
        /// Per-form user settings keyed by class name plus biz mode, so each mode keeps its own
        /// window state and its own keep-created-date option.
        /// </summary>
        IConfigManager m_cfgForm;

        /// <summary>
        /// Source master rows. Rows[0] supplies the customer, ocode, remarks and the master used
        /// for logs; more than one row means the lines come from several slips.
        /// </summary>
        DataTable m_mstTable = null;
        /// <summary>
        /// Lines to move. Each row's KeyField value names its source master, and the table is
        /// rolled back with RejectChanges when the move fails.
        /// </summary>
        DataTable m_detTable = null;
        /// <summary>
        /// True when the whole slip was selected. It drives which options the dialog offers and
        /// whether DataMoveMain only rewrites the master date.
        /// </summary>
        bool m_parmIsSelectAll;
        object m_caller;

        BizMode m_bizMode;
        /// <summary>
        /// Target date, set by DoMove just before IsValid, either from the date picker or from the
        /// slip chosen in btnFind.
        /// </summary>
        DateTime m_dealDate;

        DateTime m_tmpDealDate2; // 기존전표 지정 후 데이타 이동시
        int m_tmpMidx2; // 기존전표로 데이타 이동시
        /// <summary>
        /// Used only for the per-line logs written at the end of DataMoveMain.
        /// </summary>
        SaleDetTable m_dbDet;
        public int NewMasterIndex { get; private set; } // 신규로 작성된 경우 신규 midx
        
        public SaleMoveDialog(BizMode _bizMode, DataTable _mstTable, DataTable _detTable, bool _isSelectAll, object _caller = null)
        {
            InitializeComponent();

            m_mstTable = _mstTable;
            m_detTable = _detTable;
            m_bizMode = _bizMode;
            m_parmIsSelectAll = _isSelectAll;
            m_caller = _caller;
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + _bizMode.ToString(), 1);
            m_dbDet = new SaleDetTable(GVar.Db, m_bizMode);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (m_parmIsSelectAll)
            {
                // The type comparison is exact, so only a SaleSaveUC caller keeps both options,
                // with the first relabelled as changing the slip's date. Any other select-all
                // caller is forced onto the existing-slip option with the first disabled.
                if (m_caller != null && m_caller.GetType() == typeof(SaleSaveUC))
                {
                    rdoMoveType1.Content = "전표의 일자변경";
                    return;
                }
                rdoMoveType2.IsChecked = true;
                rdoMoveType1.IsEnabled = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the dialog closes before its controls are
            // initialised.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            InitControls();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!DoMove())
            {
                // Undoes in-memory edits made during the failed attempt, such as the data_updated
                // copies and updater assignments, so the detail rows match what the rolled-back
                // database holds.
                m_detTable.RejectChanges();
                return;
            }
            DialogResult = true;
        }

        private void rdoMoveType2_Click(object sender, RoutedEventArgs e)
        {
            if (txtTradeNum.Text == string.Empty)
            {
                // Opens the search automatically when the existing-slip option is picked and no
                // slip has been chosen yet.
                btnFind.PerformClick();
            }
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // The search is limited to the first source master's ccode and ocode, and its customer
            // field is locked.
            SaleFindWindow saleFindWindow = new SaleFindWindow(m_bizMode, (int)m_mstTable.Rows[0]["ccode"], 0, (int)m_mstTable.Rows[0]["ocode"]);
            saleFindWindow.fbCustomer.IsEnabled = false;
            saleFindWindow.Owner = this;
            if (saleFindWindow.ShowDialog() == true && saleFindWindow.ResultMasterIdx > 0)
            {
                DataRow resultRow = saleFindWindow.ResultDataRow;
                // Rejects a slip that is itself one of the source masters.
                foreach (DataRow row in m_mstTable.Rows)
                {
                    if (saleFindWindow.ResultMasterIdx == (int)row["midx"])
                    {
                        MsgBox.ShowInformation("일자변경전과 동일한 전표를 선택하였습니다.");
                        return;
                    }
                }
                if ((int)resultRow["ccode"] != (int)m_mstTable.Rows[0]["ccode"])
                {
                    MsgBox.ShowInformation("거래처가 다릅니다.");
                    return;
                }
                // Any nonzero tax_yn means a tax invoice exists, and such a slip cannot receive
                // lines.
                if (Convert.ToInt64(resultRow["tax_yn"]) != 0)
                {
                    MsgBox.ShowInformation("(세금)계산서가 발행된 전표에 추가할 수 없습니다.");
                    return;
                }

                DateTime dealDate = (DateTime)resultRow["dealdate"];

                // CompareTo of zero or less rejects dates on or before the last closing date.
                if (dealDate.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
                {
                    MsgBox.ShowInformation(string.Format("거래일자가 마감된 일자입니다.\n마감일자:{0}", DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)));
                    return;
                }
                // These are stored only after every check passes, so a rejected later search
                // leaves an earlier valid choice in place.
                m_tmpMidx2 = saleFindWindow.ResultMasterIdx;
                m_tmpDealDate2 = dealDate;

                string tradeNum = string.Empty;
                if (m_bizMode == BizMode.SALE)
                {
                    tradeNum = m_tmpMidx2.ToString();
                }
                else
                {
                    tradeNum = resultRow["dealnum"].ToString();
                    if (tradeNum.Length >= 12)
                    {
                        // Inserting at 10 first keeps position 6 unshifted, so "123456789012"
                        // becomes "1234567890-12" and then "123456-7890-12".
                        tradeNum = tradeNum.Insert(10, "-").Insert(6, "-");
                    }
                }
                txtTradeNum.Text = tradeNum;
            }
        }

        bool InitControls()
        {
            dtpDate.ToDay(); // 일자변경 시 현재 일자를 기본으로
            if (m_bizMode == BizMode.SALE)
                lblTradeNumTitle.Content = "전표번호:";
            // Restores the saved keep-created-date choice, defaulting to false.
            chkKeepDataCreated.IsChecked = bool.Parse(m_cfgForm.GetValue("일자변경_등록일시유지", false.ToString()));
            return true;
        }

        /// <summary>
        /// The date-change option with the whole slip rejects a date equal to any source master's
        /// date. The existing-slip option requires a search result. Both then require a date after
        /// the last closing date, and each failure shows a message and returns false.
        /// </summary>
        bool IsValid()
        {
            if (true == rdoMoveType1.IsChecked)
            {
                if (m_parmIsSelectAll)
                {
                    foreach (DataRow row in m_mstTable.Rows)
                    {
                        if (m_dealDate.Equals((DateTime)row["dealdate"]))
                        {
                            MsgBox.ShowInformation("이전 거래일자와 동일합니다.");
                            return false;
                        }
                    }
                }
            }
            else if (true == rdoMoveType2.IsChecked)
            {
                if (txtTradeNum.Text == string.Empty)
                {
                    MsgBox.ShowInformation("기존전표가 검색되지 않았습니다.");
                    return false;
                }
            }
            if (m_dealDate.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MsgBox.ShowInformation(string.Format("거래일자가 마감된 일자입니다.\n마감일자:{0}", DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)));
                return false;
            }

            return true;
        }

        bool DoMove()
        {
            if (rdoMoveType1.IsChecked == true)
            {
                m_dealDate = dtpDate.DateTime;
            }
            else
            {
                // The existing slip's date becomes the target date, so the closing check and the
                // logs use it.
                m_dealDate = m_tmpDealDate2;
            }
            if (!IsValid())
                return false;

            // The new master, the copied lines and their logs are written in one transaction, so
            // a failed move leaves no partial slip behind.
            using (DbTransaction t = GVar.Db.BeginTransaction())
            {
                // -1 is the failure sentinel returned by DataMoveMain and its helpers.
                NewMasterIndex = DataMoveMain();
                if (NewMasterIndex == -1)
                {
                    t.Rollback();
                    return false;
                }
                t.Commit();
            }

            return true;
        }

        /// <summary>
        /// Returns the target master's midx, or -1 on failure. It uses the same master for a
        /// whole-slip date change, a freshly inserted master for a partial date change, and the
        /// searched slip for the existing-slip option.
        /// </summary>
        int DataMoveMain()
        {
            int newMasterIndex;
            DataTable dtTable;
            DataRow dtRowMst;
            SaleMstTable dbTable = new SaleMstTable(GVar.Db, m_bizMode);
            if (rdoMoveType1.IsChecked == true)
            {
                dtTable = m_mstTable.Clone();
                // Lets a cloned row exist without a key until InsertRow assigns one.
                dtTable.Columns[dbTable.KeyField].AllowDBNull = true;
                if (m_parmIsSelectAll)
                {
                    // A detached copy carries the new date to the database, while the same values
                    // are set on the caller's row so it shows the new date too.
                    dtTable.ImportRow(m_mstTable.Rows[0]);
                    dtRowMst = dtTable.Rows[0];
                    DbObject.TableBase.ChangedAssign(dtRowMst, SaleMstTable.Fields.dealdate, m_dealDate);
                    DbObject.TableBase.ChangedAssign(dtRowMst, SaleMstTable.Fields.data_updater, GVar.LoginUser.UserCode);
                    DbObject.TableBase.ChangedAssign(dtRowMst, SaleMstTable.Fields.data_updater_name, GVar.LoginUser.UserName);

                    DbObject.TableBase.ChangedAssign(m_mstTable.Rows[0], SaleMstTable.Fields.dealdate, m_dealDate);
                    DbObject.TableBase.ChangedAssign(m_mstTable.Rows[0], SaleMstTable.Fields.data_updater, GVar.LoginUser.UserCode);
                    DbObject.TableBase.ChangedAssign(m_mstTable.Rows[0], SaleMstTable.Fields.data_updater_name, GVar.LoginUser.UserName);

                    if (!dbTable.UpdateField(dtRowMst, SaleMstTable.Fields.dealdate)) // 일자변경만
                        return -1;
                    newMasterIndex = (int)dtRowMst[SaleMstTable.Fields.midx]; // 변경된 Master Index 반환
                }
                else
                {
                    dtRowMst = dbTable.GetNewRow(dtTable);
                    newMasterIndex = DataMoveMaster(dbTable, dtRowMst);
                    if (newMasterIndex == -1)
                        return -1;
                }
            }
            else
            {
                newMasterIndex = m_tmpMidx2;
                // Loads the chosen existing master by its midx; its row supplies the key and date
                // for the copied lines.
                dtTable = dbTable.GetDataTable(newMasterIndex.ToString());
                dtRowMst = dtTable.Rows[0];
            }
            SaleDetTable dbTableDet = new SaleDetTable(GVar.Db, m_bizMode);
            // Lines stay in place only when the target is the single source master, for example a
            // whole-slip date change of one slip. In that case only the updater is restamped;
            // otherwise the lines are copied under the target.
            if (newMasterIndex != (int)m_mstTable.Rows[0]["midx"] || m_mstTable.Rows.Count > 1)
            {
                if (!DataMoveDetail(newMasterIndex, dtRowMst, dbTableDet))
                    return -1;
            }
            else
            {
                if (!UpdateDetailUpdater(newMasterIndex, dbTableDet))
                {
                    return -1;
                }
            }

            for (int i = 0; i < m_detTable.Rows.Count; i++)
            {
                // Every detail line gets a log against the first source master with seq -1. This
                // comes on top of the per-line log DataMoveDetail writes with the new seq.
                m_dbDet.WriteUpdatedLog(m_mstTable.Rows[0], m_detTable.Rows[i], -1, DataInputPath.BASIC_DATE_CHANGE);
            }

            return newMasterIndex;
        }

        /// <summary>
        /// Fills a new master from the first source master, marked BASIC_MOVE and stamped with the
        /// current user, then validates and inserts it. It returns the midx filled in by the
        /// insert, or -1 after showing the validation message.
        /// </summary>
        int DataMoveMaster(TableBase _dbMst, DataRow _dtRowMst)
        {
            _dtRowMst[SaleMstTable.Fields.dealdate] = m_dealDate;
            _dtRowMst[SaleMstTable.Fields.ccode] = m_mstTable.Rows[0][SaleMstTable.Fields.ccode];
            _dtRowMst[SaleMstTable.Fields.ocode] = m_mstTable.Rows[0][SaleMstTable.Fields.ocode];
            _dtRowMst[SaleMstTable.Fields.input_type] = DataInputPath.BASIC_MOVE;
            _dtRowMst[SaleMstTable.Fields.remarks] = m_mstTable.Rows[0][SaleMstTable.Fields.remarks];
            _dtRowMst[SaleMstTable.Fields.data_creator] = GVar.LoginUser.UserCode;
            _dtRowMst[SaleMstTable.Fields.data_updater] = GVar.LoginUser.UserCode;

            if (!_dbMst.IsValidInput(SaveMode.ADDNEW, _dtRowMst))
            {
                if (_dbMst.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(_dbMst.LastInvalidErrMessage);
                else
                    MessageBox.Show("알 수 없는 오류 발생!");
                return -1;
            }
            if (!_dbMst.InsertRow(_dtRowMst, true))
                return -1;

            return (int)_dtRowMst[SaleMstTable.Fields.midx];
        }

        /// <summary>
        /// Copies each source line into a new detail row under _mastIndex and returns false on the
        /// first validation or insert failure.
        /// </summary>
        bool DataMoveDetail(int _mastIndex, DataRow _dtRowMst, TableBase _dbDet)
        {
            DataTable dtTable = GVar.Db.GetEmptyDataTable(_dbDet.TableName);
            string[] dbFields = null;
            // Only these columns are copied from the source line; the keys, input type, creator,
            // updater and slip type are set separately below.
            dbFields = new string[] { SaleDetTable.Fields.pcode,
                                    SaleDetTable.Fields.pname,
                                    SaleDetTable.Fields.pnorm,
                                    SaleDetTable.Fields.qty,
                                    SaleDetTable.Fields.price,
                                    SaleDetTable.Fields.sup_amt,
                                    SaleDetTable.Fields.vat,
                                    SaleDetTable.Fields.dc,
                                    SaleDetTable.Fields.tot_amt,
                                    SaleDetTable.Fields.tax_type,
                                    SaleDetTable.Fields.scode,
                                    SaleDetTable.Fields.charge_code,
                                    SaleDetTable.Fields.remarks,
                                    SaleDetTable.Fields.taxno
                                    };
            // Holds one copy of the current line's source master with the target key and date,
            // used for that line's log.
            DataTable mstTable = m_mstTable.Clone();
            DataRow mstRow = null;

            ProgressDialog waitWin = new ProgressDialog();
            waitWin.Show(Owner, "일자변경 중...", m_detTable.Rows.Count);

            int seq;
            if (rdoMoveType1.IsChecked == true)
            {
                seq = 1;
            }
            else
            {
                // On an existing slip, numbering continues from the next free seq of that master;
                // a new master starts at 1.
                seq = GVar.Db.GetNextSeq(_dbDet.TableName, _dbDet.KeyField2, string.Format("{0} = {1}", _dbDet.KeyField, _mastIndex));
            }
            // rowIndex is incremented before use, so with a start seq of 4 the three copied lines
            // get seq 4, 5 and 6.
            int rowIndex = -1;
            int oldMidx = -1;
            for (int row = 0; row < m_detTable.Rows.Count; row++)
            {
                int midx = (int)m_detTable.Rows[row][_dbDet.KeyField];
                // Lines already on the target slip are not copied, but they still advance the
                // progress bar.
                if (midx == _mastIndex)
                {
                    waitWin.Increase();
                    continue;
                }

                // The master copy is rebuilt whenever a line's source midx differs from the
                // previous line's.
                if (oldMidx != midx)
                {
                    oldMidx = midx;
                    mstTable.Clear();
                    if (m_mstTable.Rows.Count > 1)
                    {
                        // With several masters the row is found by midx through Rows.Find; with
                        // one master, row 0 is used directly.
                        mstTable.ImportRow(m_mstTable.Rows.Find(midx));
                    }
                    else
                    {
                        mstTable.ImportRow(m_mstTable.Rows[0]);
                    }
                    mstRow = mstTable.Rows[0];
                    // Takes the target key and date so the log records the line under its new
                    // slip.
                    mstRow[_dbDet.KeyField] = _dtRowMst[_dbDet.KeyField];
                    mstRow[SaleMstTable.Fields.dealdate] = _dtRowMst[SaleMstTable.Fields.dealdate];
                }

                rowIndex++;
                DataRow dtRow = _dbDet.GetNewRow(dtTable);
                for (int i = 0; i < dbFields.Length; i++)
                {
                    dtRow[dbFields[i]] = m_detTable.Rows[row][dbFields[i]];
                }

                dtRow[_dbDet.KeyField] = _mastIndex;
                dtRow[_dbDet.KeyField2] = rowIndex + seq;
                dtRow[SaleDetTable.Fields.input_type] = DataInputPath.BASIC_MOVE;
                dtRow[SaleDetTable.Fields.data_creator] = GVar.LoginUser.UserCode;
                dtRow[SaleDetTable.Fields.data_updater] = GVar.LoginUser.UserCode;
                dtRow[SaleDetTable.Fields.slip_type] = m_detTable.Rows[row][SaleDetTable.Fields.slip_type];

                if (!_dbDet.IsValidInput(SaveMode.ADDNEW, dtRow))
                {
                    if (_dbDet.LastInvalidErrMessage != string.Empty)
                        MessageBox.Show(_dbDet.LastInvalidErrMessage);
                    else
                        MessageBox.Show("알 수 없는 오류 발생!");
                    return false;
                }

                if (!_dbDet.InsertRow(dtRow, _dtRowMst))
                    return false;

                // Mirrors the new row's data_updated onto the source line in the caller's table.
                m_detTable.Rows[row][SaleDetTable.Fields.data_updated] = dtRow[SaleDetTable.Fields.data_updated];

                ((SaleDetTable)_dbDet).WriteUpdatedLog(mstRow, m_detTable.Rows[row], (int)dtRow[SaleDetTable.Fields.seq], DataInputPath.BASIC_DATE_CHANGE);

                if (chkKeepDataCreated.IsChecked == true)
                {
                    // When chosen, the source line's original creation time is reformatted and
                    // written onto the new row through a direct UPDATE on sale_d or buy_d, keyed
                    // by the new midx and seq.
                    string strDataCreated = m_detTable.Rows[row][DetColumn.DATA_CREATED].ToString();  // 등록일
                    DateTime dataCreated = new DateTime();
                    dataCreated = DateTime.Parse(strDataCreated);
                    string rvDataCreated = dataCreated.ToString("yyyy-MM-dd HH:mm:ss");
                    string tblName = m_bizMode == BizMode.SALE ? "sale_d" : "buy_d";
                    string strSql = "";
                    strSql = string.Format("UPDATE {0} AS s SET s.data_created = '{1}' WHERE s.midx = {2} and s.seq = {3}",
                        tblName, rvDataCreated, (int)dtRow[DetColumn.MIDX], (int)dtRow[DetColumn.SEQ]);
                    GVar.Db.ExecuteNonQuery(strSql);
                }


                waitWin.Increase();
            }
            waitWin.Close();

            FloatMsg.Show("처리가 완료되었습니다.", this, false, 1000);
            return true;
        }

        /// <summary>변경 안된 데이터들 반영</summary>
        bool UpdateDetailUpdater(int _mastIndex, TableBase _dbDet)
        {
            ProgressDialog waitWin = new ProgressDialog();
            waitWin.Show(Owner, "일자변경 중...", m_detTable.Rows.Count);

            for (int row = 0; row < m_detTable.Rows.Count; row++)
            {
                int midx = (int)m_detTable.Rows[row][_dbDet.KeyField];
                // Only lines already on the target slip are handled here; all others are skipped.
                if (midx != _mastIndex)
                {
                    waitWin.Increase();
                    continue;
                }

                DataRow dtRow = m_detTable.Rows[row];
                // The database write happens only when ChangedAssign returns true for the updater
                // field.
                if (DbObject.TableBase.ChangedAssign(dtRow, DbObject.SaleDetTable.Fields.data_updater, GVar.LoginUser.UserCode))
                    ((SaleDetTable)_dbDet).UpdateRowUpdater(dtRow);

                waitWin.Increase();
            }

            waitWin.Close();

            FloatMsg.Show("처리가 완료되었습니다.", this, false, 1000);

            // Always succeeds; nothing in this loop returns false.
            return true;
        }

        private void chkKeepDataCreated_Click(object sender, RoutedEventArgs e)
        {            
            // The option is saved on every click, not only when the dialog is confirmed.
            m_cfgForm.SetValue("일자변경_등록일시유지", chkKeepDataCreated.IsChecked.ToString());
        }
    }
}
