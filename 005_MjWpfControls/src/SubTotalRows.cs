using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MjWpfControls
{
    /// <summary>
    /// 표(DataTable)에 소계/합계 행을 끼워 넣는다. 표는 묶을 열 순서로 정렬되어 있어야 한다.
    /// 넣은 행은 _summaryRows에 모아 두어, 다음 소계/합계를 낼 때 더하지 않는다.
    /// </summary>
    public static class SubTotalRows
    {
        /// <summary>
        /// _groupFields 값이 같은 연속 행마다 그 뒤에 소계 행을 넣는다. 소계 행에는 _sumFields의 합,
        /// _labelField에 _label(_isCountInLabel이면 "(n건)"을 붙여), _copyFields에는 묶음 첫 행의 값,
        /// 비지 않은 _extraFieldN에는 _extraValueN을 넣는다. _isSkipSingleRowGroup이면 한 행뿐인 묶음은 건너뛴다.
        /// 넣은 행 수를 돌려준다.
        /// </summary>
        public static int AddMulti(DataTable _dt, ISet<DataRow> _summaryRows, string[] _groupFields, string[] _sumFields,
            string _label, string _labelField, string _extraField1, object _extraValue1, bool _isCountInLabel,
            string _extraField2, object _extraValue2, string _extraField3, object _extraValue3,
            bool _isSkipSingleRowGroup, string[] _copyFields)
        {
            return AddGroups(_dt, _summaryRows, _groupFields, _sumFields, _label, _labelField, _extraField1, _extraValue1,
                _isCountInLabel, _extraField2, _extraValue2, _extraField3, _extraValue3, _isSkipSingleRowGroup, _copyFields).Count;
        }

        static List<DataRow> AddGroups(DataTable _dt, ISet<DataRow> _summaryRows, string[] _groupFields, string[] _sumFields,
            string _label, string _labelField, string _extraField1, object _extraValue1, bool _isCountInLabel,
            string _extraField2, object _extraValue2, string _extraField3, object _extraValue3,
            bool _isSkipSingleRowGroup, string[] _copyFields)
        {
            var added = new List<DataRow>();
            int i = 0;
            while (i < _dt.Rows.Count)
            {
                DataRow first = _dt.Rows[i];
                if (_summaryRows.Contains(first)) { i++; continue; }

                string key = GroupKey(first, _groupFields);
                var members = new List<DataRow>();
                int end = i;
                // 묶음은 다음 묶음의 첫 자료 행 앞에서 끝난다(사이의 소계 행은 이 묶음에 속함).
                while (end < _dt.Rows.Count)
                {
                    DataRow r = _dt.Rows[end];
                    if (!_summaryRows.Contains(r))
                    {
                        if (GroupKey(r, _groupFields) != key) break;
                        members.Add(r);
                    }
                    end++;
                }

                if (!(_isSkipSingleRowGroup && members.Count == 1))
                {
                    string label = _isCountInLabel ? string.Format("{0}({1}건)", _label, members.Count) : _label;
                    DataRow sub = NewSumRow(_dt, members, _sumFields);
                    SetValue(sub, _labelField, label);
                    CopyValues(sub, first, _groupFields);
                    CopyValues(sub, first, _copyFields);
                    SetValue(sub, _extraField1, _extraValue1);
                    SetValue(sub, _extraField2, _extraValue2);
                    SetValue(sub, _extraField3, _extraValue3);
                    _dt.Rows.InsertAt(sub, end);
                    _summaryRows.Add(sub);
                    added.Add(sub);
                    end++;
                }
                i = end;
            }
            return added;
        }

        /// <summary>
        /// _groupField 값이 같은 연속 행마다 소계 행을 넣는다. 묶음 값은 소계 행에도 남는다.
        /// _label은 _labelField에 넣고, _labelField가 비었으면 묶음 열에 넣는다(_isKeepGroupValue면 "값 _label").
        /// </summary>
        public static int AddSingle(DataTable _dt, ISet<DataRow> _summaryRows, string _groupField, string[] _sumFields,
            string _label, string _labelField, bool _isKeepGroupValue)
        {
            List<DataRow> newRows = AddGroups(_dt, _summaryRows, new[] { _groupField }, _sumFields, _label, _labelField,
                null, null, false, null, null, null, null, false, null);

            if (string.IsNullOrEmpty(_labelField))
            {
                foreach (DataRow sub in newRows)
                {
                    object groupValue = sub[_groupField];
                    sub[_groupField] = _isKeepGroupValue ? string.Format("{0} {1}", groupValue, _label) : _label;
                }
            }
            return newRows.Count;
        }

        /// <summary>표 끝에 모든 자료 행(소계 행 빼고)의 합계 행을 붙인다.</summary>
        public static DataRow AddGrand(DataTable _dt, ISet<DataRow> _summaryRows, string _labelField, string[] _sumFields, string _label)
        {
            var members = _dt.Rows.Cast<DataRow>().Where(r => !_summaryRows.Contains(r)).ToList();
            DataRow total = NewSumRow(_dt, members, _sumFields);
            SetValue(total, _labelField, _label);
            _dt.Rows.Add(total);
            _summaryRows.Add(total);
            return total;
        }

        static string GroupKey(DataRow _row, string[] _fields)
        {
            return string.Join("\u0001", _fields.Select(f => Convert.ToString(_row[f])));
        }

        static DataRow NewSumRow(DataTable _dt, List<DataRow> _members, string[] _sumFields)
        {
            DataRow sub = _dt.NewRow();
            foreach (string f in _sumFields ?? new string[0])
            {
                decimal sum = 0m;
                foreach (DataRow r in _members)
                {
                    if (r[f] != DBNull.Value)
                        sum += Convert.ToDecimal(r[f]);
                }
                sub[f] = Convert.ChangeType(sum, _dt.Columns[f].DataType);
            }
            return sub;
        }

        static void CopyValues(DataRow _to, DataRow _from, string[] _fields)
        {
            foreach (string f in _fields ?? new string[0])
                _to[f] = _from[f];
        }

        static void SetValue(DataRow _row, string _field, object _value)
        {
            if (!string.IsNullOrEmpty(_field))
                _row[_field] = _value ?? DBNull.Value;
        }
    }
}
