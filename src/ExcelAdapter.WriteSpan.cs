using System;
using System.Collections.Generic;

namespace UzTranslit.Office {
    /// <summary>
    /// Excel-side editing. Transliterated strings are written with one range write per
    /// contiguous span, and each span is recorded in the snapshot. A cell that Excel did not
    /// store as the exact string written is rewritten with Excel's textual-content marker ('),
    /// which Excel stores as plain text and does not display.
    /// </summary>
    internal static partial class ExcelAdapter
    {
        static bool Set(object o) { return o != null && !(o is DBNull); }

        static void WriteSpan(dynamic ws, int row, int col, List<string> old, List<string> vals, Stats st, Snapshot snap) {
            int a = vals.Count;
            var range = ws.Range[ws.Cells[row, col], ws.Cells[row, col + a - 1]];
            var mat = new object[1, a];
            for (int i = 0; i < a; i++) mat[0, i] = vals[i];
            // A one-cell range is given the string itself rather than a 1x1 array.
            range.Value2 = a == 1 ? (object)vals[0] : mat;
            // The verification reads Value2 again after the write, so it sees what Excel stored,
            // not what was sent.
            st.Prefixed += FixParsed(ws, row, col, range.Value2, vals);
            // The span is recorded after the write and the fix-up, keeping the written strings as
            // New for undo.
            snap.Spans.Add(new SpanEdit {
                Sheet = ws, Row = row, Col = col, Old = old.ToArray(), New = vals.ToArray()
            });
            st.Edits += a;
        }

        // Write-back verification: every written cell whose read-back value is not the exact
        // string written is rewritten with a leading apostrophe so Excel keeps it as text.
        static int FixParsed(dynamic ws, int row, int col, object back, IList<string> vals) {
            int n = 0;
            for (int i = 0; i < vals.Count; i++) {
                // A multi-cell Value2 read comes back as a 1-based 2D array, hence [1, i + 1]; a
                // single cell comes back as a scalar.
                object cell = back is object[,] ? ((object[,])back)[1, i + 1] : back;
                if (vals[i] == null) continue;
                if (cell is string && (string)cell == vals[i]) continue;
                // The apostrophe is not part of the cell's value, so the stored text equals
                // vals[i].
                ws.Cells[row, col + i].Value2 = "'" + vals[i];
                n++;
            }
            return n;
        }
    }
}
