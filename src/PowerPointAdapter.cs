/*
 * Gathers PowerPoint text ranges for a chosen scope, converts each one through Text2 under a
 * single undo entry, and records the edits in a Snapshot so Restore can undo them later. Ranges
 * are stored as deferred Func<object> getters. Convert fills them from the current selection when
 * scope is "selection" and the selection type is recognised. Otherwise it takes every slide, and
 * for "presentation+masters" also each design's master and custom layouts. Slide adds a slide's
 * shapes plus its notes body text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UzTranslit.Office
{
    // PowerPoint'da ikkita matn sathi:
    //   - dokument satri: slayt shape'lari (+ guruhlangan shape'lar)
    //   - notes (izoh) satri: NotesPage shape'lari
    internal static class PowerPointAdapter
    {
        /// <summary>
        /// These match PowerPoint's PpSelectionType values. Type 0 (nothing selected, or the read
        /// failed) matches none of them.
        /// </summary>
        const int ppSelectionSlides = 1, ppSelectionShapes = 2, ppSelectionText = 3;

        public static Stats Convert(dynamic app, Mode mode, string scope, Snapshot snap)
        {
            if (app.Presentations.Count == 0) throw new UserMessage("msg.no_document");
            Stats st = new Stats();
            Stopwatch sw = Stopwatch.StartNew();
            dynamic pres = Presentation(app);
            snap.Doc = pres.FullName;

            List<Func<object>> ranges = new List<Func<object>>();
            bool done = false;
            if (scope == "selection")
            {
                dynamic sel = null;
                int type = 0;
                // If the active window or its selection cannot be read, type stays 0 and done
                // stays false, so the whole presentation is converted instead.
                try
                {
                    sel = app.ActiveWindow.Selection;
                    type = sel.Type;
                }
                catch { }
                if (type == ppSelectionText)
                {
                    // The text range is read once here and captured by the closure, so later calls
                    // return this same object.
                    dynamic tr = sel.TextRange2;
                    ranges.Add(() => tr);
                    done = true;
                }
                else if (type == ppSelectionShapes)
                {
                    foreach (dynamic s in sel.ShapeRange) Text2.Shapes(s, ranges);
                    done = true;
                }
                else if (type == ppSelectionSlides)
                {
                    foreach (dynamic sl in sel.SlideRange) Slide(sl, ranges);
                    done = true;
                }
            }
            // Reached when scope is not "selection" or the selection type was not recognised.
            if (!done)
            {
                foreach (dynamic sl in pres.Slides) Slide(sl, ranges);
                if (scope == "presentation+masters")
                {
                    foreach (dynamic design in pres.Designs)
                    {
                        dynamic master = design.SlideMaster;
                        foreach (dynamic s in master.Shapes) Text2.Shapes(s, ranges);
                        foreach (dynamic layout in master.CustomLayouts)
                            foreach (dynamic s in layout.Shapes) Text2.Shapes(s, ranges);
                    }
                }
            }

            // Asks PowerPoint to start a new undo entry before any edits; if that call fails, the
            // error is ignored and conversion still runs.
            try { app.StartNewUndoEntry(); } catch { }

            // A failing range does not stop the loop: it adds one to Skipped, and Error keeps only
            // the last failure's message.
            foreach (Func<object> r in ranges)
            {
                try
                {
                    TextEdits te = Text2.Convert(r, mode, st);
                    // Only ranges that were actually changed go into the snapshot, so Restore
                    // touches nothing else.
                    if (te.Edits.Count > 0) snap.Texts.Add(te);
                }
                catch (Exception ex)
                {
                    st.Skipped++;
                    st.Error = ex.Message;
                }
            }
            // Stories counts every collected range, including skipped and unchanged ones.
            st.Stories = ranges.Count;
            st.Ms = sw.ElapsedMilliseconds;
            return st;
        }

        public static dynamic Presentation(dynamic app)
        {
            try { return app.ActivePresentation; }
            catch
            {
                dynamic p = app.Presentations;
                // With no active presentation, the last item by index Count is used, because the
                // collection starts at 1.
                return p[(int)p.Count]; // COM kollektsiya 1-indekslangan
            }
        }

        public static int[] Restore(Snapshot snap)
        {
            int restored = 0, failed = 0;
            foreach (TextEdits te in snap.Texts)
            {
                // rv[0] is the restored count and rv[1] the failed count for one text; both are
                // summed across all texts.
                int[] rv = Text2.Restore(te);
                restored += rv[0]; failed += rv[1];
            }
            return new[] { restored, failed };
        }

        static void Slide(dynamic slide, List<Func<object>> ranges)
        {
            foreach (dynamic s in slide.Shapes) Text2.Shapes(s, ranges);
            bool np = true;
            // If HasNotesPage cannot be read, the slide is assumed to have notes, and any later
            // error while walking them is swallowed.
            try { np = (int)slide.HasNotesPage != 0; } catch { }
            try
            {
                if (np)
                    foreach (dynamic s in slide.NotesPage.Shapes)
                    {
                        // Keeps only placeholders of type 2 (PowerPoint's body placeholder, which
                        // holds the notes text). Shapes that are not placeholders throw here and
                        // are skipped.
                        try { if ((int)s.PlaceholderFormat.Type != 2) continue; } catch { continue; }
                        Text2.Shapes(s, ranges);
                    }
            }
            catch { }
        }
    }
}
