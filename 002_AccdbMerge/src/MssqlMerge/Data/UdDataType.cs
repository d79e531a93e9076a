/*
 * A user-defined alias data type: a base type with nullability and optional length, precision and
 * scale, each null when not given.
 */
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class UdDataType : ProjectItemBase
    {
        /// <summary>
        /// The loader sets the base type.
        /// </summary>
        internal DataType BaseType { get; set; }
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal bool IsNullable { get; set; }
        internal int? Length { get; set; }
        internal int? Precision { get; set; }
        internal int? Scale { get; set; }

        public UdDataType()
        {
            ProjectItemType = ProjectItemType.UdDataType;
        }
    }
}
