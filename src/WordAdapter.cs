using System.Collections.Generic;

namespace UzTranslit.Office
{
    /// <summary>
    /// Adapts Word's COM object model to the shared core.
    /// </summary>
    internal static partial class WordAdapter
    {
        /// <summary>
        /// These mirror Word's own constant values; changing any number sends Word a different
        /// setting.
        /// </summary>
        private const int wdCharacterFormatting = 13;
        private const int wdNoProtection = -1;
        private const int wdMainTextStory = 1;
        private const int XmlGroup = 50;

        /// <summary>
        /// Reads [from, to) and appends it as pieces, each paragraph mark a piece of its own that
        /// is never converted. A read whose text is not one character a position (a field or a
        /// hidden mark) is left as it is.
        /// </summary>
        private static void Read(dynamic rng, int from, int to, List<int[]> locked, List<Piece> pieces, Stats st)
        {
            rng.SetRange(from, to);
            string text = (string)rng.Text ?? "";
            bool exact = text.Length == to - from;
            for (int a = 0; a < text.Length; )
            {
                int b = text.IndexOf('\r', a);
                bool mark = b == a;
                b = b < 0 ? text.Length : mark ? a + 1 : b;
                int s = System.Math.Min(from + a, to), e = System.Math.Min(from + b, to);
                pieces.Add(new Piece { Start = s, End = e, Text = text.Substring(a, b - a),
                                       Convert = exact && !mark && !IsLocked(locked, s, e), ParagraphEnd = mark });
                a = b;
            }
        }

        /// <summary>
        /// Converts the pieces [start, end) of one paragraph together and adds an edit for each
        /// piece whose text changes, in document order.
        /// </summary>
        private static void ConvertParagraph(List<Piece> pieces, int start, int end, Mode mode, List<Edit> edits, Stats st)
        {
            if (end <= start) return;
            var texts = new string[end - start];
            var flags = new bool[end - start];
            for (int k = start; k < end; k++) { texts[k - start] = pieces[k].Text; flags[k - start] = pieces[k].Convert; }
            st.Paragraphs++;
            string[] result = Native.ConvertRuns(texts, flags, mode.To, mode.Alphabet);
            if (result == null) { st.Skipped++; return; }
            for (int k = start; k < end; k++)
                if (result[k - start] != texts[k - start])
                    edits.Add(new Edit { Start = pieces[k].Start, End = pieces[k].End, Text = result[k - start] });
        }
    }
}
