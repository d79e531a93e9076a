using System.Linq;

namespace MssqlMerge.Data
{
    /// <summary>
    /// A text split into its lines, as the find tab searches an item's script line by line.
    /// "\r\n", "\n" and "\r" all end a line; a null text has no lines.
    /// </summary>
    public class DocumentLines
    {
        /// <summary>
        /// No lines at all, for an item without text.
        /// </summary>
        public static DocumentLines Empty { get; } = new DocumentLines(null);

        public DocumentLines(string text)
        {
            LineArray = text == null
                ? new Line[0]
                : text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(x => new Line(x)).ToArray();
        }

        /// <summary>
        /// The lines in text order; the first line has index 0.
        /// </summary>
        public Line[] LineArray { get; }

        /// <summary>
        /// One line of the text, without its line break.
        /// </summary>
        public class Line
        {
            public Line(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }
}
