// Stand-in for Office's shared text objects, which PowerPoint's shapes and Excel's text boxes
// and cells use: a text body with bold runs, the TextRange2 over it (paragraphs, runs of equal
// bold, settable characters), a shape with a TextFrame2, and a font. Not Office.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeStubs
{
    /// <summary>A text with a bold flag for each character; paragraphs end with \r.</summary>
    public class TextBody
    {
        public string Text;
        public List<bool> Bold = new List<bool>();

        public TextBody(string marked) { Text = Marked.Parse(marked, Bold); }

        /// <summary>New text takes the formatting of the first replaced character, or of the
        /// character before it where nothing is replaced.</summary>
        public void Replace(int start, int length, string neu)
        {
            start = Math.Min(start, Text.Length);
            length = Math.Max(0, Math.Min(length, Text.Length - start));
            bool b = length > 0 ? Bold[start] : start > 0 && Bold[start - 1];
            Text = Text.Substring(0, start) + neu + Text.Substring(start + length);
            Bold.RemoveRange(start, length);
            Bold.InsertRange(start, Enumerable.Repeat(b, neu.Length));
        }

        public override string ToString() { return Marked.Write(Text, Bold); }
    }

    public class TextRange2
    {
        readonly TextBody body;
        readonly int start, length;     // length -1: to the end of the body, as it is now

        public TextRange2(TextBody body, int start, int length) { this.body = body; this.start = start; this.length = length; }

        int Len { get { return Math.Max(0, Math.Min(length < 0 ? int.MaxValue : length, body.Text.Length - start)); } }

        public string Text
        {
            get { return body.Text.Substring(start, Len); }
            set { body.Replace(start, Len, value); }
        }

        public Items Paragraphs { get { return new Items(Split(false)); } }
        public Items Runs { get { return new Items(Split(true)); } }
        public Chars Characters { get { return new Chars((s, l) => new TextRange2(body, start + s - 1, l)); } }
        public Font Font { get { return new Font(body.Bold.Skip(start).Take(Len)); } }

        // Paragraphs (each with its \r) or runs (stretches of equal bold, without the \r).
        List<TextRange2> Split(bool runs)
        {
            var list = new List<TextRange2>();
            int end = start + Len;
            for (int a = start; a < end; )
            {
                int b = a;
                if (runs && body.Text[a] == '\r') { a++; continue; }
                while (b < end && body.Text[b] != '\r' && (!runs || body.Bold[b] == body.Bold[a])) b++;
                if (!runs && b < end) b++;
                list.Add(new TextRange2(body, a, b - a));
                a = b;
            }
            return list;
        }

        public class Items
        {
            readonly List<TextRange2> list;
            public Items(List<TextRange2> list) { this.list = list; }
            public int Count { get { return list.Count; } }
            public TextRange2 this[int i] { get { return list[i - 1]; } }
        }

        public class Chars
        {
            readonly Func<int, int, TextRange2> get;
            public Chars(Func<int, int, TextRange2> get) { this.get = get; }
            public TextRange2 this[int start, int length] { get { return get(start, length); } }
        }
    }

    /// <summary>A font over some characters: Bold is null where they mix; the rest is plain.</summary>
    public class Font
    {
        public Font(IEnumerable<bool> bold)
        {
            var b = bold.Distinct().ToList();
            Bold = b.Count == 1 ? (object)b[0] : b.Count == 0 ? false : null;
        }
        public object Bold { get; }
        public object Name { get { return "Calibri"; } }
        public object Size { get { return 11.0; } }
        public object Italic { get { return false; } }
        public object Underline { get { return -4142; } }
        public object Color { get { return 0.0; } }
        public object Strikethrough { get { return false; } }
        public object Superscript { get { return false; } }
        public object Subscript { get { return false; } }
    }

    public class Shape
    {
        public Shape(string marked) { TextFrame2 = new TextFrame2 { Body = new TextBody(marked) }; }
        public TextFrame2 TextFrame2 { get; }
        public PlaceholderFormat PlaceholderFormat { get; set; }
    }

    public class TextFrame2
    {
        public TextBody Body;
        public int HasText { get { return Body.Text.Length > 0 ? -1 : 0; } }
        public TextRange2 TextRange { get { return new TextRange2(Body, 0, -1); } }
    }

    public class PlaceholderFormat { public int Type { get; set; } }
}
