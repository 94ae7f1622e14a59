/*
 * Gathers positions from a Word range into two caller-owned collections: cut points in a sorted
 * set and locked spans as start/end pairs. Fields, content controls and equations add locked
 * spans, while bookmarks and comment scopes add only cuts. The ends of every locked span then
 * become cuts too.
 */
using System.Collections.Generic;

namespace UzTranslit.Office
{
    internal static partial class WordAdapter
    {
        private static void Boundaries(dynamic range, SortedSet<int> cuts, List<int[]> locked)
        {
            // Maydon kodi qulflanadi; natija matni bo'lsa, faqat uning chegaralari qulflanadi.
            foreach (dynamic field in range.Fields)
            {
                int codeStart = field.Code.Start;
                int codeEnd = field.Code.End;
                dynamic result = field.Result;
                int resultStart = result.Start;
                int resultEnd = result.End;
                // With code 10–20 and result 21–30, [9,21] and [30,31] are locked; otherwise the
                // whole code plus one position each side is locked.
                if (resultStart >= codeEnd)
                {
                    locked.Add(new int[] { codeStart - 1, resultStart });
                    locked.Add(new int[] { resultEnd, resultEnd + 1 });
                }
                else
                {
                    locked.Add(new int[] { codeStart - 1, codeEnd + 1 });
                }
            }
            foreach (dynamic bookmark in range.Bookmarks)
            {
                cuts.Add((int)bookmark.Start);
                cuts.Add((int)bookmark.End);
            }
            // An exception while reading comments, content controls or equations is swallowed,
            // skipping the rest of that kind but keeping items already added.
            try
            {
                foreach (dynamic comment in range.Comments)
                {
                    dynamic scope = comment.Scope;
                    cuts.Add((int)scope.Start);
                    cuts.Add((int)scope.End);
                }
            }
            catch { }
            try
            {
                foreach (dynamic cc in range.ContentControls)
                {
                    dynamic ccRange = cc.Range;
                    int cs = ccRange.Start;
                    int ce = ccRange.End;
                    // Only one position on each side is locked, so the control's inner text stays
                    // open.
                    locked.Add(new int[] { cs - 1, cs });
                    locked.Add(new int[] { ce, ce + 1 });
                }
            }
            catch { }
            try
            {
                foreach (dynamic m in range.OMaths)
                {
                    dynamic mathRange = m.Range;
                    locked.Add(new int[] { (int)mathRange.Start, (int)mathRange.End });
                }
            }
            catch { }
            // Spans the caller passed in are included; the set drops duplicate cuts.
            foreach (int[] span in locked)
            {
                cuts.Add(span[0]);
                cuts.Add(span[1]);
            }
        }
    }
}
