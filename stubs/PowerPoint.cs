// Stand-in for PowerPoint's object model: the application, presentations, slides with text
// boxes and notes pages, the slide master, and the window's selection of slides, shapes or
// text. Not PowerPoint: it holds presentations in memory and answers only what the add-in calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OfficeStubs
{
    public class PowerPointApplication : OfficeApp
    {
        public PowerPointApplication(int lcid) : base(lcid) { }
        public override string Name { get { return "Microsoft PowerPoint"; } }
        public Presentations Presentations { get; } = new Presentations();
        public Presentation ActivePresentation { get { return Presentations[Presentations.Count]; } }
        public Window ActiveWindow { get; } = new Window();

        public override void Load(string path) { Presentations.Open(path); }

        // select slide N, select shape S N, select text S N
        public override void Select(string[] words)
        {
            Slide slide = ActivePresentation.Slides[int.Parse(words[1]) - 1];
            var sel = ActiveWindow.Selection = new PptSelection();
            if (words[0] == "slide") { sel.Type = 1; sel.SlideRange = new List<Slide> { slide }; return; }
            Shape shape = slide.Shapes[int.Parse(words[2]) - 1];
            sel.Type = words[0] == "shape" ? 2 : 3;
            sel.ShapeRange = new List<Shape> { shape };
            // Shape and text selections both take the shape's whole text as TextRange2; in
            // PowerPoint a text selection's TextRange2 holds only the selected characters.
            sel.TextRange2 = shape.TextFrame2.TextRange;
        }

        public override string Dump()
        {
            Presentation p = ActivePresentation;
            return string.Join("\n---\n", p.Slides.Select(s => string.Join("\n",
                       s.Shapes.Select(x => x.TextFrame2.Body.ToString())
                        .Concat(s.NotesPage.Shapes.Where(n => n.TextFrame2.HasText != 0).Select(n => "notes: " + n.TextFrame2.Body)))))
                 + string.Concat(p.Designs[0].SlideMaster.Shapes.Select(x => "\nmaster: " + x.TextFrame2.Body));
        }
    }

    public class Presentations
    {
        readonly List<Presentation> list = new List<Presentation>();
        public int Count { get { return list.Count; } }
        public Presentation this[int i] { get { return list[i - 1]; } }

        /// <summary>--- starts a slide; notes: and master: lines; every other line a text box.</summary>
        public Presentation Open(string path)
        {
            var p = new Presentation { FullName = Path.GetFullPath(path) };
            p.Slides.Add(new Slide());
            foreach (string line in File.ReadAllLines(path))
            {
                Slide s = p.Slides.Last();
                if (line == "---") p.Slides.Add(new Slide());
                else if (line.StartsWith("notes: ")) s.NotesPage.Shapes[0].TextFrame2.Body = new TextBody(line.Substring(7));
                else if (line.StartsWith("master: ")) p.Designs[0].SlideMaster.Shapes.Add(new Shape(line.Substring(8)));
                else s.Shapes.Add(new Shape(line));
            }
            list.Add(p);
            return p;
        }
    }

    public class Presentation
    {
        public string FullName { get; set; }
        /// <summary>
        /// Slides, Designs and the Shapes lists here are 0-based lists, while PowerPoint's
        /// collections count from 1.
        /// </summary>
        public List<Slide> Slides { get; } = new List<Slide>();
        public List<Design> Designs { get; } = new List<Design> { new Design() };
    }

    public class Design { public Master SlideMaster { get; } = new Master(); }

    public class Master
    {
        public List<Shape> Shapes { get; } = new List<Shape>();
        public List<Master> CustomLayouts { get; } = new List<Master>();
    }

    public class Slide
    {
        public List<Shape> Shapes { get; } = new List<Shape>();
        public NotesPage NotesPage { get; } = new NotesPage();
    }

    /// <summary>Its body placeholder (type 2) holds the notes.</summary>
    public class NotesPage
    {
        public List<Shape> Shapes { get; } = new List<Shape> { new Shape("") { PlaceholderFormat = new PlaceholderFormat { Type = 2 } } };
    }

    public class Window { public PptSelection Selection { get; set; } = new PptSelection(); }

    public class PptSelection
    {
        public int Type { get; set; }
        public List<Slide> SlideRange { get; set; }
        public List<Shape> ShapeRange { get; set; }
        public TextRange2 TextRange2 { get; set; }
    }
}
