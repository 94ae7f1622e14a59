/*
 * Splits a Word story range into pieces at formatting-run ends and at the positions Boundaries
 * collects, converts them paragraph by paragraph through ConvertParagraph, then writes the
 * resulting edits back into the document.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office
{
    static partial class WordAdapter
    {
        static bool IsLocked(List<int[]> locked, int a, int b)
        {
            // True when the span a..b lies inside some locked pair, with both ends inclusive.
            foreach (int[] e in locked) if (a >= e[0] && b <= e[1]) return true;
            return false;
        }

        static void PerRun(dynamic story, int from, int to, Mode mode, Stats st)
        {
            if (to <= from) return;
            dynamic rng = story.Duplicate; rng.SetRange(from, to);
            SortedSet<int> bounds = new SortedSet<int>();
            List<int[]> locked = new List<int[]>();
            Boundaries(rng, bounds, locked);
            List<Piece> pieces = new List<Piece>();
            for (int i = from; i < to;)
            {
                rng.SetRange(i, i); rng.MoveEnd(wdCharacterFormatting, 1); int nb = (int)rng.End;
                // Forces at least one character of progress when MoveEnd does not advance, and
                // never goes past to.
                int pe = Math.Min(Math.Max(nb, i + 1), to);
                int on = i;
                if (pe - i > 1) foreach (int k in bounds.GetViewBetween(i + 1, pe - 1)) { Read(rng, on, k, locked, pieces, st); on = k; }
                Read(rng, on, pe, locked, pieces, st);
                i = pe;
            }
            List<Edit> edits = new List<Edit>();
            int start = 0;
            // Running up to Count inclusive flushes trailing pieces that have no paragraph end.
            for (int i = 0; i <= pieces.Count; i++) if (i >= pieces.Count || pieces[i].ParagraphEnd)
                {
                    int end = (i < pieces.Count) ? i + 1 : i;
                    ConvertParagraph(pieces, start, end, mode, edits, st);
                    start = end;
                }
            st.Pieces += pieces.Count;
            dynamic sel = story.Duplicate;
            // Applying edits from last to first keeps the offsets of earlier edits valid.
            for (int e = edits.Count - 1; e >= 0; e--, st.Edits++)
            {
                Edit u = edits[e];
                if (u.End - u.Start >= 2 && u.Text.Length > 0 && (bounds.Contains(u.Start) || bounds.Contains(u.End)))
                {
                    // For Start 10, End 14 and Text "abc": insert at 11, the old 11..14 shifts to
                    // 14..17 and is deleted, then 10..11 is removed, leaving "abc" at 10..13.
                    int delta = u.Text.Length;
                    sel.SetRange(u.Start + 1, u.Start + 1); sel.Text = u.Text;
                    sel.SetRange(u.Start + 1 + delta, u.End + delta); sel.Text = "";
                    sel.SetRange(u.Start, u.Start + 1); sel.Text = "";
                }
                else { sel.SetRange(u.Start, u.End); sel.Text = u.Text; }
            }
        }
    }
}
