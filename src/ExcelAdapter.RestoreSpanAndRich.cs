/*
 * Undoes transliteration edits in an Excel sheet, and applies them to rich-text cells one
 * formatted run at a time. RestoreSpan puts a row of cells back to their old values, but only
 * where a cell still holds exactly the value the edit wrote. Rich converts each run through
 * Native.ConvertRuns, rewrites the changed characters in place, and records the change in the
 * snapshot so it can be rolled back.
 */
using System;

namespace UzTranslit.Office
{
    internal static partial class ExcelAdapter
    {
        private static int[] RestoreSpan(SpanEdit e)
        {
            int count = e.New.Length;
            int done = 0, skipped = 0;
            dynamic sheet = e.Sheet;
            // Value2 of a range of several cells is a 1-based object[,], while a single cell
            // yields the bare value, so both shapes are handled below.
            object now = sheet.Range[sheet.Cells[e.Row, e.Col], sheet.Cells[e.Row, e.Col + count - 1]].Value2;

            int i0 = 0;
            while (i0 < count)
            {
                object o = now is object[,] ? ((object[,])now)[1, i0 + 1] : now;
                // A cell that has changed since the edit is left alone and counted. For New =
                // [a,b,c,d] and cells reading [a,X,c,d], cell 0 is restored alone, cell 1 is
                // skipped and cells 2–3 are written together, returning {3, 1}.
                if (!(o is string) || (string)o != e.New[i0]) { skipped++; i0++; continue; }

                int i1 = i0;
                for (; i1 < count; i1++)
                {
                    object t = now is object[,] ? ((object[,])now)[1, i1 + 1] : now;
                    if (!(t is string) || (string)t != e.New[i1]) break;
                }
                string[] keep = new string[i1 - i0];
                Array.Copy(e.Old, i0, keep, 0, i1 - i0);

                dynamic dest = sheet.Range[
                    sheet.Cells[e.Row, e.Col + i0],
                    sheet.Cells[e.Row, e.Col + i1 - 1]];
                if (i1 - i0 == 1) dest.Value2 = keep[0];
                else
                {
                    var grid = new object[1, i1 - i0];
                    for (int k = 0; k < keep.Length; k++) grid[0, k] = keep[k];
                    dest.Value2 = grid;
                }
                FixParsed(sheet, e.Row, e.Col + i0, dest.Value2, keep);
                done += i1 - i0;
                i0 = i1;
            }
            return new int[] { done, skipped };
        }

        private static void Rich(dynamic cell, Func<string> read, string text,
                                 Mode mode, Stats st, Snapshot snap)
        {
            var runs = new System.Collections.Generic.List<int[]>();
            Split(cell, 1, text.Length, runs);
            string[] words = new string[runs.Count];
            bool[] latin = new bool[runs.Count];
            for (int i = 0; i < runs.Count; i++)
            {
                words[i] = text.Substring(runs[i][0] - 1, runs[i][1]);
                latin[i] = true;
            }
            string[] done = Native.ConvertRuns(words, latin, mode.To, mode.Alphabet);
            if (done == null) { st.Skipped++; return; }

            var edit = new CellEdit { Cell = cell, Read = read, Old = text,
                                      New = string.Concat(done), Runs = new System.Collections.Generic.List<object[]>() };
            // Runs are rewritten from the last to the first, so a rewrite that changes a run's
            // length, such as ш becoming sh, does not move the start positions of the runs not yet
            // rewritten.
            for (int i = runs.Count - 1; i >= 0; i--)
                if (done[i] != words[i])
                {
                    RewriteChars(cell, runs[i][0], words[i], done[i]);
                    edit.Runs.Add(new object[] { runs[i][0], words[i], done[i] });
                }

            // The rewrites have already changed the cell, so the edit is recorded before the check
            // that the cell reads as the concatenated result. On mismatch it keeps the text the
            // cell shows and no runs, so the rollback writes the old text back whole.
            snap.Cells.Add(edit);
            string now = read();
            if (now != edit.New)
            {
                edit.New = now; edit.Runs = null;
                throw new InvalidOperationException("rich text did not take the new text");
            }

            st.Rich++;
            st.Edits++;
        }
    }
}
