/*
 * Shows, in a grid, the items whose issue result flag is zero, pairing each with a message row
 * passed in by the caller. The constructor only stores the per-item tables and the message table.
 * On load, the window builds a three-column table from them and binds it to the grid. The message
 * table's row index i is matched with the i-th table of the array.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;

using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// 전자세금계산서 발행 오류 진단 결과 창
    /// </summary>

    public partial class ETaxV3IssueDiag6Window : Window
    {
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        private DataTable m_dtTable;
        private DataTable[] m_TempTable;
        private DataTable m_MsgTable;

        public ETaxV3IssueDiag6Window(DataTable[] _m_TempTable, DataTable _m_MsgTable)
        {
            InitializeComponent();

            // The grid configuration is keyed by the form configuration's ID, so the form config
            // has to be read first.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_TempTable = _m_TempTable;
            m_MsgTable = _m_MsgTable;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // When the test-server option is "1", the title is suffixed so the window can be told
            // apart from the live server.
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                this.Title += "_Test Server";
            }

            // The grid style is set before the data is bound, and the table has to exist before
            // RefreshSheet assigns it.
            InitSpread();
            LoadDataTable();
            RefreshSheet();
        }

        private void InitSpread()
        {
            MjWpfControls.MjDataGridStyleBuilder builder = new MjWpfControls.MjDataGridStyleBuilder();
            builder.DefaultRowHeight = 80;
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Dataview, builder);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            // Saves the grid's current layout on close.
            dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// 데이타 가져오기
        /// </summary>
        private void LoadDataTable()
        {
            int loopcount;
            string query = string.Empty;
            DataRow dr = null;

            // The query only supplies the schema: one row of three empty string columns, named as
            // the grid columns. The row is removed at once, so the table starts empty.
            query = "select '' as  midx, '' as name, '' as msg";
            m_dtTable = GVar.Db.GetDataTable(query, true);
            m_dtTable.Rows.RemoveAt(0);

            // Row i of m_MsgTable is paired with m_TempTable[i]. The array must hold at least as
            // many tables as there are message rows, and each of those tables must have a row 0.
            for (loopcount = 0; loopcount < m_MsgTable.Rows.Count; loopcount++)
            {
                dr = m_MsgTable.Rows[loopcount];

                // Only rows with pubyn 0 are listed. For example, with pubyn values 1, 0, only the
                // second row is added, using m_TempTable[1]. A value that is not an integer makes
                // int.Parse throw.
                if (int.Parse(dr["pubyn"].ToString()) == 0)
                {
                    DataRow newrow = m_dtTable.NewRow();
                    newrow["midx"] = m_TempTable[loopcount].Rows[0]["midx"].ToString();
                    newrow["msg"] = dr["msg"].ToString();
                    newrow["name"] = m_TempTable[loopcount].Rows[0]["c_comp_name"].ToString();

                    m_dtTable.Rows.Add(newrow);
                }
            }

            // Marks the added rows as unchanged, so the bound table starts with no pending edits.
            m_dtTable.AcceptChanges();
        }

        /// <summary>
        /// 화면 표시
        /// </summary>
        private void RefreshSheet()
        {
            dataGrid1.ItemsSource = m_dtTable;
        }

        /// <summary>
        /// 선택 버튼
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            this.DialogResult = true;
        }
    }
}
