/*
 * Handles the sales tax invoice list's selection grid and fills it in one of two modes: one row
 * per source line, or one summary row per month, customer code and tax flag. RefreshSheet_Sum and
 * RefreshSheet_Detail both run the query from GetSqlSelect_Share, set m_bPrnSum to record the
 * mode, and leave the result in m_dtTable_Select, which the grid's handlers then read by list
 * index. Cell edits go through CellValueChange and are rolled back when it refuses them.
 * Double-clicking a detail row opens or refreshes a SaleSaveUC panel for that row's midx.
 */
using Fenvonix.Properties;
using DevExpress.Xpf.Grid;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// 세금계산서
    /// </summary>
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        #region 컨트롤 이벤트들 입니다.

        #region 기타자료 이벤트들 입니다.

        private void chkHideGroup_Click(object sender, RoutedEventArgs e)
        {
            // Saves the checkbox state as "True"/"False" in the form settings, then raises the
            // query button's Click event so its handler runs as if the user had clicked it. Both
            // refresh methods read chkHideGroup when deciding whether to group by customer.
            m_cfgForm.SetValue("매출세금계산서_조회시소계숨김", chkHideGroup.IsChecked.ToString());
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }        

        #endregion

        #region DataGrid_Select 이벤트들 입니다.

        private void dataGrid1_Select_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            if (!this.IsInitialized) return;
            // Skipping only applies while Enter is driving navigation; mouse clicks and Tab move
            // focus without interference.
            if (!Keyboard.IsKeyDown(Key.Return) && !dataGrid1_Select.IsEnterKeyPressed) return;
            // MoveNextCell changes the current column again and re-enters this handler, so focus
            // keeps advancing until it reaches a tab-stop column.
            if (!IsTabStopColumn(e.NewColumn.FieldName)) dataview_select.MoveNextCell();
        }

        private void dataGrid1_Select_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            SelectSumView();
        }

        private void dataview_select_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.OldValue == e.Value) return;
            // The grid may be sorted or grouped, so the row handle is not a DataTable index; for
            // example, handle 0 after a descending sort can map to the last row in
            // m_dtTable_Select.
            int nListIdx = dataGrid1_Select.GetListIndexByRowHandle(e.RowHandle);
            DataRow r = m_dtTable_Select.Rows[nListIdx];
            // RejectChanges reverts the whole row to its last accepted values. In summary mode
            // those are the sums written before AcceptChanges in RefreshSheet_Sum.
            if (CellValueChange(r, e.Column.FieldName, nListIdx) == false) r.RejectChanges();
            SelectSumView();
            // The group and total footers are recomputed only after the row is settled, so they
            // never show a rejected value.
            dataGrid1_Select.UpdateGroupSummary();
            dataGrid1_Select.UpdateTotalSummary();
        }

        private void dataview_select_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            DataRowView rowView = (DataRowView)e.Row;
        }

        private void dataview_select_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            // Summary rows carry no midx, so they cannot open a single invoice.
            if (rdoGrid_Sum.IsChecked == true) return;

            // A negative handle means nothing is focused or the focus is on a group row, which has
            // no DataRowView behind it.
            if (dataGrid1_Select.View.FocusedRowHandle < 0)
            {
                return;
            }

            DataRowView pView = dataGrid1_Select.GetRow(dataGrid1_Select.View.FocusedRowHandle) as DataRowView;


            // The empty check covers DBNull: DBNull.Value.ToString() yields "", so rows with no
            // midx stop here.
            if (pView["midx"].ToString() == "" || pView["midx"].ToString() == null)
            {
                return;
            }
            
            SaleSaveUC pCDos = null;
            // The panel is looked up by tag so that at most one sales-entry panel is reused rather
            // than opening a new one on each double-click.
            pCDos = ((MainWindow)(Application.Current.MainWindow)).GetPanelByTagName("SaleSaveUC_SALE", true) as SaleSaveUC;
            if (pCDos == null)
            {
                // int.Parse throws if midx is not an integer string.
                pCDos = new SaleSaveUC(BizMode.SALE, int.Parse(pView["midx"].ToString()));
                ((MainWindow)(Application.Current.MainWindow)).MdiChildShow(pCDos);
            }
            else
            {
                // The two -1 arguments are passed as-is together with the invoice's midx.
                pCDos.RefreshDataTable(int.Parse(pView["midx"].ToString()),-1,-1);
            }
        }

        #endregion

        #endregion

        #region 기타메서드 입니다.
        #region SelectGridView SumView/DetailView

        private void RefreshSheet_Sum()
        {
            m_bPrnSum = true;
            // Clearing the table first means the early-exit path binds the grid to null and shows
            // an empty list.
            m_dtTable_Select = null;

            m_dtTable_Temp_Select = null;
            string strSql = GetSqlSelect_Share();
            m_dtTable_Temp_Select = GVar.Db.GetDataTable(strSql, true, false);
            if (m_dtTable_Temp_Select == null || m_dtTable_Temp_Select.Rows.Count == 0)
            {
                dataGrid1_Select.ItemsSource = m_dtTable_Select;
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
                SelectSumView();
                return;
            }

            // 컬럼: MKEY, 거래처+월(MM) 별로 인덱스 번호 부여
            DataColumn residcol = new DataColumn("mkey", typeof(Int64));
            residcol.DefaultValue = DBNull.Value;
            m_dtTable_Temp_Select.Columns.Add(residcol);
            DataColumn residcolcnt = new DataColumn("cnt", typeof(double));
            residcolcnt.DefaultValue = DBNull.Value;
            m_dtTable_Temp_Select.Columns.Add(residcolcnt);
            DataColumn colDealDate = new DataColumn("dealdate", typeof(string));
            colDealDate.DefaultValue = DBNull.Value;
            m_dtTable_Temp_Select.Columns.Add(colDealDate);

            // The clone copies only the schema, including the three columns just added, and no
            // rows.
            m_dtTable_Select = m_dtTable_Temp_Select.Clone();
            long lIndex = 0;
            Dictionary<string, long> dicData = new Dictionary<string, long>();
            foreach (DataRow r in m_dtTable_Temp_Select.Rows)
            {
                // The key takes the first seven characters of dealdate_real plus code and tax_yn;
                // Substring throws if dealdate_real is shorter than seven characters.
                string strKey = $"{r["dealdate_real"].ToString().Substring(0, 7)}_{r["code"].ToString()}_{r["tax_yn"].ToString()}";
                if (!dicData.ContainsKey(strKey))
                {
                    // Numbers are handed out from 1 in order of first appearance. For example,
                    // keys X, Y, X give mkey 1, 2, 1.
                    lIndex++;
                    dicData[strKey] = lIndex;
                }
                r["mkey"] = dicData[strKey];
            }

            // 그룹 처리 및 초기 데이터 테이블 생성
            m_dtTable_Select = m_dtTable_Temp_Select.Clone();

            // 그룹핑
            var groupedData = m_dtTable_Temp_Select.AsEnumerable()
                .GroupBy(r => new
                {
                    Mkey = r["mkey"],
                    Month = r["dealdate_real"].ToString().Substring(0, 7)
                });

            IEnumerable<IGrouping<dynamic, DataRow>> sortedGroups = null;

            // cmbOrderType selects the primary sort column: 0 sorts by code, 1 by comp_name, and
            // any other index by comp_sn. cmbOrderIng 0 means ascending and anything else
            // descending. The direction applies only to the primary column; tie-breakers always
            // stay ascending.
            if (cmbOrderType.SelectedIndex == 0)
            {
                if (cmbOrderIng.SelectedIndex == 0)
                    sortedGroups = groupedData
                        .OrderBy(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
                else
                    sortedGroups = groupedData
                        .OrderByDescending(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
            }
            else if (cmbOrderType.SelectedIndex == 1)
            {
                if (cmbOrderIng.SelectedIndex == 0)
                    sortedGroups = groupedData
                        .OrderBy(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
                else
                    sortedGroups = groupedData
                        .OrderByDescending(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
            }
            else
            {
                if (cmbOrderIng.SelectedIndex == 0)
                    sortedGroups = groupedData
                        .OrderBy(g => g.First()["comp_sn"].ToString())
                        .ThenBy(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
                else
                    sortedGroups = groupedData
                        .OrderByDescending(g => g.First()["comp_sn"].ToString())
                        .ThenBy(g => g.First()["code"].ToString())
                        .ThenBy(g => g.First()["comp_name"].ToString())
                        .ThenBy(g => g.First()["tax_yn"].ToString());
            }

            foreach (var group in sortedGroups)
            {
                var sample = group.First();
                // DBNull amounts count as 0, so a group whose amounts are all null sums to 0
                // rather than DBNull.
                var sumSupAmt = group.Sum(r => r["sup_amt"] == DBNull.Value ? 0 : Convert.ToDecimal(r["sup_amt"]));
                var sumVat = group.Sum(r => r["vat"] == DBNull.Value ? 0 : Convert.ToDecimal(r["vat"]));
                var sumTotAmt = group.Sum(r => r["tot_amt"] == DBNull.Value ? 0 : Convert.ToDecimal(r["tot_amt"]));
                var totalCount = group.Count();
                var firstValue = sample["pname"].ToString();
                // The description is the first row's pname, followed by the number of other rows
                // when there is more than one; three rows named A give "A 외 2건".
                var combinedDescription = totalCount == 1 ? firstValue : $"{firstValue} 외 {totalCount - 1}건";

                var newRow = m_dtTable_Select.NewRow();
                newRow["mkey"] = group.Key.Mkey;
                newRow["dealdate_real"] = group.Key.Month;
                newRow["dealdate"] = group.Key.Month;
                newRow["code"] = sample["code"];
                newRow["tax_yn"] = sample["tax_yn"];
                newRow["tax_yn_real"] = sample["tax_yn_real"];
                newRow["tax_name"] = sample["tax_name"];
                newRow["saletaxtype"] = DBNull.Value;
                // Leaving midx, seq and subseq null marks the row as a summary; the double-click
                // handler relies on this to ignore it.
                newRow["midx"] = DBNull.Value;
                newRow["seq"] = DBNull.Value;
                newRow["subseq"] = DBNull.Value;
                newRow["ocode"] = sample["ocode"];
                newRow["comp_sn"] = sample["comp_sn"];
                newRow["comp_name"] = sample["comp_name"];
                newRow["comp_name_real"] = sample["comp_name_real"];
                newRow["comp_name_real2"] = sample["comp_name_real2"];
                newRow["vattype"] = sample["vattype"];
                newRow["pname"] = combinedDescription;
                newRow["pnorm"] = string.Empty;
                newRow["unit"] = sample["unit"];
                newRow["taxptype"] = sample["taxptype"];
                newRow["taxptypenm"] = sample["taxptypenm"];
                newRow["tax_charge_email"] = sample["tax_charge_email"];
                newRow["ceo_name"] = sample["ceo_name"];
                newRow["email"] = sample["email"];
                newRow["addr"] = sample["addr"];
                newRow["zipcode"] = sample["zipcode"];
                newRow["biz_status"] = sample["biz_status"];
                newRow["biz_item"] = sample["biz_item"];
                newRow["remarks"] = sample["remarks"];
                newRow["remarks_det"] = sample["remarks_det"];
                // Per-item quantities and prices mean nothing after aggregation, so they are
                // zeroed.
                newRow["piceqty"] = 0;
                newRow["piceprice"] = 0;
                newRow["price"] = 0;
                newRow["qty"] = 0;
                newRow["sup_amt"] = sumSupAmt;
                newRow["vat"] = sumVat;
                newRow["tot_amt"] = sumTotAmt;
                // The _back columns start equal to the sums, keeping a copy of the computed totals
                // next to the editable ones.
                newRow["sup_amt_back"] = sumSupAmt;
                newRow["vat_back"] = sumVat;
                newRow["tot_amt_back"] = sumTotAmt;

                m_dtTable_Select.Rows.Add(newRow);
            }

            // Accepting here fixes the sums as the original values that RejectChanges in the
            // cell-change handler restores.
            m_dtTable_Select.AcceptChanges();
            // 기본키 설정
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Select, new string[] { "mkey" });
            dataGrid1_Select.ItemsSource = m_dtTable_Select;
            if (chkHideGroup.IsChecked == false && m_dtTable_Select.Rows.Count > 0) 
            {
                comp_name_real_select.Name = "거래처명";
                // Grouping on comp_name_real puts the customer heading above its rows;
                // ExpandAllGroups keeps every row visible.
                dataGrid1_Select.Columns["comp_name_real"].GroupIndex =0;
                dataGrid1_Select.ExpandAllGroups();
            }
            if (m_dtTable_Select.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
            }
            SelectSumView();
        }

        private void RefreshSheet_Detail()
        {
            m_bPrnSum = false;
            m_dtTable_Select = null;

            m_dtTable_Temp_Select = null;
            string strSql = GetSqlSelect_Share();
            // In detail mode the query result is bound directly, with no intermediate table.
            m_dtTable_Select = GVar.Db.GetDataTable(strSql, true, false);
            if (m_dtTable_Select == null || m_dtTable_Select.Rows.Count == 0)
            {
                dataGrid1_Select.ItemsSource = m_dtTable_Select;
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
                SelectSumView();
                return;
            }

            DataColumn residcol = new DataColumn("mkey", typeof(Int64));
            residcol.DefaultValue = DBNull.Value;
            m_dtTable_Select.Columns.Add(residcol);
            DataColumn colDealDate = new DataColumn("dealdate", typeof(string));
            colDealDate.DefaultValue = DBNull.Value;
            m_dtTable_Select.Columns.Add(colDealDate);

            // mkey is a running row number from 1 in query order and serves only as a unique
            // primary key for the grid.
            long lIndex = 1;
            foreach (DataRow r in m_dtTable_Select.Rows)
            {
                r["mkey"] = lIndex++;
                // dealdate_real is parsed with the current culture and reformatted as yyyy-MM-dd;
                // a value that cannot be parsed throws FormatException.
                r["dealdate"] = DateTime.Parse(r["dealdate_real"].ToString()).ToString("yyyy-MM-dd");
            }

            GVar.Db.CreateTablePrimaryKey(m_dtTable_Select, new string[] { "mkey" });
            dataGrid1_Select.ItemsSource = m_dtTable_Select;
            // Grouping follows the same rule as summary mode, so toggling the checkbox behaves the
            // same in both views.
            if (chkHideGroup.IsChecked == false && m_dtTable_Select.Rows.Count > 0)
            {
                comp_name_real_select.Name = "거래처명";
                dataGrid1_Select.Columns["comp_name_real"].GroupIndex = 0;
                dataGrid1_Select.ExpandAllGroups();
            }
            if (m_dtTable_Select.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
            }
            SelectSumView();
        }
        #endregion
        #endregion
    }
}
