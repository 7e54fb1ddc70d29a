/*
 * A small window that views and edits one customer's memo and remarks columns, with always-on-top,
 * print and options buttons. The constructor loads an optional starting customer. It then names
 * the window that opened it, by walking the call stack and looking that name up in
 * code_dictionary, and this name goes into the update log. ChangeCustomer reloads the text boxes
 * whenever the finder picks a customer. Saving updates both columns with one UPDATE, then compares
 * the values read just before the update with the new ones. It writes a log row for each column
 * that changed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.Modules;
using System.Data;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// CustomerMemoWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerMemoWindow : System.Windows.Window
    {
        private ZalneVia.IConfigManager m_cfgForm;
        /// <summary>
        /// Holds the display name of the opening window, used as the source in customer update log
        /// rows.
        /// </summary>
        private string m_sWindowName;

        public CustomerMemoWindow(int ccode, string cname)
        {
            this.InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            // A code of 0 or less opens the window with no customer and puts focus on the finder.
            if (ccode > 0)
            {
                this.fbCustomers.SetTextCode(ccode, cname);
                ChangeCustomer(ccode, cname);
                this.txtMemo.Focus();
            }
            else
            {
                this.fbCustomers.Focus();
            }

            // Frame 0 is this constructor, so the loop stops at the first frame declared by
            // another type, which is the caller. If every frame belongs to this class, the last
            // frame's type name remains.
            StackTrace trace = new StackTrace();
            for (int i=0; i< trace.FrameCount; i++)
            {
                m_sWindowName = trace.GetFrame(i).GetMethod().DeclaringType.Name;

                if (!m_sWindowName.Equals("CustomerMemoWindow"))
                {
                    break;
                }
            }

            string sSql = string.Empty;
            // IFNULL falls back to the type name itself when that dictionary row's remarks are
            // null.
            sSql = "SELECT IFNULL(remarks, '" + m_sWindowName + "') FROM code_dictionary WHERE name = '" + m_sWindowName + "'";

            m_sWindowName = GVar.Db.ExecuteScalar(sSql);

        }

        public void ChangeCustomer(int ccode, string cname)
        {
            string sSql = string.Empty;
            DataRow dr = null;

            // Only the memo is cleared up front. Remarks and the customer label change only when a
            // customer row is found.
            this.txtMemo.Text = "";

            // 잘못된 경우 초기화함
            if (ccode == 0)
            {
                this.fbCustomers.ClearTextAndCode();
                this.fbCustomers.Focus();
                return;
            }

            this.fbCustomers.SetTextCode(ccode, cname);

            sSql = "SELECT memo";
            sSql += ", remarks";
            sSql += ", biztype";
            sSql += " FROM customers";
            sSql += " WHERE code = " + ccode.ToString();

            dr = GVar.Db.GetDataRow(sSql);
            if (dr != null)
            {
                this.txtMemo.Text = dr["memo"].ToString();
                this.txtRemarks.Text = dr["remarks"].ToString();

                // A SALE business type labels the customer field as a customer; any other value
                // labels it as a trading partner.
                if (GMod.ConvertToInt(dr["biztype"]) == (int)BizMode.SALE)
                {
                    this.tbCustomer.Text = "고객:";
                }
                else
                {
                    this.tbCustomer.Text = "거래처:";
                }
            }


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            //항상위
            this.chkAlwaysAbove.IsChecked = bool.Parse(m_cfgForm.GetValue("거래처별_메모_항상위", false.ToString()));

            // The stored value is the text of the checkbox state, written by chkAlwaysAbove_Click.
            // A missing value defaults to "False".
            this.Topmost = this.chkAlwaysAbove.IsChecked == true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string sSql = string.Empty;

            // 거래처가 없을 경우
            if (fbCustomers.GetCodeToInt(0) <= 0)
            {
                MsgBox.ShowExclamation("거래처가 선택되지 않았습니다.", GMod.GetApplicationProductName());
                return;
            }

            DataRow dr = null;

            string sMemo = string.Empty;
            string sRemarks = string.Empty;

            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again. For example, O'Ne\il becomes O\'Ne\\il.
            sMemo = this.txtMemo.Text.Trim().Replace("\\", "\\\\").Replace("'", "\\'");
            sRemarks = this.txtRemarks.Text.Trim().Replace("\\", "\\\\").Replace("'", "\\'");

            // 기존 메모 조회
            sSql = "SELECT memo, remarks FROM customers WHERE code=" + fbCustomers.GetCodeToInt(0).ToString();

            dr = GVar.Db.GetDataRow(sSql);

            sSql = "UPDATE customers";
            sSql += " SET `memo` = '" + sMemo + "'";
            sSql += ", `remarks` = '" + sRemarks + "'";
            sSql += " WHERE code = " + fbCustomers.GetCodeToInt(0).ToString();

            // Zero affected rows gets a combined message, because an unchanged row and a failed
            // update cannot be told apart from the count.
            if (GVar.Db.ExecuteNonQuery(sSql) > 0)
            {
                FloatMsg.Show("자료가 저장되었습니다.", this);

            }
            else
            {
                FloatMsg.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.", this);
            }

            try
            {
                // The comparison uses the trimmed, unescaped text. Any exception here, including a
                // missing old row, only shows the log-failure message; the update itself has
                // already run.
                if (!dr["memo"].ToString().Equals(this.txtMemo.Text.Trim()))
                {
                    DbObject.CustomersTable.WriteUpdatedLogRow("memo", dr["memo"].ToString(), this.txtMemo.Text.Trim(),
                        this.fbCustomers.Code, m_sWindowName);
                }

                if (!dr["remarks"].ToString().Equals(this.txtRemarks.Text.Trim()))
                {
                    DbObject.CustomersTable.WriteUpdatedLogRow("remarks", dr["remarks"].ToString(), this.txtRemarks.Text.Trim(),
                        this.fbCustomers.Code, m_sWindowName);
                }
            }
            catch (Exception)
            {
                MsgBox.ShowInformation("거래처 수정로그 작성에 실패하였습니다.", "");
            }

        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // 자료저장
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
                return;
            }
        }

        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            // The form reloads only after a successful find, so a failed lookup leaves the current
            // memo in place.
            if (succ)
            {
                ChangeCustomer(fbCustomers.GetCodeToInt(0), fbCustomers.Text);
            }
        }

        private void chkAlwaysAbove_Click(object sender, RoutedEventArgs e)
        {
            this.Topmost = this.chkAlwaysAbove.IsChecked == true;

            // The value is stored as "True" or "False" text for bool.Parse in Window_Loaded.
            m_cfgForm.SetValue("거래처별_메모_항상위", this.chkAlwaysAbove.IsChecked.ToString());
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets this window's config manager, and its result is ignored.
            CustomerMemoOptionsWindow wnd = new CustomerMemoOptionsWindow(m_cfgForm);
            wnd.Owner = this;

            wnd.ShowDialog();

        }

        // 출력
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string sCustomer = fbCustomers.Text;
            string sMemo = txtMemo.Text;

            try
            {
                // An empty customer is raised as an exception, so it and any printing error are
                // shown by the same message box.
                if (string.IsNullOrEmpty(sCustomer))
                {
                    throw new Exception("거래처는 필수입니다. 거래처를 선택하세요.");
                }

                CustomerMemoPrint print = new CustomerMemoPrint();
                print.Print(this, sCustomer, sMemo);
            }
            catch (Exception ex)
            {
                MsgBox.ShowInformation(ex.Message, "");
            }
        }
    }
}
