/*
 * Stores the field-name lists for multi-key cell merging: key fields compared between rows, target
 * fields that may merge, and target fields exempt from the key check. The constructor turns each
 * null list into an empty one, so later lookups need no null checks.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Grid;

namespace Fenvonix.BaseClasses
{
    public class GridCellMergeData
    {
        public List<string> MergeKeyFields { get; set; }
        public List<string> MergeTargetFields { get; set; }
        public List<string> MergeKeySkipFields { get; set; }

        public GridCellMergeData(List<string> _keyFields, List<string> _targetFields, List<string> _skipFields)
        {
            this.MergeKeyFields = _keyFields;
            this.MergeTargetFields = _targetFields;
            this.MergeKeySkipFields = _skipFields;

            if (this.MergeKeyFields == null) this.MergeKeyFields = new List<string>();
            if (this.MergeTargetFields == null) this.MergeTargetFields = new List<string>();
            if (this.MergeKeySkipFields == null) this.MergeKeySkipFields = new List<string>();
        }


    }
}
