/*
 * Converts the text of the active Word document, or of the current selection, through Main or
 * PerRun and returns the Stats they fill in. Convert first throws a UserMessage when no document
 * is open, the document is protected, or the target range already holds revisions. It then
 * collects the story ranges to process, opens a custom undo record, and turns off screen updating,
 * pagination and as-you-type checks. Each setting is saved beforehand and restored in a finally
 * block, and on failure the counted edits are undone before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UzTranslit.Office
{
    /// <summary>
    /// Word adapter. Works with both late- and early-bound objects, hence everything via dynamic.
    /// </summary>
    static partial class WordAdapter
    {
        public static Stats Convert(dynamic app, Mode mode, bool wholeDocument, string undoLabel, bool fast)
        {
            if (app.Documents.Count == 0) throw new UserMessage("msg.no_document");
            dynamic doc = app.ActiveDocument;
            if (doc.ProtectionType != wdNoProtection) throw new UserMessage("msg.protected");
            dynamic sel = app.Selection;
            // An empty selection (Start equal to End) is treated as a request for the whole
            // document.
            bool whole = wholeDocument || sel.Start == sel.End;
            bool tracked = whole ? doc.Revisions.Count > 0 : sel.Range.Revisions.Count > 0;
            if (tracked) throw new UserMessage("msg.tracked");
            // The fast path is taken only when the caller asks for it and revision tracking is off
            // in the document.
            bool fastPath = fast && !((bool) doc.TrackRevisions);

            Stats st = new Stats();
            Stopwatch sw = Stopwatch.StartNew();

            // Story ranges (main body, footnotes, comments, headers/footers, text boxes, ...)
            List<object> stories = new List<object>();
            if (whole) {
                foreach (object sr in doc.StoryRanges) {
                    dynamic cur = sr;
                    // Each StoryRanges entry heads a chain of same-type stories, such as one
                    // header per section, which is walked through NextStoryRange until it returns
                    // null.
                    while (cur != null) {
                        stories.Add(cur);
                        cur = cur.NextStoryRange;
                    }
                }
                // Shapes in the header of the first section that have their own text frame.
                try {
                    // Word collections are 1-based, so this reads the first header of the first
                    // section; a failure here skips the shapes instead of aborting.
                    foreach (dynamic sh in doc.Sections[1].Headers[1].Shapes) {
                        try { if (sh.TextFrame.HasText != 0) stories.Add(sh.TextFrame.TextRange); }
                        catch { }
                    }
                }
                catch { }
            } else {
                stories.Add(sel.Range);
            }

            bool undo = false;
            bool screen = true;
            dynamic undoRec = null;

            // If UndoRecord is unavailable, undo stays false and no custom record is ended later.
            try {
                undoRec = app.UndoRecord;
                undoRec.StartCustomRecord(undoLabel);
                undo = true;
            } catch { undo = false; }

            try {
                screen = (bool) app.ScreenUpdating;
                app.ScreenUpdating = false;
            } catch { }

            // Pagination and spell/grammar checking off while we convert (re-checks are expensive).
            dynamic opts = app.Options;
            bool pag = true, spell = true, gram = true, smart = true;
            try {
                pag = (bool) opts.Pagination;
                spell = (bool) opts.CheckSpellingAsYouType;
                gram = (bool) opts.CheckGrammarAsYouType;
                smart = (bool) opts.SmartCutPaste;
            } catch { }
            try {
                opts.Pagination = false;
                opts.CheckSpellingAsYouType = false;
                opts.CheckGrammarAsYouType = false;
            } catch { }
            if (fastPath) { try { opts.SmartCutPaste = false; } catch { } }
            // Show hidden bookmarks; restored afterwards.
            dynamic bms = doc.Bookmarks;
            bool shHidden = (bool) bms.ShowHidden;
            bms.ShowHidden = true;

            try {
                foreach (dynamic r in stories) {
                    st.Stories++;
                    int start = (int) r.Start, end = (int) r.End;
                    // Only the main text story takes the Main path, and only when fastPath is set.
                    if (fastPath && (int) r.StoryType == wdMainTextStory) {
                        // The end of the whole document content is passed along with the story's
                        // own start and end.
                        Main(r, start, end, (int) doc.Content.End, mode, st);
                    }
                    else {
                        PerRun(r, start, end, mode, st);
                    }
                }
            } catch {
                // The record is closed before undoing. With it, one Undo step reverts the whole
                // batch; without it, each edit is undone separately, e.g. 3 edits plus 2 XML
                // inserts give Undo(5).
                bool hadUndo = undo;
                // Clearing undo here keeps the finally block from ending the record a second time.
                if (undo) { try { undoRec.EndCustomRecord(); } catch { } undo = false; }
                if (st.Edits + st.XmlInserts > 0) { try { doc.Undo(hadUndo ? 1 : st.Edits + st.XmlInserts); } catch { } }
                throw;
            } finally {
                try { bms.ShowHidden = shHidden; } catch { }
                if (undo) { try { undoRec.EndCustomRecord(); } catch { } }
                try {
                    opts.Pagination = pag;
                    opts.CheckSpellingAsYouType = spell;
                    opts.CheckGrammarAsYouType = gram;
                } catch { }
                if (fastPath) { try { opts.SmartCutPaste = smart; } catch { } }
                try { app.ScreenUpdating = screen; } catch { }
            }
            // The time is measured from just after the checks, so it includes setup and restoring
            // the settings.
            st.Ms = sw.ElapsedMilliseconds;
            return st;
        }
    }
}
