using System;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class Sequence : ProjectItemBase
    {
        internal DataType ValueType { get; set; }
        internal int Precision { get; set; }
        internal UdDataType UserDataType { get; set; }
        /// <summary>
        /// The values as the server writes them: a numeric sequence's pass the range of any .NET number.
        /// </summary>
        internal string StartValue { get; set; }
        internal string Increment { get; set; }
        /// <summary>
        /// Null means no bound value is held.
        /// </summary>
        internal string MinValue { get; set; }
        internal string MaxValue { get; set; }
        internal bool IsCycling { get; set; }
        internal bool IsCached { get; set; }
        /// <summary>
        /// Nullable, and kept apart from the cached flag.
        /// </summary>
        internal int? CacheSize { get; set; }

        public Sequence()
        {
            ProjectItemType = ProjectItemType.Sequence;
        }
    }
}
