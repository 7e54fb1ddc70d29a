/*
 * Loads option-window controls from a config manager and writes them back only when they have
 * changed. Each Load method reads a key with a default value. It paints the control blue when the
 * config reports that the value read was not the default, and stores the loaded value in the
 * control's Tag as a baseline. The matching Save method compares the control with that Tag, writes
 * the value only if they differ, and then moves the Tag forward. Column tab stops instead use a
 * one-row DataTable of bool columns, whose row state marks changes. Each method uses the config
 * passed in, or the one given to the constructor when that argument is null.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fenvonix.BaseClasses
{
    class OptionWindowHelper
    {
        private ZalneVia.IConfigManager m_cfgForm;

        public OptionWindowHelper(ZalneVia.IConfigManager _cfgForm)
        {
            m_cfgForm = _cfgForm;
        }

        /// <summary>
        /// Builds the column tab-stop table with one bool column per grid column, named by its
        /// FieldName and defaulting to false. It also adds the single row that
        /// LoadSettingColumnTabStop and SaveSettingColumnTabStop read as Rows[0], so this must run
        /// before either of them. The table is then bound to the grid, so each grid cell edits one
        /// flag.
        /// </summary>
        public void InitColumnTabStop(MjWpfControls.MjDataGrid _dataGrid, DataTable _dtTable)
        {
            for (int nCnt = 0; nCnt < _dataGrid.Columns.Count; nCnt++)
            {
                DataColumn dcColumn = new DataColumn(_dataGrid.Columns[nCnt].FieldName, typeof(bool));

                dcColumn.DefaultValue = false;
                _dtTable.Columns.Add(dcColumn);
            }

            _dtTable.Rows.Add(_dtTable.NewRow());

            _dataGrid.ItemsSource = _dtTable;

            _dataGrid.View.IsColumnMenuEnabled = false;
        }

        /// <summary>
        /// Foreground for a control whose loaded value is not its default. It is static, so every
        /// helper instance shares it.
        /// </summary>
        static SolidColorBrush BRUSH_CHANGED = Brushes.Blue;

        public void LoadSettingCheckBox(CheckBox _chkBox, string _saveKey, bool _defaultValue = false, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            // The value is saved as bool.ToString(), so only the exact string "True" reads as
            // checked; "true" or any other text reads as unchecked.
            var value = (cfg.GetValue(_saveKey, _defaultValue.ToString()) == "True");

            if (cfg.IsLastValueDefault() == false)
            {
                _chkBox.Foreground = BRUSH_CHANGED;
            }

            _chkBox.IsChecked = value;
            // This is the baseline for SaveSettingCheckBox, which unboxes the Tag as bool, so this
            // load must run before that save.
            _chkBox.Tag = _chkBox.IsChecked;
        }

        public void LoadSettingColumnTabStop(MjWpfControls.MjDataGrid _dataGrid, DataTable _dtTable, string _saveKey, string _defaultValue, ZalneVia.IConfigManager _config = null)
        {
            // The stored value is a semicolon-separated list of field names, for example "A;C" for
            // a grid with columns A, B and C.
            string szSelectedColumns = (_config == null ? m_cfgForm : _config).GetValue(_saveKey, _defaultValue);

            string[] strArrColumns = szSelectedColumns.Split(';');

            for (int nCnt = 0; nCnt < strArrColumns.Length; nCnt++)
            {
                // Names that are not grid columns are skipped, including the empty piece that an
                // empty stored string splits into.
                if (_dataGrid.Columns.GetColumnByFieldName(strArrColumns[nCnt]) != null)
                {
                    _dtTable.Rows[0][strArrColumns[nCnt]] = true;
                }
            }

            // Accepting changes makes the loaded flags the baseline and returns the row to
            // Unchanged, so SaveSettingColumnTabStop writes only after the user edits a flag.
            _dtTable.Rows[0].AcceptChanges();
        }

        public void SaveSettingCheckBox(CheckBox _chkBox, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            if ((bool)_chkBox.Tag != _chkBox.IsChecked)
            {
                cfg.SetValue(_saveKey, _chkBox.IsChecked.ToString());
                _chkBox.Tag = _chkBox.IsChecked;
            }
        }

        public void SaveSettingTextBox(MjWpfControls.MjTextBox _txtBox, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            // Uses the text box's own IsModified flag instead of a Tag, and clears it once the
            // text is written.
            if (_txtBox.IsModified)
            {
                cfg.SetValue(_saveKey, _txtBox.Text);
                _txtBox.IsModified = false;
            }
        }

        public void SaveSettingComboBox(MjWpfControls.MjComboBox _comboBox, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            if (_comboBox.Tag != _comboBox.SelectedValue)
            {
                cfg.SetValue(_saveKey, _comboBox.SelectedValue.ToString());
                _comboBox.Tag = _comboBox.SelectedValue;
            }
        }

        public void LoadSettingComboBox(MjWpfControls.MjComboBox _comboBox, string _saveKey, string _defaultValue = "", ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            var value = cfg.GetValue(_saveKey, _defaultValue);
            if (cfg.IsLastValueDefault() == false)
            {
                _comboBox.Foreground = BRUSH_CHANGED;
            }

            // Tag keeps the stored string even when the fallback below moves the selection to the
            // first item.
            _comboBox.Tag = value;
            _comboBox.SelectedValue = value;

            //InitOptionData인 경우에 첫번째 값으로 평가하기 때문에 
            //텍스트가 비는 상황 발생
            if (_comboBox.SelectedIndex == -1)
            {
                _comboBox.SelectedIndex = 0;
            }
        }
        public void SaveSettingComboBoxIndex(MjWpfControls.MjComboBox _comboBox, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            // Tag must hold the int that LoadSettingComboBoxIndex set; any other Tag makes this
            // unboxing cast throw.
            if ((int)_comboBox.Tag != _comboBox.SelectedIndex)
            {
                cfg.SetValue(_saveKey, _comboBox.SelectedIndex.ToString());
                _comboBox.Tag = _comboBox.SelectedIndex;
            }
        }

        public void LoadSettingComboBoxIndex(MjWpfControls.MjComboBox _comboBox, string _saveKey, string _defaultValue = "0", ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            int value;

            // An unparsable stored value is replaced by the default and written back.
            // _defaultValue itself must parse as an int; a caller that gives none gets index 0.
            if (int.TryParse(cfg.GetValue(_saveKey, _defaultValue), out value) == false)
            {
                value = int.Parse(_defaultValue);
                cfg.SetValue(_saveKey, value.ToString());
            }
            else
            {
                // A number outside the item range is reset the same way as an unparsable one. For
                // example, a stored "7" with five items becomes the default and is written back.
                // Only a valid, non-default stored index paints the control blue.
                if (value < 0 || value >= _comboBox.Items.Count)
                {
                    value = int.Parse(_defaultValue);
                    cfg.SetValue(_saveKey, value.ToString());
                }
                else
                {
                    if (cfg.IsLastValueDefault() == false)
                    {
                        _comboBox.Foreground = BRUSH_CHANGED;
                    }
                }
            }

            _comboBox.Tag = value;

            if (_comboBox.SelectedIndex != value)
            {
                _comboBox.SelectedIndex = value;
            }
        }

        public void SaveSettingRadioButton(RadioButton[] _radioButtons, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            // Writes the Tag of the first checked button. If no button is checked, nothing is
            // written and the old value stays.
            for (int i = 0; i < _radioButtons.Length; i++)
            {
                if (_radioButtons[i].IsChecked == true)
                {
                    cfg.SetValue(_saveKey, _radioButtons[i].Tag.ToString());
                    break;
                }
            }
        }

        public void LoadSettingRadioButton(RadioButton[] _radioButtons, string _saveKey, string _defaultValue, ZalneVia.IConfigManager _config = null)
        {
            var value = (_config == null ? m_cfgForm : _config).GetValue(_saveKey, _defaultValue);

            // Buttons are matched by their Tag text, and the loop stops at the first match, so the
            // foreground check below sees only the buttons before it. If no Tag matches, this call
            // checks no button.
            for (int i = 0; i < _radioButtons.Length; i++)
            {
                if (_radioButtons[i].Tag.ToString() == value)
                {
                    _radioButtons[i].IsChecked = true;
                    break;
                }

                if (_radioButtons[i].Tag.ToString() == _defaultValue)
                {
                    _radioButtons[i].Foreground = BRUSH_CHANGED;
                }
            }
        }

        public void SaveSettingColumnTabStop(DataTable _dtTable, string _saveKey, ZalneVia.IConfigManager _config = null)
        {
            var cfg = _config == null ? m_cfgForm : _config;

            // Only a row edited since the last AcceptChanges is written. For example, with A and C
            // set, checking B saves "A;B;C", with names taken in table column order; if no flag is
            // set, an empty string is saved.
            if (_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                System.Text.StringBuilder strSB = new System.Text.StringBuilder();

                for (int nCnt = 0; nCnt < _dtTable.Columns.Count; nCnt++)
                {
                    if ((bool)_dtTable.Rows[0][nCnt] == true)
                    {
                        if (strSB.Length != 0)
                        {
                            strSB.Append(';');
                        }
                        strSB.Append(_dtTable.Columns[nCnt].ColumnName);
                    }
                }

                cfg.SetValue(_saveKey, strSB.ToString());

                _dtTable.Rows[0].AcceptChanges();

                return;
            }
        }
    }
}
