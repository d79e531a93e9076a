using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class UdDataType : ProjectItemBase
    {
        /// <summary>
        /// The base type is read-only from outside.
        /// </summary>
        internal DataType BaseType { get; private set; }
        internal new string Name { get => base.Name; private set => base.Name = value; }
        internal bool IsNullable { get; private set; }
        /// <summary>
        /// Nullable, so base types without a length, precision or scale can leave these null.
        /// </summary>
        internal int? Length { get; private set; }
        internal int? Precision { get; private set; }
        internal int? Scale { get; private set; }

        public UdDataType()
        {
            ProjectItemType = ProjectItemType.UdDataType;
        }
    }
}
