using System.Linq;

namespace MssqlMerge.Data
{
    /// <summary>
    /// "\r\n", "\n" and "\r" all end a line; a null text has no lines.
    /// </summary>
    public class DocumentLines
    {
        public static DocumentLines Empty { get; } = new DocumentLines(null);

        public DocumentLines(string text)
        {
            LineArray = text == null
                ? new Line[0]
                : text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(x => new Line(x)).ToArray();
        }

        public Line[] LineArray { get; }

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
