/*
 * Holds a diff plan as a list of steps, each pairing a mapping level with source and target record
 * sets and the column mappings between them.
 */
using System.Collections.Generic;
using MssqlMerge.Data;

internal class DiffPlan
{
    /// <summary>
    /// Neither list has an initializer, so both start null; Steps hands out the list object itself,
    /// so a caller's edits change the plan.
    /// </summary>
    private List<DiffPlanStep> _steps;
    private List<DiffPlanStep> _pending;

    internal List<DiffPlanStep> Steps
    {
        get { return _steps; }
    }

    internal class DiffPlanStep
    {
        private GarmeZo.Data.QueryDiffMappingLevel _level;
        private IRecordSet _sourceRecords;
        private IRecordSet _targetRecords;
        private List<FieldMapItem> _columnDiffs;

        internal GarmeZo.Data.QueryDiffMappingLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }

        internal IRecordSet SourceRecords
        {
            get { return _sourceRecords; }
            set { _sourceRecords = value; }
        }

        internal IRecordSet TargetRecords
        {
            get { return _targetRecords; }
            set { _targetRecords = value; }
        }

        internal List<FieldMapItem> ColumnDiffs
        {
            get { return _columnDiffs; }
            set { _columnDiffs = value; }
        }
    }
}
