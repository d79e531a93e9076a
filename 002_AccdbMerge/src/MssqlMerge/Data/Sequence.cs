using System;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class Sequence : ProjectItemBase
    {
        internal DataType ValueType { get; set; }
        /// <summary>
        /// This is an int, while the value fields are long.
        /// </summary>
        internal int Precision { get; set; }
        internal UdDataType UserDataType { get; set; }
        internal long StartValue { get; set; }
        internal long Increment { get; set; }
        /// <summary>
        /// Nullable; null means no bound value is held.
        /// </summary>
        internal long? MinValue { get; set; }
        internal long? MaxValue { get; set; }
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
