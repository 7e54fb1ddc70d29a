/*
 * Decides whether two neighbouring grid cells merge, using per-view field settings kept in two
 * static dictionaries keyed by view. Callers first register fields with SetMergeFields or
 * SetMutliMergeFields. They then attach HandleCellMerge or HandleMutliCellMerge to that view's
 * cell-merge event. The handler looks up its sender's entry, compares the two rows' values as
 * strings, and sets Merge and Handled. GetGridMergeFields collects a grid's merge-enabled column
 * names in a form that can be passed to these setters.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;

namespace Fenvonix.BaseClasses
{
    using Fenvonix.UserControls;
    using System.Data;

    public static class GridCellMergeHelper
    {
        // ✅ static 딕셔너리 (DataViewBase 기준)
        private static readonly Dictionary<DataViewBase, List<string>> MergeFields
            = new Dictionary<DataViewBase, List<string>>();
        /// <summary>
        /// A null value here means multi merging is turned off for that view, and the handler
        /// treats it like a missing entry.
        /// </summary>
        private static readonly Dictionary<DataViewBase, GridCellMergeData> MultiMergeFields
            = new Dictionary<DataViewBase, GridCellMergeData>();


        /// <summary>
        /// Replaces any earlier list for the view. The first entry becomes the base field that
        /// HandleCellMerge compares for every other listed column.
        /// </summary>
        public static void SetMergeFields(DataViewBase gridView, List<string> fields)
        {
            if (gridView == null) return;
            MergeFields[gridView] = fields;
        }


        /// <summary>
        /// The base column merges when its two values match. Each other listed column merges only
        /// when both the base values and its own values match. Example: fields [Dept, Team] and
        /// rows (A,X) and (A,Y) give a merged Dept but a split Team. Unlisted columns, or columns
        /// missing from the table, keep Handled false.
        /// </summary>
        public static void HandleCellMerge(object sender, CellMergeEventArgs e)
        {
            // 1. sender가 TableView가 아니면 종료 (TreeListView 제외해도 됨)
            var view = sender as TableView;
            if (view == null) return;

            var grid = view.Grid;
            if (grid == null) return;

            // 2. 해당 View용 Merge 필드 없으면 종료
            if (!MergeFields.TryGetValue(view, out var fields) || fields == null) return;

            // The rows must be DataRowView, so the grid has to be bound to a DataTable or
            // DataView. Any other item type leaves the event unhandled.
            var row1 = grid.GetRow(e.RowHandle1) as DataRowView;
            var row2 = grid.GetRow(e.RowHandle2) as DataRowView;
            if (row1 == null || row2 == null) return;

            // 3. 기준 필드는 첫 번째 필드
            string baseField = fields.FirstOrDefault();
            if (string.IsNullOrEmpty(baseField)) return;

            if (!row1.Row.Table.Columns.Contains(baseField)) return;

            // Values are compared as text, and a DBNull value turns into an empty string.
            string baseVal1 = row1[baseField]?.ToString();
            string baseVal2 = row2[baseField]?.ToString();

            // 4. 기준 필드 자신: 기준 값이 같으면 병합
            if (e.Column.FieldName == baseField)
            {
                e.Handled = true;
                e.Merge = (baseVal1 == baseVal2);
                return;
            }

            // 5. 추가 병합 필드 처리
            if (fields.Contains(e.Column.FieldName))
            {
                if (!row1.Row.Table.Columns.Contains(e.Column.FieldName)) return;

                string targetVal1 = row1[e.Column.FieldName]?.ToString();
                string targetVal2 = row2[e.Column.FieldName]?.ToString();

                // ✅ 기준 필드가 같을 때만 추가 병합 허용
                e.Handled = true;
                e.Merge = (baseVal1 == baseVal2 && targetVal1 == targetVal2);
            }
        }

        /// <summary>
        /// A null key list stores null, which turns multi merging off for the view. Null target or
        /// skip lists become empty, and with no targets no column is handled.
        /// </summary>
        public static void SetMutliMergeFields(DataViewBase _gridView, List<string> _keyFilds, List<string> _targetFields, List<string> _skipFields = null)
        {
            if (_gridView == null) return;
            if (_keyFilds != null)
            {
                MultiMergeFields[_gridView] = new GridCellMergeData(_keyFilds, _targetFields, _skipFields);
            }
            else
            {
                MultiMergeFields[_gridView] = null;
            }

        }

        /// <summary>
        /// Only target columns are handled. Unless a column is in the skip list, every key field
        /// must match between the two rows. Example: keys [OrderNo] and targets [OrderNo, Item].
        /// Rows (1,Pen) and (1,Pen) merge Item, while (1,Pen) and (2,Pen) do not.
        /// </summary>
        public static void HandleMutliCellMerge(object sender, CellMergeEventArgs e)
        {
            // 1. sender가 TableView가 아니면 종료 (TreeListView 제외해도 됨)
            var view = sender as TableView;
            if (view == null) return;

            var grid = view.Grid;
            if (grid == null) return;

            // 2. 해당 View용 Merge 필드 없으면 종료
            if (!MultiMergeFields.TryGetValue(view, out GridCellMergeData mergeSource) || mergeSource == null)
            {
                return;
            }

            // 로컬 변수로 한 번만 가져오기
            List<string> mergeKeyFields = mergeSource.MergeKeyFields;
            List<string> mergeTargetFields = mergeSource.MergeTargetFields;
            List<string> mergeKeySkipFields = mergeSource.MergeKeySkipFields;
            string currentFieldName = e.Column.FieldName; // 반복 호출 방지

            if (!mergeTargetFields.Contains(currentFieldName))
            {
                return; // 이 컬럼은 병합 대상이 아님
            }

            DataRowView row1 = grid.GetRow(e.RowHandle1) as DataRowView;
            DataRowView row2 = grid.GetRow(e.RowHandle2) as DataRowView;
            if (row1 == null || row2 == null) return;

            // 3. Key 필드 비교
            if (!mergeKeySkipFields.Contains(currentFieldName))
            {
                string keyFieldName = string.Empty;
                // A key field missing from the table is skipped and does not block the merge.
                for (int idx = 0; idx < mergeKeyFields.Count; idx++)
                {
                    keyFieldName = mergeKeyFields[idx];

                    // Key 필드가 존재할 때만 비교
                    if (row1.Row.Table.Columns.Contains(keyFieldName))
                    {
                        string keyVal1 = row1[keyFieldName]?.ToString();
                        string keyVal2 = row2[keyFieldName]?.ToString();

                        // Key 값 중 하나라도 다르면 즉시 병합 중단
                        if (!IsEqual(keyVal1, keyVal2))
                        {
                            e.Merge = false;
                            e.Handled = true;
                            return;
                        }
                    }
                }

            }

            // 4. 셀 값이 같으면 병합
            e.Handled = true;
            // Compares the event's cell values, not the row columns read above.
            e.Merge = IsEqual(e.CellValue1, e.CellValue2);
        }

        /// <summary>
        /// Compares the ToString text of each value. So null matches any value whose text is empty,
        /// and the number 1 matches the string "1".
        /// </summary>
        private static bool IsEqual(object _v1, object _v2)
        {
            string val1 = _v1 != null ? _v1.ToString() : "";
            string val2 = _v2 != null ? _v2.ToString() : "";
            if (val1 == null) val1 = "";
            if (val2 == null) val2 = "";
            return val1 == val2;
        }

        /// <summary>
        /// Keeps the first occurrence of each FieldName in column order. Order matters because
        /// SetMergeFields treats the first entry as the base field, and a null AllowCellMerge
        /// counts as not enabled.
        /// </summary>
        public static List<string> GetGridMergeFields(GridControl _grid)
        {
            List<string> fields = new List<string>();
            for (int idx = 0; idx < _grid.Columns.Count; idx++)
            {
                var column = _grid.Columns[idx];
                if (column.AllowCellMerge == true
                    && fields.Contains(column.FieldName) == false)
                {
                    fields.Add(column.FieldName);
                }
            }
            return fields;
        }
    }
}
