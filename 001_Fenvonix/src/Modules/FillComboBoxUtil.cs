/*
 * Loads combo box items from a query on GVar.Db and binds them by a value column and a display
 * column. There are three builders, one each for a WPF ComboBox, a DevExpress ComboBoxEdit and a
 * ComboBoxEditSettings. Each builder takes the query either as one full statement or in parts from
 * FillComboBoxData. The WPF and settings versions can add a first row with value -1, which the
 * caller uses as an "all" or "undecided" choice. The public Fill overloads call a builder and then
 * set the initial selection. Two helpers read a multi-select ComboBoxEdit back as a SQL condition
 * fragment.
 */
using System.Data;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors;

namespace Fenvonix.Modules
{
    internal class FillComboBoxUtil
    {
        /// <summary>
        /// ValueField and DisplayField must be column names in the query result, because they are
        /// used both in the binding and when the top row is filled.
        /// </summary>
        public class FillComboBoxData
        {
            public string ValueField { set; get; }
            public string DisplayField { set; get; }
            public string FullSql { set; get; }
            public string TableName { set; get; }
            public string SqlSelect { set; get; }
            public string SqlWhere { set; get; }
            public string SqlOrderBy { set; get; }
        }
        /// <summary>
        /// Every value except NONE makes the builder insert a row with value -1; MANUAL takes the
        /// row text from the caller.
        /// </summary>
        public enum TopItemType
        {
            NONE,
            ALL,
            UNKNOWN,
            MANUAL
        }

        /// <summary>
        /// A value that matches no item leaves SelectedIndex at -1, so the first item is selected
        /// instead; a null value also selects the first item.
        /// </summary>
        private static void SetSelectedValue(ComboBox _cmb, object _selectedValue)
        {
            if (_selectedValue != null)
            {
                _cmb.SelectedValue = _selectedValue;
                if (_cmb.SelectedIndex == -1) // Bind Error
                {
                    _cmb.SelectedIndex = 0;
                }
            }
            else
            {
                _cmb.SelectedIndex = 0;
            }
        }

        private static void DoFillComboBox(ComboBox _cmb, FillComboBoxData _data, TopItemType _topType, string _topText)
        {
            string sql;
            // A non-empty FullSql is used as given and every other part of the data is ignored.
            if (_data.FullSql != null && _data.FullSql != string.Empty)
            {
                sql = _data.FullSql;
            }
            else {
                string selectField;
                // SqlSelect can replace the display column with an expression, but the result
                // still needs a column named DisplayField for the binding and the top row.
                if (string.IsNullOrWhiteSpace(_data.SqlSelect))
                {
                    selectField = _data.DisplayField;
                }
                else
                {
                    selectField = _data.SqlSelect;
                }

                // Example: ValueField "id", DisplayField "name", TableName "dept", SqlWhere
                // "use_yn='Y'" and SqlOrderBy "name" give SELECT id, name FROM dept WHERE
                // use_yn='Y' ORDER BY name.
                sql = string.Format(@"SELECT {0}, {1} FROM {2}",
                                    _data.ValueField,
                                    selectField,
                                    _data.TableName
                );

                if (!string.IsNullOrEmpty(_data.SqlWhere))
                {
                    sql = sql + " WHERE " + _data.SqlWhere;
                }
                if (!string.IsNullOrEmpty(_data.SqlOrderBy))
                {
                    sql = sql + " ORDER BY " + _data.SqlOrderBy;
                }
            }
            DataTable dtList = GVar.Db.GetDataTable(sql, true, false);
            string topField;
            switch (_topType)
            {
                case TopItemType.NONE: topField = string.Empty; break;
                case TopItemType.ALL: topField = @"[전체]"; break;
                case TopItemType.UNKNOWN: topField = @"[미정]"; break;
                case TopItemType.MANUAL: topField = _topText; break;
                default: topField = string.Empty; break;
            }

            // The row is added to the returned DataTable before binding, so it is always at index
            // 0 and is the one SetSelectedValue falls back to.
            if (_topType != TopItemType.NONE)
            {
                DataRow newRow = dtList.NewRow();
                // The value column must accept -1, so callers read -1 as the top row rather than
                // as a database key.
                newRow[_data.ValueField] = -1;
                newRow[_data.DisplayField] = topField;
                dtList.Rows.InsertAt(newRow, 0);
            }

            _cmb.DisplayMemberPath = _data.DisplayField;
            _cmb.SelectedValuePath = _data.ValueField;
            // Binding to the DefaultView lets GetComboBoxEditSelectCheck cast ItemsSource back to
            // a DataView.
            _cmb.ItemsSource = dtList.DefaultView;
        }

        public static void Fill(ComboBox _cmb, FillComboBoxData _data, TopItemType _topType, object _selectedValue = null)
        {
            // Fill first, then select, because SetSelectedValue needs the items in place to match
            // the value.
            DoFillComboBox(_cmb, _data, _topType, string.Empty);
            SetSelectedValue(_cmb, _selectedValue);
        }

        /// <summary>
        /// Always adds a top row with the given text, even when that text is empty.
        /// </summary>
        public static void Fill(ComboBox _cmb, FillComboBoxData _data, string _topTex, object _selectedValue = null)
        {
            DoFillComboBox(_cmb, _data, TopItemType.MANUAL, _topTex);
            SetSelectedValue(_cmb, _selectedValue);
        }

        /// <summary>
        /// Settings hold no selection, so this only fills the items.
        /// </summary>
        public static void Fill(ComboBoxEditSettings _cmb, FillComboBoxData _data, TopItemType _topType, string _topText = "")
        {
            DoFillComboBox(_cmb, _data, _topType, _topText);
        }

        /// <summary>
        /// Unlike the WPF overload, a null value leaves the selection unchanged instead of
        /// selecting the first item, and no top row is added.
        /// </summary>
        public static void Fill(ComboBoxEdit _cmb, FillComboBoxData _data, object _selectedValue = null)
        {
            DoFillComboBox(_cmb, _data);
            if (_selectedValue != null)
            {
                _cmb.EditValue = _selectedValue;
                if (_cmb.SelectedIndex == -1) // Bind Error
                {
                    _cmb.SelectedIndex = 0;
                }
            }
        }

        private static void DoFillComboBox(ComboBoxEdit _cmb, FillComboBoxData _data)
        {
            string sql;
            if (_data.FullSql != null && _data.FullSql != string.Empty)
            {
                sql = _data.FullSql;
            }
            else
            {
                string selectField;
                if (string.IsNullOrWhiteSpace(_data.SqlSelect))
                {
                    selectField = _data.DisplayField;
                }
                else
                {
                    selectField = _data.SqlSelect;
                }

                sql = string.Format(@"SELECT {0}, {1} FROM {2}",
                                    _data.ValueField,
                                    selectField,
                                    _data.TableName
                );

                if (!string.IsNullOrEmpty(_data.SqlWhere))
                {
                    sql = sql + " WHERE " + _data.SqlWhere;
                }
                if (!string.IsNullOrEmpty(_data.SqlOrderBy))
                {
                    sql = sql + " ORDER BY " + _data.SqlOrderBy;
                }
            }
            DataTable dtList = GVar.Db.GetDataTable(sql, true, false);
            _cmb.DisplayMember = _data.DisplayField;
            _cmb.ValueMember = _data.ValueField;
            _cmb.ItemsSource = dtList.DefaultView;
        }
        /// <summary>
        /// Turns the selection into a WHERE fragment: one item 5 gives " = 5", items 1, 2 and 3
        /// give " in (1,2,3)", and with bStrType the values are quoted, as in " in ('a','b')"; no
        /// selection gives an empty string.
        /// </summary>
        public static string GetComboBoxEditString(ComboBoxEdit _cmb, bool bStrType = false)
        {
            string sResult = string.Empty;

            if (_cmb.SelectedItems.Count == 1)
            {
                DataRow dr = ((DataRowView)_cmb.SelectedItems[0]).Row;

                if (bStrType == true)
                    sResult = " = '" + dr[_cmb.ValueMember].ToString().Replace("'", "''") + "'";
                else
                    sResult = " = " + dr[_cmb.ValueMember].ToString();
            }
            else
            {
                foreach (DataRowView item in _cmb.SelectedItems)
                {
                    DataRow dr = item.Row;

                    if (bStrType == true)
                        sResult = sResult + "'" + dr[_cmb.ValueMember].ToString().Replace("'", "''") + "',";
                    else
                        sResult = sResult + dr[_cmb.ValueMember].ToString() + ",";
                }

                // Removes the trailing comma left by the loop; when nothing is selected the string
                // stays empty and no "in ()" is produced.
                if (sResult.Length > 0)
                {
                    sResult = " in (" + sResult.Substring(0, sResult.Length - 1) + ")";
                }
            }
            return sResult;
        }

        /// <summary>
        /// True only when some but not all rows are selected, so a caller can skip the filter when
        /// nothing or everything is chosen.
        /// </summary>
        public static bool GetComboBoxEditSelectCheck(ComboBoxEdit _cmb)
        {
            bool bResult = true;

            if (_cmb.SelectedItems.Count > 0)
            {
                // Relies on ItemsSource being the DataView set by DoFillComboBox; the count
                // includes every row in the table.
                if (((DataView)_cmb.ItemsSource).Table.Rows.Count == _cmb.SelectedItems.Count)
                    bResult = false;
            }
            else
                bResult = false;

            return bResult;
        }

        /// <summary>
        /// Same query building and top row as the WPF version, bound through DisplayMember and
        /// ValueMember.
        /// </summary>
        private static void DoFillComboBox(ComboBoxEditSettings _cmb, FillComboBoxData _data, TopItemType _topType, string _topText)
        {
            string sql;
            if (_data.FullSql != null && _data.FullSql != string.Empty)
            {
                sql = _data.FullSql;
            }
            else
            {
                string selectField;
                if (string.IsNullOrWhiteSpace(_data.SqlSelect))
                {
                    selectField = _data.DisplayField;
                }
                else
                {
                    selectField = _data.SqlSelect;
                }

                sql = string.Format(@"SELECT {0}, {1} FROM {2}",
                                    _data.ValueField,
                                    selectField,
                                    _data.TableName
                );

                if (!string.IsNullOrEmpty(_data.SqlWhere))
                {
                    sql = sql + " WHERE " + _data.SqlWhere;
                }
                if (!string.IsNullOrEmpty(_data.SqlOrderBy))
                {
                    sql = sql + " ORDER BY " + _data.SqlOrderBy;
                }
            }
            DataTable dtList = GVar.Db.GetDataTable(sql, true, false);
            string topField;
            switch (_topType)
            {
                case TopItemType.NONE: topField = string.Empty; break;
                case TopItemType.ALL: topField = "[전체]"; break;
                case TopItemType.UNKNOWN: topField = "[미정]"; break;
                case TopItemType.MANUAL: topField = _topText; break;
                default: topField = string.Empty; break;
            }

            if (_topType != TopItemType.NONE)
            {
                DataRow newRow = dtList.NewRow();
                newRow[_data.ValueField] = -1;
                newRow[_data.DisplayField] = topField;
                dtList.Rows.InsertAt(newRow, 0);
            }

            _cmb.DisplayMember = _data.DisplayField;
            _cmb.ValueMember = _data.ValueField;
            _cmb.ItemsSource = dtList.DefaultView;
        }
    }
}
