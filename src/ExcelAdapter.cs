/*
 * Converts the text of the active Excel workbook with Native.Convert and records what changed in a
 * Snapshot for undo. Convert picks the scope: a selection is handled either as cell ranges or as
 * shapes, while a sheet or a whole workbook goes through Sheet. Sheet runs Cells on the used
 * range, then shape text through Text2, then Threaded. Screen updating and calculation mode are
 * saved before the work and put back in a finally block, even if conversion throws. Counters
 * collect in one Stats, which ends with the elapsed milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UzTranslit.Office
{
    /// <summary>
    /// Excel tarjimoni. Excel IIM obyektlari dinamik IDispatch orqali chaqiriladi.
    /// </summary>
    static partial class ExcelAdapter
    {
        public static Stats Convert(object app, Mode mode, string scope, Snapshot snap)
        {
            dynamic xl = app;
            // With no workbook open there is nothing to convert, so the user gets a message key
            // instead of an error from ActiveWorkbook.
            if (xl.Workbooks.Count == 0) throw new UserMessage("msg.no_document");

            Stats      stats = new Stats();
            Stopwatch  timer = Stopwatch.StartNew();

            dynamic doc = xl.ActiveWorkbook;
            // This is set before any edits, so every recorded change belongs to this document.
            snap.Doc = (string)doc.FullName;              // sessiyani shu fayl bilan bog'laymiz

            bool screen = true;
            object savedCalc = null;
            // Each setting is read before it is changed. A failed read leaves screen as true and
            // savedCalc as null.
            try { screen = (bool)xl.ScreenUpdating; xl.ScreenUpdating = false; } catch { }
            try { savedCalc = xl.Calculation; xl.Calculation = -4135; } catch { }   // xlCalculationManual
            try
            {
                if (scope == "selection")
                {
                    dynamic sel = xl.Selection;
                    bool range = false;
                    // A selection that exposes Areas is a cell range. Otherwise Areas throws or is
                    // null, and the selection is treated as shapes.
                    try { range = sel.Areas != null; } catch { }
                    if (range) Cells(xl, sel, mode, stats, snap);
                    else
                    {
                        var getters = new List<Func<object>>();
                        foreach (dynamic shape in sel.ShapeRange) Text2.Shapes(shape, getters);
                        foreach (Func<object> get in getters) Keep(snap, Text2.Convert(get, mode, stats));
                    }
                }
                else
                {
                    var sheets = new List<object>();
                    // Any scope other than "selection" or "workbook" converts only the active
                    // sheet.
                    if (scope == "workbook")
                        foreach (dynamic ws in doc.Worksheets) sheets.Add(ws);
                    else
                        sheets.Add(xl.ActiveSheet);
                    foreach (dynamic ws in sheets) Sheet(xl, ws, mode, stats, snap);
                }
            }
            finally
            {
                // A null savedCalc means the mode was never read, so it is left as it is.
                if (savedCalc != null) { try { xl.Calculation = savedCalc; } catch { } }
                try { xl.ScreenUpdating = screen; } catch { }
            }

            stats.Ms = timer.ElapsedMilliseconds;
            return stats;
        }

        // A shape's text edits are kept for undo only when there are any.
        private static void Keep(Snapshot snap, TextEdits te)
        {
            if (te.Edits.Count > 0) snap.Texts.Add(te);
        }

        /// <summary>
        /// Converts the text cells of a range area by area; changed neighbours in a row are
        /// written as one span, formulas are left alone and rich text goes run by run.
        /// </summary>
        private static void Cells(dynamic xl, dynamic range, Mode mode, Stats st, Snapshot snap)
        {
            foreach (dynamic area in range.Areas)
            {
                object v = area.Value2;                  // bir marta o'qiymiz
                object[,] grid = v as object[,];
                // A single-cell area returns a scalar instead of an object[,], so it is treated as
                // a 1×1 grid holding v.
                int rows = grid == null ? 1 : grid.GetLength(0), cols = grid == null ? 1 : grid.GetLength(1);
                dynamic ws = area.Worksheet;
                int row0 = area.Row, col0 = area.Column;
                for (int r = 1; r <= rows; r++)
                {
                    var olds = new List<string>();
                    var news = new List<string>();
                    int first = 0;
                    // The extra pass c = cols + 1 yields null text, which never counts as changed,
                    // so a span still pending at the row's end gets written.
                    for (int c = 1; c <= cols + 1; c++)
                    {
                        string text = c > cols ? null : (grid == null ? v : grid[r, c]) as string;
                        string neu = string.IsNullOrEmpty(text) ? text : Native.Convert(text, mode.To, mode.Alphabet);
                        bool part = neu != text;
                        // The cell object is fetched only for changed text. Short-circuiting keeps
                        // cell.Font from being read when cell is null.
                        dynamic cell = part ? ws.Cells[row0 + r - 1, col0 + c - 1] : null;
                        // Formula cells are counted but not written, and they break the current
                        // span.
                        if (part && (bool)cell.HasFormula) { st.Formulas++; part = false; }
                        bool rich = part && !Uniform(cell.Font);
                        if (part && !rich)
                        {
                            // Example: changed A1 and B1 followed by an unchanged C1 give first =
                            // A's column, and one span of two values is written when C is reached.
                            if (olds.Count == 0) first = col0 + c - 1;
                            olds.Add(text);
                            news.Add(neu);
                            continue;
                        }
                        if (olds.Count > 0) WriteSpan(ws, row0 + r - 1, first, olds, news, st, snap);
                        olds = new List<string>();
                        news = new List<string>();
                        // Rich text cells are handled one at a time. The getter re-reads the
                        // cell's current value when called.
                        if (rich) Rich(cell, (Func<string>)(() => cell.Value2 as string), text, mode, st, snap);
                    }
                }
            }
        }

        // One worksheet: its used range, the text of its shapes and its threaded comments.
        private static void Sheet(dynamic xl, dynamic ws, Mode mode, Stats st, Snapshot snap)
        {
            Cells(xl, ws.UsedRange, mode, st, snap);
            var getters = new List<Func<object>>();
            foreach (dynamic shape in ws.Shapes) Text2.Shapes(shape, getters);
            foreach (Func<object> get in getters) Keep(snap, Text2.Convert(get, mode, st));
            Threaded(ws, mode, st, snap);
        }
    }
}
