namespace AccdbMerge.View
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Markup;

    public partial class EnumMarkupExtension : MarkupExtension
    {
        /// <summary>
        /// Backing field for EnumType, the enum type this markup extension works from in XAML.
        /// </summary>
        private Type enumType;

        public Type EnumType { get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
    }
}
