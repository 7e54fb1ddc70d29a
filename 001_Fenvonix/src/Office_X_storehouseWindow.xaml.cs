/*
 * Edits which offices may use each storehouse, stored as (ocode, scode) rows in
 * office_x_storehouse. FillStoreHouses loads the storehouse list. FillOffices lists the offices
 * for the selected storehouse, ticks those already linked and records their ids in m_sSelectedOld.
 * Save, SelectionChanged and Closing each compare every office's tick with that snapshot: Save
 * inserts or deletes rows for the differences, while the other two ask before discarding them.
 * Click handlers refuse some unticks at once, and SaveUnSelected refuses deletes blocked by stock
 * or employee defaults before removing the link and its stock rows.
 */
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting.Preview;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Fenvonix.Modules;

namespace Fenvonix {
    /// <summary>
    /// Interaction logic for Office_X_storehouseWindow.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class Office_X_storehouseWindow : Window {
        /// <summary>
        /// Semicolon-delimited ids of the offices linked in the database to the selected
        /// storehouse, for example ";3;7;". The leading and trailing ';' mean a lookup of ";7;"
        /// cannot match inside ";17;". FillOffices rebuilds it and Save rewrites it after writing
        /// changes.
        /// </summary>
        string m_sSelectedOld = string.Empty;
        /// <summary>
        /// Per-window settings store, keyed by the class name; it holds the three view checkbox
        /// states and is passed to the shared load and close helpers.
        /// </summary>
        ZalneVia.IConfigManager m_cfgForm;

        public Office_X_storehouseWindow() {
            InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
        }
        #region 이벤트

        /// <summary>
        /// 초기값 설정
        /// </summary>
        bool InitControls() {
            // On failure the window closes and false is returned, so Window_Loaded stops.
            if(!GMod.WindowLoadedCommon(this, m_cfgForm)) {
                Close();
                return false;
            }

            // Each setting defaults to "True" when absent; bool.Parse throws if the stored text is
            // neither True nor False.
            chkViewHideStoreHouse.IsChecked = bool.Parse(m_cfgForm.GetValue("숨김_창고_보기", true.ToString()));
            chkViewHideOffice.IsChecked = bool.Parse(m_cfgForm.GetValue("숨김_사업장_보기", true.ToString()));
            chkViewSelectOffice.IsChecked = bool.Parse(m_cfgForm.GetValue("선택된_사업장만_보기", true.ToString()));
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The lists are not filled here; Window_ContentRendered loads them after its view
            // authority check.
            if(!InitControls()){ Close(); return; };
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            //변경된 내용이 있는지 체크한후 안내 메시지
            bool isChanged = false;
            // An office whose current tick differs from the snapshot counts as an unsaved change,
            // and the loop stops at the first one.
            for (int i = 0; i < OfficeList.Items.Count; i++) {
                int nRefId = ((OfficeListItem)OfficeList.Items[i]).Id;
                bool isSelected_old = Convert.ToBoolean(m_sSelectedOld.IndexOf(";" + nRefId.ToString() + ";") > -1);
                if(GetItemChecked(i) != isSelected_old) {
                    isChanged = true;
                    break;
                }
            }

            if(isChanged) {
                if(ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No) {
                    // Cancelling keeps the window open and also skips the common closing step
                    // below.
                    e.Cancel = true;
                    return;
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            // Without input authority nothing is saved.
            if(!GVar.Auth.CheckAuth(this.GetType().Name, DbObject.AuthorityType.INPUT)) return;

            //체크상태와 디비 상태를 비교하여 체크상태로 변경된게 있으면 추가
            //해제상태로 변경된게 있으면 해제
            if(GVar.LoginUser.IsAdmin && (StoreHouseList.Items.Count > 0)) {
                // The result of Save is not read; the reload below shows the database state
                // whether or not every write succeeded.
                Save();

                StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
                if(sli == null) return;
                FillOffices(sli.code);
                // The colour is recomputed: reset to black, then blue when more than one link row
                // names this storehouse, e.g. offices 3 and 7 both linked gives two rows.
                sli.ContentColor = Brushes.Black;
                StoreHouseList.Items.Refresh();
                DataTable dt = GetOfficeXStoreHouseDt();
                if(dt != null && dt.Rows.Count > 0) {
                    if(dt.Select("scode = " + sli.code.ToString()).Length > 1) {
                        sli.ContentColor = Brushes.Blue;
                        StoreHouseList.Items.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Writes one insert or delete for each office whose tick differs from m_sSelectedOld. It
        /// returns false at the first failed write; rows written before that stay written and the
        /// snapshot is left unchanged. Example: snapshot ";3;", office 3 unticked and office 7
        /// ticked gives a delete for 3, an insert for 7 and checkedCount 2.
        /// </summary>
        private bool Save() {
            if(StoreHouseList.SelectedIndex == -1) {
                MessageBox.Show("창고가 선택되지 않았습니다.");
                return false;
            }

            //변경된게 하나라도 있으면 저장
            int sCode = (StoreHouseList.SelectedItem as StoreHouseListItem).code;
            int checkedCount = 0;
            for (int i = 0; i < OfficeList.Items.Count; i++) {
                OfficeListItem sli = (OfficeListItem)OfficeList.Items[i];
                int nRefId = sli.Id;
                bool isSelected_old = Convert.ToBoolean(m_sSelectedOld.IndexOf(";" + nRefId.ToString() + ";") > -1);
                if(GetItemChecked(i) != isSelected_old) {
                    checkedCount++;
                    if(GetItemChecked(i)) {
                        if(!SaveSelected(nRefId, sCode, sli.DisplayName)) return false;
                    } else {
                        if(!SaveUnSelected(nRefId, sCode, sli.DisplayName)) return false;
                    }
                }
            }
            // Shown even when no office changed, since checkedCount is not tested first.
            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", false);

            //반품창고 지정되지 않은 사업장 유무 검사
            if(GVar.ConfigDB.OptReturnStoreHouseUse && sCode == GVar.ConfigDB.OptReturnStoreHouseCode) {
                for (int i = 0; i < OfficeList.Items.Count; i++) {
                    OfficeListItem sli = (OfficeListItem)OfficeList.Items[i];

                    if(sli.IsChecked) continue;

                    if(sli.ContentColor == Brushes.Black) {
                        //반품창고사용 설정인데, 사업장을 지정하지 않았으면 안내메시지 출력
                        ZalneVia.MsgBox.ShowInformation(string.Format("반품창고가 지정되지 않은 사업장이 발견되었습니다.\n" +
                                                                        "해당 사업장에서 반품(마이너스) 처리시 재고계산이 제대로 되지 않으니, 반드시 " +
                                                                        "[사업장별 창고지정]에서 설정후 사용바랍니다."), "");
                        break;
                    }
                }
            }

            // With no changes the snapshot is kept as it is.
            if(checkedCount == 0) return true;
            m_sSelectedOld = ";";
            for (int i = 0; i < OfficeList.Items.Count; i++) {
                OfficeListItem sli = (OfficeListItem)OfficeList.Items[i];
                m_sSelectedOld += sli.Id.ToString() + ";";
            }
            return true;
        }

        /// <summary>
        /// Returns every office-storehouse link row joined to its office; rows of hidden offices
        /// are left out unless the hidden-office box is ticked. Callers count rows per scode to
        /// colour storehouses.
        /// </summary>
        private DataTable GetOfficeXStoreHouseDt() {
            string sSql = string.Empty;

            sSql = "SELECT r.ocode, r.scode FROM office_x_storehouse AS r";
            sSql += " INNER JOIN offices AS o";
            sSql += " ON r.ocode = o.code";

            if(chkViewHideOffice.IsChecked == false) {
                sSql += " WHERE o.hidden = 0";
            }

            return GVar.Db.GetDataTable(sSql);
        }

        /// <summary>
        /// Reloads the storehouse list. Administrators see all storehouses; others see only those
        /// linked to their own office, through the inner join. Hidden storehouses are left out
        /// unless that box is ticked.
        /// </summary>
        private void FillStoreHouses(bool isAdmin) {
            string sSql = string.Empty;
            DbDataReader dr = null;
            // Read once before the loop, so each storehouse's link count comes from this single
            // query.
            DataTable dt = GetOfficeXStoreHouseDt();

            StoreHouseList.Items.Clear();

            sSql += " SELECT s.code, s.name, s.hidden FROM storehouses AS s";
            if(!isAdmin) {
                sSql += " INNER JOIN office_x_storehouse AS r ON (s.code = r.scode AND r.ocode = " + GVar.LoginUser.OfficeCode.ToString() + ")";
            }
            if(chkViewHideStoreHouse.IsChecked == false) {
                sSql += " WHERE s.hidden = 0";
            }

            // If the query fails the list stays empty.
            if(!GVar.Db.ExecuteReader(sSql, out dr)) return;
            while (dr.Read()) {
                // Rows with a null code or name are skipped.
                if(dr["code"] != DBNull.Value && dr["name"] != DBNull.Value) {
                    StoreHouseListItem sli = new StoreHouseListItem();
                    sli.code = int.Parse(dr["code"].ToString());
                    sli.name = dr["name"].ToString();
                    sli.DisplayName = "[" + sli.code.ToString() + "] "+ sli.name;
                    // Red marks a hidden storehouse; otherwise blue when more than one link row
                    // names it, black when there are zero or one.
                    if(bool.Parse(dr["hidden"].ToString())) {
                        sli.ContentColor = Brushes.Red;
                    } else {
                        sli.ContentColor = Brushes.Black;
                        if(dt != null && dt.Rows.Count > 0) {
                            if(dt.Select("scode = " + sli.code.ToString()).Length > 1) {
                                sli.ContentColor = Brushes.Blue;
                            }
                        }
                    }
                    StoreHouseList.Items.Add(sli);
                }
            }
            dr.Close();

            // Selecting the first row raises SelectionChanged; the callers then call FillOffices
            // for the selected item themselves.
            if(StoreHouseList.Items.Count > 0) StoreHouseList.SelectedIndex = 0;

        }

        /// <summary>
        /// Lists offices for storehouse scode and resets the snapshot to match. The LEFT JOIN keeps
        /// every office; r.ocode is non-null only when a link row exists, and that ticks the
        /// office. Example: links for offices 3 and 7 give ";3;7;".
        /// </summary>
        private void FillOffices(int scode) {
            OfficeList.Items.Clear();
            m_sSelectedOld = ";";
            bool isSelected;
            string sSql = "SELECT o.code, o.comp_name, r.ocode, o.hidden FROM offices as o LEFT JOIN office_x_storehouse AS r " +
                                    "ON (o.code = r.ocode and r.scode = " + scode.ToString() + ")";
            if(chkViewHideOffice.IsChecked == false) {
                sSql += " WHERE o.hidden = 0";
            }
            sSql += " ORDER BY o.code";
            DbDataReader dr = null;
            if(!GVar.Db.ExecuteReader(sSql, out dr)) return;
            while(dr.Read()) {
                if(dr["ocode"] != DBNull.Value) {
                    isSelected = true;
                    m_sSelectedOld += dr["code"].ToString() + ";";
                } else {
                    isSelected = false;
                }
                OfficeListItem sli = new OfficeListItem();
                // The unboxing cast needs the column value to be exactly an Int32; any other
                // numeric type throws.
                sli.Id = (int)dr["code"];
                sli.IsChecked = isSelected;
                sli.Name = dr["comp_name"].ToString();
                sli.DisplayName = "[" + sli.Id.ToString() + "] " + sli.Name;
                if(bool.Parse(dr["hidden"].ToString())) {
                    sli.ContentColor = Brushes.Red;
                } else {
                    sli.ContentColor = Brushes.Black;
                }

                // In selected-only mode just linked offices are added; the snapshot above still
                // records every linked row that was read.
                if(chkViewSelectOffice.IsChecked == true) {
                    if(isSelected) OfficeList.Items.Add(sli);
                } else {
                    OfficeList.Items.Add(sli);
                }
            }
            dr.Close();
        }

        /// <summary>
        /// Counts every link row for the office across all storehouses, taken from the database and
        /// not from unsaved ticks. Rows[0] exists because count(*) without GROUP BY returns one
        /// row.
        /// </summary>
        private int GetOfficeCheckedCount(int ocode) {
            string sSql = "SELECT count(*) AS `count` FROM office_x_storehouse WHERE ocode = " + ocode.ToString();
            return int.Parse(GVar.Db.GetDataTable(sSql).Rows[0]["count"].ToString());
        }

        /// <summary>
        /// Reads the tick of the office at the given list position; index must lie within
        /// OfficeList.Items.
        /// </summary>
        private bool GetItemChecked(int index) {
            return ((OfficeListItem)OfficeList.Items[index]).IsChecked;
        }

        //창고별 사업장 지정
        private bool SaveSelected(int ofcCode, int stoCode, string stoName) {
            // Zero affected rows counts as failure: a message is shown and false makes Save stop.
            string sSql = string.Format("INSERT INTO office_x_storehouse (ocode, scode) VALUES ({0}, {1})", ofcCode, stoCode);

            int nAffectedCount = GVar.Db.ExecuteNonQuery(sSql);
            if(nAffectedCount <= 0) {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return false;
            }

            return true;
        }

        //창고별 사업장 지정해제
        private bool SaveUnSelected(int ofcCode, int stoCode, string stoName) {
            string sWhere = "ocode = " + ofcCode.ToString();
            sWhere += " AND scode = " + stoCode.ToString();
            sWhere += " AND qty <> 0";
            //기초재고 입력된 창고사용 사업장 지정해제시 경고 메세지 출력
            if(GVar.Db.IsExistRow("stock_begin", sWhere)) {
                ZalneVia.MsgBox.ShowExclamation(string.Format("[{0}] 창고에 기초재고가 입력되어 있습니다.\n\n기초재고가 입력된 창고에 대한 " +
                                                                "사업장을 지정해제 할 수 없습니다."
                                                                , stoName)
                                                , "");
                return false;
            }

            //재고가 있는 창고에 대한 사업장 지정해제시 경고 메세지 출력
            sWhere = "ocode = " + ofcCode.ToString();
            sWhere += " AND scode = " + stoCode.ToString();
            sWhere += " AND qty <> 0";
            if(GVar.Db.IsExistRow("stock_current", sWhere)) {
                ZalneVia.MsgBox.ShowExclamation(string.Format("[{0}] 창고에 재고가 있습니다.\n\n재고가 남아 있는 창고에 대한 " +
                                                                "사업장을 지정해제 할 수 없습니다."
                                                                , stoName)
                                                , "");
                return false;
            }

            sWhere = "ocode = " + ofcCode.ToString();
            sWhere += " AND scode = " + stoCode.ToString();
            if(GVar.Db.IsExistRow("employees", sWhere)) {
                ZalneVia.MsgBox.ShowExclamation(string.Format("[{0}] 를 기본창고로 사용중인 직원이 있습니다.\n\n먼저 직원관리에서 기본창고를 다른 창고로 수정해야 합니다.", stoName), "");
                return false;
            }

            string sSql = "DELETE FROM office_x_storehouse";
            sSql += " WHERE ocode=" + ofcCode.ToString();
            sSql += " AND scode=" + stoCode.ToString();

            // The link delete must affect a row; zero means failure, and the stock rows are then
            // left alone.
            int nAffectedCount = GVar.Db.ExecuteNonQuery(sSql);
            if(nAffectedCount <= 0) {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return false;
            }

            //기초재고입력 정보 삭제
            sSql = "DELETE FROM stock_begin";
            sSql += " WHERE ocode = " + ofcCode.ToString();
            sSql += " AND scode = " + stoCode.ToString();
            GVar.Db.ExecuteNonQuery(sSql);

            //재고정보 삭제
            sSql = "DELETE FROM stock_current";
            sSql += " WHERE ocode = " + ofcCode.ToString();
            sSql += " AND scode = " + stoCode.ToString();
            GVar.Db.ExecuteNonQuery(sSql);

            return true;
        }

        #endregion

        #region 이벤트

        /// <summary>
        /// Runs when an office checkbox is clicked and finds the office whose DisplayName equals
        /// the box's content. If that office's item is now unticked, the click is reversed when the
        /// office has exactly one link row in the database, or when an employee uses this office
        /// and storehouse as default.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            CheckBox cb = sender as CheckBox;

            StoreHouseListItem shli = StoreHouseList.SelectedItem as StoreHouseListItem;

            foreach (OfficeListItem sli in OfficeList.Items) {
                if(cb.Content.ToString() == sli.DisplayName) {

                    int sCode = shli.code;
                    int ofCode = sli.Id;

                    if(sli.IsChecked == false) {
                        // A count of exactly 1 blocks the untick; 2 or more lets it through.
                        if(GetOfficeCheckedCount(ofCode) == 1) {
                            System.Windows.MessageBox.Show("[" + sli.DisplayName + "] 사업장에 대한 창고가 적어도 1개 이상 지정되어야 합니다.", GMod.GetApplicationProductName());

                            // Flipping IsChecked back undoes the toggle the click made.
                            cb.IsChecked = !cb.IsChecked;
                            e.Handled = true;
                            return;
                        }

                        string sSql = string.Empty;
                        sSql = "ocode = " + ofCode.ToString();
                        sSql += " AND scode = " + sCode.ToString();
                        if(GVar.Db.IsExistRow("employees", sSql)) {
                            System.Windows.MessageBox.Show(string.Format("[{0}]에서 [{1}]을(를) 기본창고로 사용중인 직원이 있습니다.\n\n\n먼저 직원관리에서 기본창고를 다른 창고로 수정해야 합니다.", sli.DisplayName, shli.name), GMod.GetApplicationProductName());
                            cb.IsChecked = !cb.IsChecked;
                            e.Handled = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Saves the choice and reloads the offices, which also rebuilds the snapshot and drops
        /// unsaved ticks.
        /// </summary>
        private void chkViewHideOffice_Click(object sender, RoutedEventArgs e) {
            m_cfgForm.SetValue("숨김_사업장_보기", chkViewHideOffice.IsChecked.ToString());

            StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
            if(sli != null) {
                FillOffices(sli.code);
            }
        }

        private void chkViewSelectOffice_Click(object sender, RoutedEventArgs e) {
            m_cfgForm.SetValue("선택된_사업장만_보기", chkViewSelectOffice.IsChecked.ToString());

            StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
            if(sli != null) {
                FillOffices(sli.code);
            }
        }

        /// <summary>
        /// Reloads the storehouses, then the offices for whichever storehouse ends up selected.
        /// </summary>
        private void chkViewHideStoreHouse_Click(object sender, RoutedEventArgs e) {
            m_cfgForm.SetValue("숨김_창고_보기", chkViewHideStoreHouse.IsChecked.ToString());

            FillStoreHouses(GVar.LoginUser.IsAdmin);
            StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
            if(sli != null) {
                FillOffices(sli.code);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            // F2 with no modifier runs the save button's click, so the same authority checks
            // apply.
            if(e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        /// <summary>
        /// StoreHousesListPrevIndex holds the last accepted warehouse index. It is read when a
        /// warehouse change is refused, to restore that selection.
        /// </summary>
        private int StoreHousesListPrevIndex = -1;

        /// <summary>
        /// Reselecting the stored index does nothing, and the first selection (nothing removed)
        /// only records the index. Otherwise any unsaved tick brings a Yes/No prompt; Yes reloads
        /// the offices for the new storehouse and discards the ticks.
        /// </summary>
        private void StoreHouseList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if(StoreHouseList.SelectedIndex == StoreHousesListPrevIndex) return;
            if(e.RemovedItems.Count == 0) { StoreHousesListPrevIndex = StoreHouseList.SelectedIndex; return; }

            //변경된 내용이 있는지 체크한후 안내 메시지
            for (int i = 0; i < OfficeList.Items.Count; i++) {
                OfficeListItem sli = (OfficeListItem)OfficeList.Items[i];
                int nRefId = sli.Id;
                bool isSelected_old = Convert.ToBoolean(m_sSelectedOld.IndexOf(";" + nRefId.ToString() + ";") > -1);
                if(GetItemChecked(i) != isSelected_old) {
                    if(ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다.\n정말 창고를 변경하시겠습니까?", "확인") == MessageBoxResult.No) {
                        // The unsaved ticks are kept and the previous warehouse selection is
                        // restored. The office list still belongs to that warehouse.
                        // Setting SelectedIndex raises SelectionChanged again. That nested call
                        // returns at once because the index equals the stored previous index.
                        StoreHouseList.SelectedIndex = StoreHousesListPrevIndex;
                        return;
                    }
                    break;
                }
            }

            StoreHousesListPrevIndex = StoreHouseList.SelectedIndex;
            if(StoreHouseList.SelectedItem != null) {
                StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
                FillOffices(sli.code);
            }
        }

        /// <summary>
        /// Handled at the preview stage, before the box toggles, so a non-administrator's click
        /// never changes a tick.
        /// </summary>
        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(!GVar.LoginUser.IsAdmin) {
                System.Windows.MessageBox.Show("수정 권한이 없습니다.", GMod.GetApplicationProductName());
                e.Handled = true;
                return;
            }
        }
        #endregion

        /// <summary>
        /// The lists load here, after the view-or-use authority check; a failed check closes the
        /// window.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e) {
            if(!GVar.Auth.CheckAuth(this.GetType().Name, DbObject.AuthorityType.VIEW_OR_USE)) {
                Close();
                return;
            }
            FillStoreHouses(GVar.LoginUser.IsAdmin);
            StoreHouseListItem sli = StoreHouseList.SelectedItem as StoreHouseListItem;
            if(sli != null) FillOffices(sli.code);

            StoreHouseList.Focus();
        }
    }

    /// <summary>
    /// Row of the storehouse list. ContentColor is red for hidden, blue when more than one link row
    /// names it, and black otherwise.
    /// </summary>
    public class StoreHouseListItem {
        public int code { get; set; }
        public string name { get; set; }
        public string DisplayName { get; set; }
        public Brush ContentColor { get; set; }
    }

    /// <summary>
    /// Row of the office list. IsChecked is the tick that Save compares with the snapshot;
    /// ContentColor is red for hidden offices and black otherwise.
    /// </summary>
    public class OfficeListItem {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool IsChecked { get; set; }
        public Brush ContentColor { get; set; }
    }

}
