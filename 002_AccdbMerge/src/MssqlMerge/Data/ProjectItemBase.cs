/*
 * Base for every SQL Server schema object in a project. BracketName builds a schema-qualified,
 * bracket-quoted name from BracketSchema or OwnerSchema. GetItemDisplayName prefixes the name with
 * the parent's name when there is a parent. GetDiffItemsByText decides whether two items differ by
 * comparing their DiffText, which defaults to Text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ICSharpCode.AvalonEdit.Document;
using GarmeZo.Updates;
using GarmeZo.App;
using GarmeZo.Data;
using GarmeZo.File;
using GarmeZo.Sql;
using GarmeZo.Util;
using GarmeZo.ModuleServices.Vsql;
using AccdbMerge.Data;
using MssqlMerge.App;

namespace MssqlMerge.Data
{
    public abstract class ProjectItemBase : XProjectItemBase
    {
        string bracketName;
        string parentName;
        ProjectItemType projectItemType;
        protected string _bracketNameWithoutSchema;
        /// <summary>
        /// Null when there is no ParentObject. Derived items may override this.
        /// </summary>
        public virtual string ParentName { get => ParentObject?.Name; }
        /// <summary>
        /// The table or view of a trigger, index or constraint.
        /// </summary>
        public ProjectItemBase ParentObject { get; set; }
        public virtual ProjectItemType ProjectItemType { get; protected set; }
        public ProjectItemType ObjectType => ProjectItemType;
        string bracketSchema;
        int objectId;
        public string BracketSchema { get; set; }
        public string OwnerSchema { get; set; }
        /// <summary>
        /// For example "[dbo].[Orders]".
        /// </summary>
        public string BracketName
        {
            get
            {
                // BracketSchema is used as given, already quoted, while OwnerSchema is quoted
                // here. When both are missing, the name has no schema prefix, so Name "Orders"
                // alone gives "[Orders]".
                var schema = BracketSchema ?? (string.IsNullOrEmpty(OwnerSchema) ? null : QuoteName(OwnerSchema));
                return schema == null ? QuoteName(Name) : schema + "." + QuoteName(Name);
            }
        }
        /// <summary>
        /// Null whenever HasText is false, which is the base behaviour unless a derived item
        /// overrides HasText.
        /// </summary>
        public DocumentLines DocumentLines => HasText ? new DocumentLines(Text) : null;
        public override bool HasText => false;
        internal override string Category
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => typeof(RS).FullName;
        }
        public int ObjectId { get; set; }

        /// <summary>
        /// Doubles each closing bracket so the name stays one identifier: "a]b" becomes "[a]]b]". A
        /// null name becomes "[]".
        /// </summary>
        internal static string QuoteName(string name) => "[" + (name ?? string.Empty).Replace("]", "]]") + "]";

        internal virtual string DiffText => Text;

        /// <summary>
        /// An item missing on the other side counts as a change.
        /// </summary>
        internal List<DiffItem> GetDiffItemsByText(IDiffSource other, out bool hasChanges)
        {
            var otherItem = other as ProjectItemBase;
            // Uses an ordinal comparison, so a change in case or whitespace alone counts as a
            // change.
            hasChanges = otherItem == null || !string.Equals(DiffText, otherItem.DiffText, System.StringComparison.Ordinal);
            var items = new List<DiffItem>();
            if (hasChanges)
                items.Add(new DiffItem());
            return items;
        }

        /// <summary>
        /// For example "Orders.IX_Date".
        /// </summary>
        internal string GetItemDisplayName() => string.IsNullOrEmpty(ParentName) ? Name : ParentName + "." + Name;
    }
}
