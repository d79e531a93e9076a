/*
 * Carries the settings of one merge job over project items: which items, of which type and from
 * which project, whether schemas and data are included, whether errors are skipped, and the
 * caption and description shown for the job. CompletedCallback takes a bool. The class holds only
 * data, and each JobItem's Kind stays null unless a stage is given.
 */
using GarmeZo;
using GarmeZo.Data;
using GarmeZo.Dal;
using GarmeZo.ViewModel.Progress;
using Microsoft.Win32;
using MssqlMerge.Data;
using MssqlMerge.Ui.Tab;
using System;
using System.IO;
using System.Windows;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Controls;
using MssqlMerge.Data.ProjectFileTypes;
using System.Xml.Serialization;
using GarmeZo.Ui.Tab;
using ICSharpCode.AvalonEdit.Document;
using static MssqlMerge.Data.ProjectItemType;

internal class ProjectMergeJob
{
    internal List<ProjectMergeJob.JobItem> Items { get; set; }
    internal ProjectItemType? ItemType { get; set; }
    internal Project Project { get; set; }
    internal bool IncludeSchemas { get; set; }
    internal bool IncludeData { get; set; }
    internal bool SkipErrors { get; set; }
    internal string Caption { get; set; }
    internal string Description { get; set; }
    internal Action<bool> CompletedCallback { get; set; }

    internal class JobItem
    {
        internal string Name { get; set; }
        internal string Path { get; set; }
        internal string Value { get; set; }
        internal bool IsRequired { get; set; }
        internal System.Nullable<ProjectMergeJob.JobStage> Kind { get; set; }
    }
    /// <summary>
    /// The values are numbered explicitly, so Start is always 0 and Commit is always 1 wherever a
    /// stage is handled as an int.
    /// </summary>
    internal enum JobStage : int
    {
        Start = 0,
        Commit = 1,
    }
}
