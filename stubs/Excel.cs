// Stand-in for Excel's object model: the application, workbooks, worksheets, cells holding
// text (with bold runs), numbers or formulas, Value2 read and written as Excel does, fonts,
// threaded comments with replies, text boxes, and the selection of cells or of a shape.
// Not Excel: it evaluates nothing but a quoted text formula, ="...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OfficeStubs
{
    public class ExcelApplication : OfficeApp
    {
        public ExcelApplication(int lcid) : base(lcid) { }
        public override string Name { get { return "Microsoft Excel"; } }
        public Workbooks Workbooks { get; } = new Workbooks();
        public Workbook ActiveWorkbook { get { return Workbooks.Last(); } }
        /// <summary>
        /// ActiveSheet here is always the first worksheet of the active workbook, while Excel's is
        /// whichever sheet the user has activated.
        /// </summary>
        public Worksheet ActiveSheet { get { return ActiveWorkbook.Worksheets[0]; } }
        public object Selection { get; set; }

        public override void Load(string path) { Workbooks.Open(path); Selection = ActiveSheet.Cells[1, 1]; }

        // select A1, select A1:C3, select shape N
        public override void Select(string[] words)
        {
            if (words[0] == "shape") { Selection = new ShapeSelection(ActiveSheet.Shapes[int.Parse(words[1]) - 1]); return; }
            string[] ends = words[0].Split(':');
            Selection = ActiveSheet.Range[ActiveSheet.At(ends[0]), ActiveSheet.At(ends[ends.Length - 1])];
        }

        public override string Dump() { return string.Join("\n", ActiveWorkbook.Worksheets.Select(ws => ws.Dump())); }
    }

    public class Workbooks : List<Workbook>
    {
        /// <summary>A row a line, cells separated by tabs; --- NAME starts a sheet.</summary>
        public Workbook Open(string path)
        {
            var wb = new Workbook { FullName = Path.GetFullPath(path) };
            Worksheet ws = null;
            int row = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("--- ") || ws == null)
                {
                    ws = new Worksheet { Name = line.StartsWith("--- ") ? line.Substring(4) : "Sheet1" };
                    wb.Worksheets.Add(ws);
                    row = 0;
                    if (line.StartsWith("--- ")) continue;
                }
                if (line.StartsWith("comment: "))
                {
                    string[] parts = line.Substring(9).Split('|').Select(p => p.Trim()).ToArray();
                    ws.CommentsThreaded.Add(new CommentThreaded(parts[0], parts.Skip(1)));
                }
                else if (line.StartsWith("shape: ")) ws.Shapes.Add(new Shape(line.Substring(7)));
                else
                {
                    row++;
                    string[] cells = line.Split('\t');
                    for (int c = 0; c < cells.Length; c++)
                    {
                        if (cells[c].Length == 0) continue;
                        var marked = new TextBody(cells[c]);
                        XlCell cell = ws.Cell(row, c + 1);
                        cell.Store(marked.Text);
                        if (cell.Text != null && cell.Text.Text == marked.Text) cell.Text = marked;
                    }
                }
            }
            Add(wb);
            return wb;
        }
    }

    public class Workbook
    {
        public string FullName { get; set; }
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();
    }

    public class Worksheet
    {
        readonly Dictionary<Tuple<int, int>, XlCell> cells = new Dictionary<Tuple<int, int>, XlCell>();
        public string Name;
        public List<Shape> Shapes { get; } = new List<Shape>();
        public List<CommentThreaded> CommentsThreaded { get; } = new List<CommentThreaded>();
        public CellIndex Cells { get { return new CellIndex(this); } }
        public RangeIndex Range { get { return new RangeIndex(); } }

        internal XlCell Cell(int row, int col)
        {
            XlCell c;
            var key = Tuple.Create(row, col);
            if (!cells.TryGetValue(key, out c)) cells[key] = c = new XlCell();
            return c;
        }

        IEnumerable<Tuple<int, int>> Used { get { return cells.Where(c => !c.Value.Empty).Select(c => c.Key); } }

        public XlRange UsedRange
        {
            get
            {
                if (!Used.Any()) return new XlRange(this, 1, 1, 1, 1);
                return new XlRange(this, Used.Min(k => k.Item1), Used.Min(k => k.Item2), Used.Max(k => k.Item1), Used.Max(k => k.Item2));
            }
        }

        // A1 notation
        internal XlRange At(string a1)
        {
            int col = 0, i = 0;
            for (; char.IsLetter(a1[i]); i++) col = col * 26 + char.ToUpperInvariant(a1[i]) - 'A' + 1;
            return Cells[int.Parse(a1.Substring(i)), col];
        }

        public string Dump()
        {
            var lines = new List<string> { "--- " + Name };
            int rows = Used.Any() ? Used.Max(k => k.Item1) : 0, cols = Used.Any() ? Used.Max(k => k.Item2) : 0;
            for (int r = 1; r <= rows; r++)
                lines.Add(string.Join("\t", Enumerable.Range(1, cols).Select(c => Cell(r, c).ToString())).TrimEnd('\t'));
            lines.AddRange(CommentsThreaded.Select(t => "comment: " + string.Join(" | ", new[] { t }.Concat(t.Replies).Select(x => x.Text()))));
            lines.AddRange(Shapes.Select(s => "shape: " + s.TextFrame2.Body));
            return string.Join("\n", lines);
        }

        public class CellIndex
        {
            readonly Worksheet ws;
            public CellIndex(Worksheet ws) { this.ws = ws; }
            public XlRange this[int row, int col] { get { return new XlRange(ws, row, col, row, col); } }
        }

        public class RangeIndex
        {
            /// <summary>
            /// The corners are the first cell of a and the last cell of b, with no reordering, so a
            /// b above or left of a gives an inverted range; Excel's Range[a, b] spans the
            /// rectangle of both in either order.
            /// </summary>
            public XlRange this[XlRange a, XlRange b] { get { return new XlRange(a.Worksheet, a.Row, a.Column, b.Row2, b.Col2); } }
        }
    }

    /// <summary>One cell: a text with bold runs, a number, or a formula.</summary>
    public class XlCell
    {
        public TextBody Text;
        public object Number;
        public string Formula;

        public bool Empty { get { return Text == null && Number == null && Formula == null; } }

        public object Value
        {
            get
            {
                // Any other formula reads as null here, where Excel gives its computed result.
                if (Formula != null)
                    return Formula.Length > 3 && Formula.StartsWith("=\"") && Formula.EndsWith("\"")
                        ? Formula.Substring(2, Formula.Length - 3).Replace("\"\"", "\"") : null;
                return Text != null ? Text.Text : Number;
            }
        }

        static bool Numeric(string s)
        {
            double d;
            return s.Any(char.IsDigit) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>As Excel stores a value written to it: a string that reads as a number becomes
        /// a number, one that starts with ' stays text without it, one that starts with = is a
        /// formula. Text takes the formatting of the cell's first character.</summary>
        public void Store(object v)
        {
            bool bold = Text != null && Text.Bold.Count > 0 && Text.Bold[0];
            Text = null; Number = null; Formula = null;
            string s = v as string;
            // A value that is not a string is kept as given, so an int comes back an int; Excel
            // reads every number back through Value2 as a double.
            if (s == null) { Number = v; return; }
            if (s.StartsWith("=")) Formula = s;
            else if (Numeric(s)) Number = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            else
            {
                if (s.StartsWith("'")) s = s.Substring(1);
                Text = new TextBody("") { Text = s, Bold = Enumerable.Repeat(bold, s.Length).ToList() };
            }
        }

        public override string ToString()
        {
            if (Formula != null) return Formula;
            if (Text != null) return (Numeric(Text.Text) || Text.Text.StartsWith("=") ? "'" : "") + Text;
            return Number == null ? "" : Convert.ToString(Number, CultureInfo.InvariantCulture);
        }
    }

    public class XlRange
    {
        public XlRange(Worksheet ws, int r1, int c1, int r2, int c2) { Worksheet = ws; Row = r1; Column = c1; Row2 = r2; Col2 = c2; }
        public Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        internal int Row2, Col2;
        public List<XlRange> Areas { get { return new List<XlRange> { this }; } }
        public long CountLarge { get { return (long)(Row2 - Row + 1) * (Col2 - Column + 1); } }
        XlCell Cell { get { return Worksheet.Cell(Row, Column); } }
        /// <summary>
        /// Only the top-left cell is checked. Over several cells, Excel's HasFormula is true when
        /// all of them hold a formula, false when none do and null when they mix.
        /// </summary>
        public bool HasFormula { get { return Cell.Formula != null; } }

        public object Value2
        {
            get
            {
                if (CountLarge == 1) return Cell.Value;
                var grid = (object[,])Array.CreateInstance(typeof(object), new[] { Row2 - Row + 1, Col2 - Column + 1 }, new[] { 1, 1 });
                for (int r = Row; r <= Row2; r++)
                    for (int c = Column; c <= Col2; c++) grid[r - Row + 1, c - Column + 1] = Worksheet.Cell(r, c).Value;
                return grid;
            }
            set
            {
                var grid = value as object[,];
                for (int r = Row; r <= Row2; r++)
                    for (int c = Column; c <= Col2; c++)
                        Worksheet.Cell(r, c).Store(grid == null ? value
                            : grid[grid.GetLowerBound(0) + r - Row, grid.GetLowerBound(1) + c - Column]);
            }
        }

        /// <summary>
        /// Font reads only the top-left cell, and a cell holding a number or formula counts as not
        /// bold; Excel's Font.Bold over several cells is null when they differ.
        /// </summary>
        public Font Font { get { return Cell.Text != null ? new TextRange2(Cell.Text, 0, -1).Font : new Font(new bool[0]); } }
        public TextRange2.Chars Characters { get { return new TextRange2(Cell.Text ?? new TextBody(""), 0, -1).Characters; } }
    }

    public class ShapeSelection
    {
        public ShapeSelection(Shape shape) { ShapeRange = new List<Shape> { shape }; }
        public List<Shape> ShapeRange { get; }
    }

    public class CommentThreaded
    {
        string text;
        public CommentThreaded(string text, IEnumerable<string> replies)
        {
            this.text = text;
            Replies = replies.Select(r => new CommentThreaded(r, new string[0])).ToList();
        }
        public List<CommentThreaded> Replies { get; }
        public string Text(string value = null) { if (value != null) text = value; return text; }
    }
}
