/*
 * Undoes an earlier text rewrite in an Excel workbook from a Snapshot, restoring changed cells,
 * spans, text objects and other recorded undo actions, and reports how many were restored and how
 * many failed. Restore drives the work, and for cells with recorded runs it calls RewriteChars,
 * which replaces only the differing middle of a string so that character formatting outside that
 * middle is kept.
 */
namespace UzTranslit.Office
{
    // Excel (late binding orqali).
    internal static partial class ExcelAdapter
    {
        // Bitta hujayradagi o'zgarishlar o'zagi (prefiks/suffiks umumiy) {start,oxirgi_old,oxirgi_new}.
        private static void RewriteChars(dynamic cell, int start, string old, string neu)
        {
            // p counts the shared prefix and q the shared suffix, and q is capped so the two never
            // overlap.
            int p = 0, q = 0;
            while (p < old.Length && p < neu.Length && old[p] == neu[p]) p++;
            while (q < old.Length - p && q < neu.Length - p && old[old.Length - 1 - q] == neu[neu.Length - 1 - q]) q++;
            // When the old middle is empty the range would have zero length, so one shared
            // character is pulled back in; for example, old "ab" and new "aXb" give p=1 and q=1,
            // then q=0, and "b" is replaced by "Xb".
            if (old.Length - p - q == 0) { if (q > 0) q--; else p--; }   // qo'shimcha xususiy holat
            cell.Characters[start + p, old.Length - p - q].Text = neu.Substring(p, neu.Length - p - q);
        }
        public static int[] Restore(dynamic app, Snapshot snap)
        {
            int restored = 0, failed = 0; bool screen = true;
            // If reading ScreenUpdating throws, screen stays true, and the finally block sets it
            // back to true.
            try { screen = app.ScreenUpdating; app.ScreenUpdating = false; } catch { }
            try
            {
                for (int i = snap.Cells.Count - 1; i >= 0; i--)   // teskari tartibda
                {
                    var ce = snap.Cells[i];
                    try
                    {
                        if (ce.Read() != ce.New) { failed++; continue; }   // hujayra keyin o'zgargan — tegmaymiz
                        if (ce.Runs == null)
                        {
                            ce.Cell.Value2 = ce.Old;
                            // If Excel turned the stored text into a number or another value, a
                            // leading apostrophe forces it back to text.
                            if ((ce.Cell.Value2 as string) != ce.Old) ce.Cell.Value2 = "'" + ce.Old;   // faqat matn
                        }
                        else
                        {
                            for (int i2 = 0; i2 < ce.Runs.Count; i2++)        // kiritish tartibida, qayta hisoblash
                            {
                                int add = 0;
                                // Runs after i2 still hold their new text, so their length change
                                // shifts this run's start; a later run that grew from "a" to "abc"
                                // adds 2.
                                for (int j = i2 + 1; j < ce.Runs.Count; j++)  // keyingi runlar (kiritish tartibi bo'yicha oldinroq)
                                    add += ((string)ce.Runs[j][2]).Length - ((string)ce.Runs[j][1]).Length;
                                // The arguments are swapped so that each run's new text is turned
                                // back into its old text.
                                RewriteChars(ce.Cell, (int)ce.Runs[i2][0] + add, (string)ce.Runs[i2][2], (string)ce.Runs[i2][1]);
                            }
                        }
                        restored++;
                    }
                    catch { failed++; }
                }
                for (int i = snap.Spans.Count - 1; i >= 0; i--)
                {
                    // If RestoreSpan throws, every character of the span's New counts as failed.
                    try { int[] r = RestoreSpan(snap.Spans[i]); restored += r[0]; failed += r[1]; }
                    catch { failed += snap.Spans[i].New.Length; }
                }
                foreach (var t in snap.Texts) { int[] r = Text2.Restore(t); restored += r[0]; failed += r[1]; }
                foreach (var other in snap.Other) { try { other(); restored++; } catch { failed++; } }
            }
            finally { try { app.ScreenUpdating = screen; } catch { } }
            // Index 0 holds the restored count and index 1 the failed count.
            return new[] { restored, failed };
        }
    }
}
