/*
 * Transliterates text held in COM range objects in place and can undo that work. Convert walks
 * each paragraph's runs, sends their texts to Native.ConvertRuns, and writes changed runs back
 * through RewriteAt. It records every edit and the paragraph's final text in a TextEdits. Restore
 * replays those records backwards with the same RewriteAt, but only for paragraphs whose text
 * still matches the record. Shapes gathers range getters of the same delegate type that Convert
 * takes.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office
{
    // I/O against a text range object via dynamic COM dispatch.
    internal static class Text2
    {
        // Transliterate every run of every paragraph of the range in place (edits runs in
        // place so formatting survives).
        public static TextEdits Convert(Func<object> range, Mode mode, Stats st)
        {
            TextEdits rec = new TextEdits { Range = range };
            dynamic doc = range();
            int pc = doc.Paragraphs.Count;
            for (int p = pc; p >= 1; p--)
            {
                dynamic para = doc.Paragraphs[p];
                int rc = para.Runs.Count;
                if (rc == 0) continue;
                string[] rtexts = new string[rc];
                bool[] flags = new bool[rc];
                int[] off = new int[rc];
                // Offsets are 1-based character positions within the paragraph; for example, runs
                // "ab" and "cde" get offsets 1 and 3.
                int cur = 1;
                for (int i = 1; i <= rc; i++)
                {
                    rtexts[i - 1] = (string)para.Runs[i].Text ?? "";
                    flags[i - 1] = true;
                    off[i - 1] = cur;
                    cur += rtexts[i - 1].Length;
                }
                string[] outs = Native.ConvertRuns(rtexts, flags, mode.To, mode.Alphabet);
                st.Paragraphs++;
                // A null result counts the paragraph as skipped and leaves it untouched.
                if (outs == null) { st.Skipped++; continue; }
                bool did = false;
                // Runs are rewritten from last to first, so the offsets of earlier runs, computed
                // from the original texts, stay valid after a later run changes length.
                for (int i = rc; i >= 1; i--)
                {
                    if (outs[i - 1] != rtexts[i - 1])
                    {
                        RewriteAt(para, off[i - 1], rtexts[i - 1], outs[i - 1]);
                        rec.Edits.Add(new RunEdit { Para = p, Start = off[i - 1], Old = rtexts[i - 1], New = outs[i - 1] });
                        st.Edits++;
                        did = true;
                    }
                }
                // The final paragraph text is stored so Restore can detect any later change before
                // undoing.
                if (did) rec.ParaNew[p] = (string)doc.Paragraphs[p].Text;
            }
            return rec;
        }

        // Splice-based in-place edit: only the differing middle part is replaced, so the
        // surrounding text keeps its formatting.
        public static void RewriteAt(dynamic range, int start, string old, string neu)
        {
            // a is the length of the common prefix and b the length of the common suffix, limited
            // so it never overlaps the prefix; for example, "salom" to "salam" gives a=3 and b=1,
            // so only "o" is replaced with "a".
            int a = 0;
            while (a < old.Length && a < neu.Length && old[a] == neu[a]) a++;
            int b = 0;
            while (b < old.Length - a && b < neu.Length - a
                   && old[old.Length - 1 - b] == neu[neu.Length - 1 - b]) b++;
            // For a pure insertion, such as "ab" to "axb" (a=1, b=1), one shared character is
            // pulled back into the span, preferring the suffix. Here b becomes 0 and "b" is
            // replaced with "xb".
            if (old.Length - a - b == 0) { if (b > 0) b--; else a--; } // guarantee a non-empty removal
            range.Characters[start + a, old.Length - a - b].Text = neu.Substring(a, neu.Length - a - b);
        }

        // Undo the recorded edits; returns [reverted, failed].
        public static int[] Restore(TextEdits rec)
        {
            int done = 0, failed = 0;
            dynamic doc;
            // If the range can no longer be obtained, every recorded edit is reported as failed.
            try { doc = rec.Range(); } catch { return new int[] { 0, rec.Edits.Count }; }
            foreach (int p in rec.ParaNew.Keys)
            {
                List<RunEdit> pe = rec.Edits.FindAll(e => e.Para == p);
                int ok = 0;
                try
                {
                    dynamic para = doc.Paragraphs[p];
                    string now = (string)para.Text;
                    // Any change since Convert fails all of this paragraph's edits without
                    // touching it.
                    if (now != rec.ParaNew[p]) { failed += pe.Count; continue; }
                    // pe holds the edits in descending start order. Before each edit is reverted,
                    // its start is shifted by the length changes of the earlier-positioned edits
                    // that are still applied. For example, with edits at 5 ("ab" to "abc") and at
                    // 1 ("x" to "xy"), the first is reverted at 6.
                    for (int i = 0; i < pe.Count; i++)
                    {
                        int delta = 0;
                        for (int k = i + 1; k < pe.Count; k++) delta += pe[k].New.Length - pe[k].Old.Length;
                        RewriteAt(para, pe[i].Start + delta, pe[i].New, pe[i].Old);
                        done++; ok++;
                    }
                }
                catch { failed += pe.Count - ok; }
            }
            return new int[] { done, failed };
        }

        // Recursive batch collector: live-reference getters for a shape's text, appended
        // to add. Enumerates nested shapes (GroupItems), table cells and SmartArt nodes;
        // per-shape failures are skipped rather than aborting the batch.
        public static void Shapes(dynamic shape, List<Func<object>> add)
        {
            int t = 0;
            try { t = shape.Type; } catch { }
            if (t == 4) return; // comment shape
            // Groups are recursed into, and the group shape itself contributes no getter.
            if (t == 6) { foreach (dynamic it in shape.GroupItems) Shapes(it, add); return; }
            try
            {
                if ((int)shape.HasTable != 0)
                {
                    dynamic tbl = shape.Table;
                    int rows = tbl.Rows.Count, cols = tbl.Columns.Count;
                    for (int r = 1; r <= rows; r++)
                        for (int c = 1; c <= cols; c++)
                        {
                            dynamic cell = tbl.Cell(r, c);
                            // The lambda captures the cell, so the text range is fetched only when
                            // the getter runs.
                            add.Add(() => cell.Shape.TextFrame2.TextRange);
                        }
                    return;
                }
            }
            catch { }
            try
            {
                if ((int)shape.HasSmartArt != 0)
                {
                    dynamic nodes = shape.SmartArt.AllNodes;
                    int n = nodes.Count;
                    for (int i = 1; i <= n; i++)
                    {
                        dynamic node = nodes.Item(i);
                        add.Add(() => node.TextFrame2.TextRange);
                    }
                    return;
                }
            }
            catch { }
            try
            {
                bool hasFrame = true;
                // If HasTextFrame cannot be read, a frame is assumed and the HasText check
                // decides.
                try { hasFrame = (int)shape.HasTextFrame != 0; } catch { }
                if (hasFrame)
                {
                    if ((int)shape.TextFrame2.HasText != 0) add.Add(() => shape.TextFrame2.TextRange);
                }
            }
            catch { }
        }
    }
}
