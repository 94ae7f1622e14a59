// Stand-in for Word's object model: the application, its documents, one main text story with
// bold runs, ranges, the selection, bookmarks, and WordOpenXML/InsertXML over a flat package.
// Not Word: it holds one document in memory and answers only what the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace OfficeStubs
{
    public class WordApplication : OfficeApp
    {
        public WordApplication(int lcid) : base(lcid) { }
        public override string Name { get { return "Microsoft Word"; } }
        public Documents Documents { get; } = new Documents();
        public Document ActiveDocument { get { return Documents.Last(); } }
        public WordSelection Selection { get; } = new WordSelection();
        public object Options { get; } = new object();

        public override void Load(string path) { Documents.Open(path); Selection.Doc = ActiveDocument; }

        // select FROM TO
        public override void Select(string[] words)
        {
            Selection.Start = int.Parse(words[0]);
            Selection.End = int.Parse(words[1]);
        }

        public override string Dump() { return ActiveDocument.Dump(); }
    }

    public class Documents : List<Document>
    {
        /// <summary>One paragraph a line; a line "--- protected" protects the document.</summary>
        public Document Open(string path)
        {
            var doc = new Document { FullName = Path.GetFullPath(path) };
            foreach (string line in File.ReadAllLines(path))
            {
                if (line == "--- protected") { doc.ProtectionType = 3; continue; }
                var para = new TextBody(line);
                doc.Body.Text += para.Text + "\r";
                doc.Body.Bold.AddRange(para.Bold);
                doc.Body.Bold.Add(false);
            }
            if (doc.Body.Text.Length == 0) doc.Body.Replace(0, 0, "\r");
            Add(doc);
            return doc;
        }
    }

    public class Document
    {
        public string FullName;
        public readonly TextBody Body = new TextBody("");
        public int ProtectionType { get; set; } = -1;
        public Revisions Revisions { get; } = new Revisions();
        public bool TrackRevisions { get; set; }
        public Bookmarks Bookmarks { get; } = new Bookmarks();
        public WordRange Content { get { return new WordRange(this, 0, Body.Text.Length); } }
        /// <summary>
        /// Only the main story exists here: StoryRanges holds just Content and NextStoryRange is
        /// always null, while Word's also list the headers, footers, footnotes and other stories a
        /// document has.
        /// </summary>
        public List<WordRange> StoryRanges { get { return new List<WordRange> { Content }; } }

        /// <summary>Each paragraph as [start, end), its mark included.</summary>
        internal List<int[]> ParagraphSpans()
        {
            var list = new List<int[]>();
            for (int a = 0, b; a < Body.Text.Length; a = b)
            {
                b = Body.Text.IndexOf('\r', a);
                b = b < 0 ? Body.Text.Length : b + 1;
                list.Add(new[] { a, b });
            }
            return list;
        }

        public string Dump()
        {
            return string.Join("\n", ParagraphSpans().Select(p =>
                Marked.Write(Body.Text.Substring(p[0], p[1] - p[0]).TrimEnd('\r'), Body.Bold.GetRange(p[0], p[1] - p[0]))));
        }
    }

    public class Revisions { public int Count { get; set; } }

    public class Bookmark { public int Start { get; set; } public int End { get; set; } }

    /// <summary>
    /// ShowHidden is stored but changes nothing listed here; in Word, hidden bookmarks are in the
    /// collection only while it is true.
    /// </summary>
    public class Bookmarks : List<Bookmark> { public bool ShowHidden { get; set; } }

    public class WordSelection
    {
        internal Document Doc;
        public int Start { get; set; }
        public int End { get; set; }
        public WordRange Range { get { return new WordRange(Doc, Start, End); } }
    }

    public class Paragraph { public WordRange Range { get; set; } }

    public class WordRange
    {
        const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        const string Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
        readonly Document doc;

        public WordRange(Document doc, int start, int end) { this.doc = doc; SetRange(start, end); }

        public int Start { get; private set; }
        public int End { get; private set; }
        public WordRange Duplicate { get { return new WordRange(doc, Start, End); } }
        public int StoryType { get { return 1; } }
        public WordRange NextStoryRange { get { return null; } }
        public Revisions Revisions { get { return doc.Revisions; } }
        public List<object> Fields { get; } = new List<object>();
        /// <summary>
        /// Only key 12 is answered, always false; any other key throws KeyNotFoundException, where
        /// Word's Information answers every type it defines.
        /// </summary>
        public Dictionary<int, bool> Information { get; } = new Dictionary<int, bool> { { 12, false } };
        public List<Bookmark> Bookmarks { get { return doc.Bookmarks.Where(b => b.Start >= Start && b.End <= End).ToList(); } }

        public void SetRange(int start, int end)
        {
            Start = Math.Max(0, Math.Min(start, doc.Body.Text.Length));
            End = Math.Max(Start, Math.Min(end, doc.Body.Text.Length));
        }

        public string Text
        {
            get { return doc.Body.Text.Substring(Start, End - Start); }
            set { doc.Body.Replace(Start, End - Start, value); End = Start + value.Length; }
        }

        // wdCharacterFormatting: the end moves to where the bold setting next changes.
        public int MoveEnd(int unit, int count)
        {
            int e = End;
            List<bool> bold = doc.Body.Bold;
            while (e < bold.Count && (e == End || bold[e] == bold[End])) e++;
            int moved = e - End;
            End = e;
            return moved;
        }

        public List<Paragraph> Paragraphs
        {
            get
            {
                return doc.ParagraphSpans().Where(p => p[1] > Start && (p[0] < End || p[0] == Start))
                    .Select(p => new Paragraph { Range = new WordRange(doc, p[0], p[1]) }).ToList();
            }
        }

        /// <summary>A flat package with one w:p a paragraph of the range.</summary>
        public string WordOpenXML
        {
            get
            {
                XNamespace w = W, pkg = Pkg;
                var body = new XElement(w + "body");
                string text = Text;
                if (text.EndsWith("\r")) text = text.Substring(0, text.Length - 1);
                int at = Start;
                foreach (string para in text.Split('\r'))
                {
                    var p = new XElement(w + "p");
                    for (int a = 0, b; a < para.Length; a = b)
                    {
                        bool bold = doc.Body.Bold[at + a];
                        for (b = a; b < para.Length && doc.Body.Bold[at + b] == bold; b++) { }
                        p.Add(new XElement(w + "r", bold ? new XElement(w + "rPr", new XElement(w + "b")) : null,
                            new XElement(w + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), para.Substring(a, b - a))));
                    }
                    body.Add(p);
                    at += para.Length + 1;
                }
                body.Add(new XElement(w + "sectPr"));
                return new XElement(pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg),
                    new XElement(pkg + "part", new XAttribute(pkg + "name", "/word/document.xml"),
                        new XElement(pkg + "xmlData", new XElement(w + "document", new XAttribute(XNamespace.Xmlns + "w", W), body))))
                    .ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>Replaces the range with the paragraphs of a flat package.</summary>
        public void InsertXML(string xml)
        {
            XElement body;
            try
            {
                body = XDocument.Parse(xml).Descendants((XNamespace)W + "body").First();
            }
            catch (Exception e) when (e is XmlException || e is InvalidOperationException)
            {
                throw new COMException("XML markup cannot be inserted in the specified location.", unchecked((int)0x800A17EC));
            }
            string text = null;
            var bold = new List<bool>();
            foreach (XElement p in body.Elements((XNamespace)W + "p"))
            {
                if (text == null) text = "";
                else { text += "\r"; bold.Add(false); }
                foreach (XElement r in p.Elements((XNamespace)W + "r"))
                {
                    bool b = r.Descendants((XNamespace)W + "b").Any();
                    string t = string.Concat(r.Elements((XNamespace)W + "t").Select(x => x.Value));
                    text += t;
                    bold.AddRange(Enumerable.Repeat(b, t.Length));
                }
            }
            text = text ?? "";
            doc.Body.Replace(Start, End - Start, text);
            doc.Body.Bold.RemoveRange(Start, text.Length);
            doc.Body.Bold.InsertRange(Start, bold);
            End = Start + text.Length;
        }
    }
}
