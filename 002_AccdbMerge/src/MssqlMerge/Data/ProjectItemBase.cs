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
    /// <summary>
    /// Common base for every database object in a project; by default an item has no text.
    /// </summary>
    public abstract class ProjectItemBase : XProjectItemBase
    {
        string bracketName;
        string parentName;
        ProjectItemType projectItemType;
        protected string _bracketNameWithoutSchema;
        public virtual string ParentName { get => ParentObject?.Name; }
        /// <summary>
        /// The object this item belongs to (the table or view of a trigger, index or constraint);
        /// null for an object that stands on its own. ParentName reads its name.
        /// </summary>
        public ProjectItemBase ParentObject { get; set; }
        /// <summary>
        /// Only derived classes can set the item type.
        /// </summary>
        public virtual ProjectItemType ProjectItemType { get; protected set; }
        /// <summary>
        /// The item type under the name the find tab reads; the same value as ProjectItemType.
        /// </summary>
        public ProjectItemType ObjectType => ProjectItemType;
        string bracketSchema;
        int objectId;
        public string BracketSchema { get; set; }
        /// <summary>
        /// Name of the schema the object belongs to, without brackets, for example "dbo".
        /// </summary>
        public string OwnerSchema { get; set; }
        /// <summary>
        /// Schema-qualified name in brackets, for example "[dbo].[Orders]"; an object without a
        /// schema gives its bracketed name alone.
        /// </summary>
        public string BracketName
        {
            get
            {
                var schema = BracketSchema ?? (string.IsNullOrEmpty(OwnerSchema) ? null : QuoteName(OwnerSchema));
                return schema == null ? QuoteName(Name) : schema + "." + QuoteName(Name);
            }
        }
        /// <summary>
        /// The item's script split into lines, as the find tab searches it; null when the item has
        /// no text.
        /// </summary>
        public DocumentLines DocumentLines => HasText ? new DocumentLines(Text) : null;
        /// <summary>
        /// Items that carry script text override this.
        /// </summary>
        public override bool HasText => false;
        /// <summary>
        /// NoInlining keeps this getter a separate method call; the getter returns the full name of
        /// the RS type.
        /// </summary>
        internal override string Category
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => typeof(RS).FullName;
        }
        public int ObjectId { get; set; }

        /// <summary>
        /// Puts a name in square brackets as SQL Server quotes it: "Order Details" gives
        /// "[Order Details]" and a closing bracket inside the name is doubled.
        /// </summary>
        internal static string QuoteName(string name) => "[" + (name ?? string.Empty).Replace("]", "]]") + "]";

        /// <summary>
        /// The text two items of the same kind are compared by; by default the item's Text.
        /// </summary>
        internal virtual string DiffText => Text;

        /// <summary>
        /// Compares this item with the other side's item of the same kind by their diff text. An
        /// item missing on the other side counts as a change. Each change gives one diff item.
        /// </summary>
        internal List<DiffItem> GetDiffItemsByText(IDiffSource other, out bool hasChanges)
        {
            var otherItem = other as ProjectItemBase;
            hasChanges = otherItem == null || !string.Equals(DiffText, otherItem.DiffText, System.StringComparison.Ordinal);
            var items = new List<DiffItem>();
            if (hasChanges)
                items.Add(new DiffItem());
            return items;
        }

        /// <summary>
        /// Display name of the item: its parent and its own name for an item that belongs to a
        /// table or view, for example "Orders.IX_Date", else the name alone.
        /// </summary>
        internal string GetItemDisplayName() => string.IsNullOrEmpty(ParentName) ? Name : ParentName + "." + Name;
    }
}
