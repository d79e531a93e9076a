/*
 * Supplies XAML with every value of an enum type, so a list control can take the members of that
 * type as its items straight from markup.
 */
namespace AccdbMerge.View
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Markup;

    public partial class EnumMarkupExtension : MarkupExtension
    {
        private Type enumType;

        public Type EnumType { get => enumType; [MethodImpl(MethodImplOptions.NoInlining)] private set => enumType = value; }

        public EnumMarkupExtension(Type enumType)
        {
            EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Enum.GetValues returns the members sorted by their underlying values and throws when
            // EnumType is null or not an enum.
            return Enum.GetValues(EnumType);
        }
    }
}
