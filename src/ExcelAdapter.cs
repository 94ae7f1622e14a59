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
            if (xl.Workbooks.Count == 0) throw new UserMessage("msg.no_document");

            Stats      stats = new Stats();
            Stopwatch  timer = Stopwatch.StartNew();

            dynamic doc = xl.ActiveWorkbook;
            // The document is recorded before any change, so the snapshot names the workbook even
            // if conversion fails partway.
            snap.Doc = (string)doc.FullName;              // sessiyani shu fayl bilan bog'laymiz

            bool screen = true;
            object savedCalc = null;
            try { screen = (bool)xl.ScreenUpdating; xl.ScreenUpdating = false; } catch { }
            // Calculation is switched to manual so cell edits do not trigger a recalculation each
            // time; the previous mode is stored so finally can put it back, and if reading fails
            // savedCalc stays null and nothing is restored.
            try { savedCalc = xl.Calculation; xl.Calculation = -4135; } catch { }   // xlCalculationManual
            try
            {
                if (scope == "selection")
                {
                    dynamic sel = xl.Selection;
                    bool range = false;
                    // A cell selection exposes Areas; for drawn shapes reading it throws or gives
                    // null, so the catch leaves range false and the shape branch runs.
                    try { range = sel.Areas != null; } catch { }
                    if (range) Cells(xl, sel, mode, stats, snap);
                    else
                    {
                        // All shape text getters are collected first, then converted and kept in
                        // the snapshot one by one.
                        var getters = new List<Func<object>>();
                        foreach (dynamic shape in sel.ShapeRange) Text2.Shapes(shape, getters);
                        foreach (Func<object> get in getters) Keep(snap, Text2.Convert(get, mode, stats));
                    }
                }
                else
                {
                    var sheets = new List<object>();
                    if (scope == "workbook")
                        foreach (dynamic ws in doc.Worksheets) sheets.Add(ws);
                    else
                        sheets.Add(xl.ActiveSheet);
                    foreach (dynamic ws in sheets) Sheet(xl, ws, mode, stats, snap);
                }
            }
            finally
            {
                // Both settings are restored even when conversion throws, and restore errors are
                // swallowed so they never hide the original exception.
                if (savedCalc != null) { try { xl.Calculation = savedCalc; } catch { } }
                try { xl.ScreenUpdating = screen; } catch { }
            }

            stats.Ms = timer.ElapsedMilliseconds;
            return stats;
        }
    }
}
