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
        public virtual string ParentName { get; }
        /// <summary>
        /// Only derived classes can set the item type.
        /// </summary>
        public virtual ProjectItemType ProjectItemType { get; protected set; }
        string bracketSchema;
        int objectId;
        public string BracketSchema { get; set; }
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
    }
}
