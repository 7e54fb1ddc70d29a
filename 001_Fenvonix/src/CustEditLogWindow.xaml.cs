/*
 * Query window for the customer change and delete log in the buy or sale mode chosen at
 * construction. The mode sets the title, the label, the customer find box filter and a per-mode
 * config key. DataQuery builds SQL from the date range, the mode's biztype and an optional
 * customer code, then binds the result to the grid. SetResult lets another window preset a
 * customer and query at once.
 */
using System;
using System.Data;
using System.Windows;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// 거래처(매입처/고객) 수정/삭제 내역: CustomersTable 이 customers_log 에 남긴 기록을 보여준다.
    /// (CustomersManageUC, CustomersSaveWindow 에서 MdiChildShow 로 연다)
    /// </summary>
    public partial class CustEditLogWindow : MdiChildCommon
    {
        IConfigManager m_cfgForm;
        BizMode m_bizMode;

        /// <param name="_bizMode">매입처(BUY) 또는 고객(SALE)</param>
        /// <param name="_code">호출한 거래처 코드 (거래처명과 함께 SetResult 로 넘겨받는다)</param>
        public CustEditLogWindow(BizMode _bizMode, string _code)
        {
            InitializeComponent();

            m_bizMode = _bizMode;
            // The key is the window's type name joined to the mode's enum name by an underscore,
            // so buy and sale settings are stored apart.
            m_cfgForm = GMod.GetUserConfig(GetType().Name + "_" + m_bizMode.ToString());

            switch (m_bizMode)
            {
                case BizMode.BUY:
                    Title = "매입처 수정/삭제 내역";
                    tbCustomer.Text = "매입처";
                    break;
                case BizMode.SALE:
                    Title = "고객 수정/삭제 내역";
                    tbCustomer.Text = "고객";
                    break;
            }

            // Limits customer lookups to the same mode, so the chosen code matches the biztype
            // filter in DataQuery.
            fbCustomer.Parms = new CustomersFindWindow.Params("") { BizMode = m_bizMode };
        }

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // If LoadedCommon returns false, the window closes at once.
            if (!LoadedCommon(m_cfgForm))
            {
                Close();
            }
        }

        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            ClosingCommon(m_cfgForm);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 거래처를 지정하고 바로 조회한다.
        /// </summary>
        public void SetResult(int _ccode, string _compName)
        {
            // Zero or negative codes are ignored, and no query runs.
            if (_ccode <= 0) return;

            fbCustomer.SetTextCode(_ccode.ToString(), _compName);
            DataQuery();
        }

        private void DataQuery()
        {
            // Maps BUY to 0, SALE to 1 and any other mode to 2, which match the BizMode values.
            int biztype = m_bizMode == BizMode.BUY ? 0 : (m_bizMode == BizMode.SALE ? 1 : 2);

            // Both dates are widened to whole days, so choosing one day covers it from 00:00:00 to
            // 23:59:59.
            string sql = "SELECT l.*, IF(l.part = 0, '수정', '삭제') AS part_text, c.comp_name, e.name AS data_creator_name"
                + " FROM customers_log AS l"
                + " LEFT JOIN customers AS c ON l.ccode = c.code"
                + " LEFT JOIN employees AS e ON l.data_creator = e.code"
                + string.Format(" WHERE l.data_created BETWEEN '{0} 00:00:00' AND '{1} 23:59:59'", dtpDate.Text1, dtpDate.Text2)
                // 삭제된 거래처는 customers 에 없으므로 그대로 보인다.
                + string.Format(" AND (c.code IS NULL OR c.biztype = {0})", biztype);

            int ccode;
            // A blank or non-numeric find box code, or a code of zero or less, adds no filter, and
            // the log for every customer in range is listed.
            if (int.TryParse(fbCustomer.Code, out ccode) && ccode > 0)
                sql += " AND l.ccode = " + ccode;

            sql += " ORDER BY l.data_created";

            DataTable dt = GVar.Db.GetDataTable(sql);
            // The result is bound even when it is null or empty, which clears any earlier rows
            // from the grid.
            dataGrid1.ItemsSource = dt;

            if (dt == null || dt.Rows.Count == 0)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", Owner);
            }
        }
    }
}
