/*
 * Describes a message dialog: a caption, lines of text built from bold or normal parts, an
 * optional text value, and button labels. Each Line has a top margin of 8 when it starts a new
 * paragraph and no margin otherwise. Each LinePart turns IsBold into a FontWeight for binding.
 * OpenArg carries the caption, the lines, the text value and a ButtonStyle choice among Ok,
 * OkCancel and YesNo.
 */
namespace AccdbMerge.ViewModel
{
    using System.Collections.Generic;
    using System.Windows;

    public class DratelorDialog : ViewModelBase
    {
        /// <summary>
        /// Every Line shares these two static Thickness values instead of building its own.
        /// </summary>
        private static Thickness defaultLineMargin = new Thickness(0);
        private static Thickness newParaMargin = new Thickness(0, 8, 0, 0);
        private string caption;
        private List<DratelorDialog.Line> lines;

        private string textValue;
        private bool hasTextValue;
        private string okText;
        private string cancelText;
        private bool hasCancel;

        public string Caption { get; set; }

        public List<DratelorDialog.Line> Lines { get; set; }

        public string TextValue { get; set; }

        public bool HasTextValue { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public bool HasCancel { get; set; }

        public class LinePart
        {
            private string text;
            private bool isBold;

            public string Text { get; set; }

            public bool IsBold { get; set; }

            public FontWeight FontWeight => IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        public class Line
        {
            private bool isNewPara;
            private List<DratelorDialog.LinePart> parts;

            public bool IsNewPara { get; set; }

            public List<DratelorDialog.LinePart> Parts { get; set; }

            /// <summary>
            /// A Line with IsNewPara true gets a margin of 0,8,0,0; any other Line gets 0 on every
            /// side.
            /// </summary>
            public Thickness Margin => IsNewPara ? newParaMargin : defaultLineMargin;
        }

        public class OpenArg
        {
            private string caption;
            private List<DratelorDialog.Line> lines;
            private string textValue;

            private DratelorDialog.ButtonStyle buttons;

            public string Caption { get; set; }

            public List<DratelorDialog.Line> Lines { get; set; }

            public string TextValue { get; set; }

            public DratelorDialog.ButtonStyle Buttons { get; set; }
        }

        /// <summary>
        /// Offers three button layouts: Ok alone, Ok with Cancel, or Yes with No.
        /// </summary>
        public enum ButtonStyle
        {
            Ok,
            OkCancel,
            YesNo
        }
    }
}
