/*
 * Copies every permission row of one authority group onto another group. On load both combo boxes
 * get the same group list. A save, from the button or F2, runs IsValid, asks for confirmation,
 * deletes the target group's authority_set rows and then inserts copies of the source rows with
 * one INSERT ... SELECT. A successful insert sets m_isSaved, which Window_Closing turns into a
 * true DialogResult so the caller can tell that a copy happened.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// AuthorityUserGroupCopyWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AuthorityUserGroupCopyWindow : Window
    {
        /// <summary>
        /// Set only after the insert reports at least one row; read once, when the window closes.
        /// </summary>
        bool m_isSaved = false;

        public AuthorityUserGroupCopyWindow()
        {
            InitializeComponent();
        }
        #region ● 이벤트 처리기

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both combos receive the same list filtered by " code > 2 ", so the same group can be
            // picked on both sides; IsValid rejects that case.
            FillComboBoxUtil.Fill(cmbFrom,
                    AuthorityUserGroupTable.GetFillComboBoxData(" code > 2 "),
                    FillComboBoxUtil.TopItemType.NONE);

            FillComboBoxUtil.Fill(cmbTo,
                    AuthorityUserGroupTable.GetFillComboBoxData(" code > 2 "),
                    FillComboBoxUtil.TopItemType.NONE);

            cmbFrom.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_isSaved == true)
            {
                DialogResult = true;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2: //[F2] 저장
                    // F2 with any modifier held is not handled and passes through to other
                    // handlers.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    // Goes through the button, so the keyboard takes the same path as a mouse
                    // click.
                    ControlsUtil.PerformClick(btnSave);
                    e.Handled = true;
                    break;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DataSave();
        }

        #endregion

        /// <summary><br />
        /// 개    요 : 자료를 저장<br />
        /// 상세설명 : <br />
        /// </summary>
        private void DataSave()
        {
            // The order matters: validation, including the check that the source has rows, and
            // confirmation both happen before anything is deleted, so a refused or invalid copy
            // leaves the target group's rows untouched.
            if (IsValid() == false) return;

            // 복사여부 확인
            if (MsgBox.ShowYesNo(string.Format("[ {0} ] 그룹의 모든 권한을 [ {1} ] 그룹에 복사하시겠습니까?",
                    cmbFrom.Text, cmbTo.Text)) == MessageBoxResult.No) return;

            // 기존 자료 삭제
            int deleted_count =
                GVar.Db.ExecuteDeleteN("authority_set", "auth_group_code", cmbTo.SelectedValue);
            if (deleted_count < 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", Owner);
                return;
            }

            // 자료 추가
            if (GVar.Db.ExecuteNonQuery(GetInsertSql()) <= 0)
            {
                // A count of zero or less means nothing was inserted; m_isSaved stays false, so
                // the caller gets no true result.
                MsgBox.ShowInformation("수정된 내용이 없거나, 자료저장을 실패하였습니다.", "");
                return;
            }
            FloatMsg.Show("자료가 저장되었습니다.", Owner);
            m_isSaved = true;
        }

        private bool IsValid()
        {
            // Codes 0 and 1 are refused as the source, as the message text states; the same rule
            // is applied to the target below.
            if (cmbFrom.SelectedValue.Equals(0) == true || cmbFrom.SelectedValue.Equals(1) == true)
            {
                MsgBox.ShowInformation("기준 그룹에 미지정 또는 관리자가 올 수 없습니다.\n" +
                        "다른 권한 그룹으로 선택해 주십시오.", "알림");
                return false;
            }

            if (cmbTo.SelectedValue.Equals(0) == true || cmbTo.SelectedValue.Equals(1) == true)
            {
                MsgBox.ShowInformation("대상 그룹에 미지정 또는 관리자가 올 수 없습니다.\n" +
                        "다른 권한 그룹으로 선택해 주십시오.", "알림");
                return false;
            }

            // Comparing the selected values catches copying a group onto itself, which would
            // delete the very rows it is about to copy.
            if (cmbFrom.SelectedValue.Equals(cmbTo.SelectedValue) == true)
            {
                MsgBox.ShowInformation("기준 그룹과 대상 그룹이 같습니다.\n" +
                        "서로 다른 그룹을 선택해 주십시오.", "알림");
                return false;
            }

            // The source must have at least one authority_set row, otherwise the delete step would
            // empty the target with nothing to replace it.
            string where = string.Format(" auth_group_code = {0} ", cmbFrom.SelectedValue);
            if (GVar.Db.IsExistRow("authority_set", where) != true)
            {
                MsgBox.ShowInformation("기준 그룹에는 복사할 권한 정보가 없습니다.", "알림");
                return false;
            }

            // 모든 조건 통과됨
            return true;
        }

        private string GetInsertSql()
        {
            string sql = string.Empty;

            // Each source row becomes one new row: auth_group_code is swapped for the target code
            // and the four allow flags and auth_item_code are kept. NOW() and the logged-in user
            // code fill data_created, data_creator and data_updater. Example: source group 5 with
            // three rows and target 7 gives three new rows with group code 7.
            sql += " INSERT INTO authority_set  (auth_group_code, auth_item_code," +
                    " view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow," +
                    " data_created, data_creator, data_updater) ";
            sql += " SELECT ";
            sql += string.Format(" {0}, auth_item_code, ", cmbTo.SelectedValue);
            sql += " view_auth_allow, input_auth_allow, edit_auth_allow, del_auth_allow, ";
            sql += string.Format(" NOW(), {0}, {1} ", GVar.LoginUser.UserCode, GVar.LoginUser.UserCode);
            sql += " FROM authority_set ";
            sql += string.Format(" WHERE auth_group_code = {0} ", cmbFrom.SelectedValue);

            return sql;
        }
    }
}
