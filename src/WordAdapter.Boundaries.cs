using System.Collections.Generic;

namespace UzTranslit.Office
{
    internal static partial class WordAdapter
    {
        /// <summary>
        /// Collects split points into cuts and half-open [start, end) spans into locked. Every
        /// locked edge also ends up in cuts, so spans are appended before the final loop.
        /// </summary>
        private static void Boundaries(dynamic range, SortedSet<int> cuts, List<int[]> locked)
        {
            // Maydon kodi qulflanadi; natija matni bo'lsa, faqat uning chegaralari qulflanadi.
            foreach (dynamic b in range.Fields)
            {
                int c = b.Code.Start;
                int e = b.Code.End;
                dynamic result = b.Result;
                int s = result.Start;
                int n = result.End;
                // Result starting at or after the code's end means the field shows its result:
                // lock from the opening field character through the code, plus the closing
                // character.
                if (s >= e)
                {
                    locked.Add(new int[] { c - 1, s });
                    locked.Add(new int[] { n, n + 1 });
                }
                else
                {
                    // Without a shown result, the whole field, both field characters included,
                    // stays untouched.
                    locked.Add(new int[] { c - 1, e + 1 });
                }
            }
            foreach (dynamic p in range.Bookmarks)
            {
                cuts.Add((int)p.Start);
                cuts.Add((int)p.End);
            }
            try
            {
                foreach (dynamic r in range.Comments)
                {
                    dynamic scope = r.Scope;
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
                    // Only the one-character delimiters around the control are locked, so text
                    // inside it is still converted.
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
            // Must run last so every locked edge becomes a cut.
            foreach (int[] span in locked)
            {
                cuts.Add(span[0]);
                cuts.Add(span[1]);
            }
        }
    }
}
