/*
 * Breaks an Excel cell's text into font runs by halving non-uniform ranges recursively, then
 * merging each uniform piece into the previous run when their Sig values match.
 */
using System.Collections.Generic;

namespace UzTranslit.Office
{
    /// <summary>
    /// Excel adapter.
    /// </summary>
    internal static partial class ExcelAdapter
    {
        private static void Split(dynamic cell, int start, int len, List<int[]> runs)
        {
            if (len <= 0) return;
            if (len == 1 || Uniform(cell.Characters[start, len].Font))
            {
                // Left halves recurse first, so runs stay in order and only the last run can
                // adjoin this piece.
                if (runs.Count > 0 && Sig(cell, runs[runs.Count - 1][0]) == Sig(cell, start))
                    runs[runs.Count - 1][1] += len;
                else
                    runs.Add(new int[] { start, len });
            }
            else
            {
                // For len 5, the halves are 2 and 3.
                int half = len / 2;
                Split(cell, start, half, runs);
                Split(cell, start + half, len - half, runs);
            }
        }
    }
}
