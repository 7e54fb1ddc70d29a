/*
 * Copies all saved settings of one employee to another. Both combo boxes list employees whose code
 * is nonzero and who are not hidden. Saving checks the choice and asks for confirmation. Then, for
 * user_config and then user_grid_config, it deletes the target's rows and inserts copies of the
 * source's rows under the target's code. The method stops at the first step that returns a failing
 * count, and F2 with no modifier runs the same save as the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfControls;
using Fenvonix;
using Fenvonix.Modules;
using Fenvonix.DbObject;

namespace Fenvonix
{
    public partial class EmployeesSettingCopyWindow: Window
    {
        public EmployeesSettingCopyWindow()
        {
            InitializeComponent();
        }

        private Dictionary<string, string> mDict;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FillComboBoxUtil.Fill(cmbFrom, EmployeesTable.GetFillComboBoxData("code <> 0 and hidden = 0"), FillComboBoxUtil.TopItemType.NONE);
            FillComboBoxUtil.Fill(cmbTo, EmployeesTable.GetFillComboBoxData("code <> 0 and hidden = 0"), FillComboBoxUtil.TopItemType.NONE);

            cmbFrom.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing always sets DialogResult to true, whether or not anything was copied.
            DialogResult = true;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DataSave();
        }

        private void DataSave()
        {
            if (IsValid() == false)
            {
                return;
            }

            if (MsgBox.ShowYesNo(string.Format("[ {0} ] 사용자의 모든 설정을 [ {1} ] 사용자에게 복사하시겠습니까?", cmbFrom.Text, cmbTo.Text)) == MessageBoxResult.No)
            {
                return;
            }

            int nRet = -1;

            // The delete comes before the insert so the target gets only the source's rows, not
            // copies added next to its old ones.
            nRet = GVar.Db.ExecuteDeleteN("user_config", "user_code", cmbTo.SelectedValue);
            if (nRet < 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this.Owner);
                return;
            }

            // A count of zero passes this check, so a source with no user_config rows goes on to
            // the grid step.
            nRet = GVar.Db.ExecuteNonQuery(GetInsertUserConfigSql());
            if (nRet < 0)
            {
                MsgBox.ShowInformation("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            nRet = GVar.Db.ExecuteDeleteN("user_grid_config", "user_code", cmbTo.SelectedValue);
            if (nRet < 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this.Owner);
                return;
            }

            nRet = GVar.Db.ExecuteNonQuery(GetInsertUserGridConfigSql());
            // Here zero counts as failure, unlike the first insert: a source with config rows but
            // no grid rows ends at the information message instead of the success one.
            if (nRet <= 0)
            {
                MsgBox.ShowInformation("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            else
            {
                MsgBox.ShowInformation("저장되었습니다.\n저장된 설정은 프로그램을 종료 후 재실행하여야 적용됩니다.", "저장");
            }
        }

        private bool IsValid()
        {
            // A target whose SelectedValue equals the integer 1 is refused before any query runs.
            if (cmbTo.SelectedValue.Equals(1))
            {
                MsgBox.ShowInformation("대상 사용자에 관리자가 올 수 없습니다.\n다른 사용자로 선택해 주십시오.", "알림");
                return false;
            }

            if (cmbFrom.SelectedValue.Equals(cmbTo.SelectedValue))
            {
                MsgBox.ShowInformation("기준 사용자와 대상 사용자가 같습니다.\n서로 다른 사용자를 선택해 주십시오.", "알림");
                return false;
            }

            // The source passes if it has rows in either table; with none in both the user may
            // still go on, and the run then ends at the information message because the grid
            // insert adds no rows.
            string sWhere = string.Format(" user_code = {0} ", cmbFrom.SelectedValue);

            if (GVar.Db.IsExistRow("user_config", sWhere) == false &&
                GVar.Db.IsExistRow("user_grid_config", sWhere) == false)
            {
                if (MsgBox.ShowYesNo("기준 사용자의 저장된 환경설정 내역이 없습니다.", "복사") == MessageBoxResult.No)
                {
                    return false;
                }
            }

            // Existing rows for the target only raise an overwrite warning; answering yes lets
            // DataSave delete and replace them.
            sWhere = string.Format(" user_code = {0} ", cmbTo.SelectedValue);

            if (GVar.Db.IsExistRow("user_config", sWhere) == true ||
                GVar.Db.IsExistRow("user_grid_config", sWhere) == true)
            {
                if (MsgBox.ShowYesNo("해당 대상 사용자의 이미 저장된 설정이 있습니다. \n계속 진행 시 설정 덮어쓰기 처리 됩니다. 그래도 복사하시겠습니까?", "복사") == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        private string GetInsertUserConfigSql()
        {
            string sSql = string.Empty;
            
            sSql +=  " INSERT INTO user_config  (user_code, menu_name, config_key, config_val, data_updated) ";
            sSql += " SELECT ";
            // The target code is a constant in the SELECT list, so each copied row keeps its menu,
            // key and value but takes the target's code and the current time; copying from 3 to 5
            // turns every row of user 3 into a row of user 5.
            sSql += string.Format(" {0}, ", cmbTo.SelectedValue);
            sSql += " menu_name, config_key, config_val, NOW()";
            sSql += " FROM user_config ";
            sSql += string.Format(" WHERE user_code = {0} ", cmbFrom.SelectedValue);

            return sSql;
        }

        private string GetInsertUserGridConfigSql()
        {
            string sSql = string.Empty;

            sSql += " INSERT INTO user_grid_config  (user_code, menu_name, grid_name, layout_xml, data_updated) ";
            sSql += " SELECT ";
            // Grid layouts are copied the same way, with layout_xml unchanged.
            sSql += string.Format(" {0}, ", cmbTo.SelectedValue);
            sSql += " menu_name, grid_name, layout_xml, NOW()";
            sSql += " FROM user_grid_config ";
            sSql += string.Format(" WHERE user_code = {0} ", cmbFrom.SelectedValue);

            return sSql;
        }        
    }
}
