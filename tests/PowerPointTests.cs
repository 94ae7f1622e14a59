/*
 * Runs the add-in on a PowerPoint deck loaded from text, in which --- separates slides, notes: and
 * master: lines hold slide notes and master text, and asterisks mark a bold run. Tests cover the
 * ribbon button, the selection scopes, the scope that includes masters, and how undo treats a
 * paragraph edited after conversion.
 */
using NUnit.Framework;
using OfficeStubs;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    [TestFixture]
    public class PowerPointTests
    {
        const string Deck = "Салом\nnotes: Изоҳ\n---\nШаҳар *ва* қишлоқ\nДунё\nmaster: Сарлавҳа";
        PowerPointApplication ppt;
        Connect addin;

        [SetUp]
        public void Open()
        {
            ppt = new PowerPointApplication(1033);
            addin = Host.Load(ppt, Deck + "\n");
        }

        [Test]
        public void RibbonButtonConvertsThePresentationAndUndoRestoresIt()
        {
            addin.OnConvert(Host.Button("uztLatn", "latn"));
            // The button reaches slides and notes but leaves the master text in Cyrillic.
            Assert.AreEqual("Salom\nnotes: Izoh\n---\nShahar *va* qishloq\nDunyo\nmaster: Сарлавҳа", ppt.Dump());
            addin.OnUndo(Host.Button("uztUndo"));
            Assert.AreEqual(Deck, ppt.Dump());
            // The first undo consumed the stored step, so a second undo has nothing to restore.
            Assert.AreEqual("nothing", addin.UndoLast());
        }

        [Test]
        public void SelectionOfTextShapesOrSlides()
        {
            // By the expected dumps, the text selection reaches only Дунё and the shape selection
            // only Салом. The slide selection then adds the first slide's notes.
            ppt.Select(new[] { "text", "2", "2" });
            addin.ConvertIn("latn", "selection");
            ppt.Select(new[] { "shape", "1", "1" });
            addin.ConvertIn("latn", "selection");
            Assert.AreEqual("Salom\nnotes: Изоҳ\n---\nШаҳар *ва* қишлоқ\nDunyo\nmaster: Сарлавҳа", ppt.Dump());
            ppt.Select(new[] { "slide", "1" });
            addin.ConvertIn("latn", "selection");
            Assert.AreEqual("Salom\nnotes: Izoh\n---\nШаҳар *ва* қишлоқ\nDunyo\nmaster: Сарлавҳа", ppt.Dump());
        }

        [Test]
        public void PresentationWithMasters()
        {
            addin.ConvertIn("latn", "presentation+masters");
            Assert.AreEqual("Salom\nnotes: Izoh\n---\nShahar *va* qishloq\nDunyo\nmaster: Sarlavha", ppt.Dump());
        }

        [Test]
        public void UndoLeavesAParagraphChangedSince()
        {
            Slide slide = ppt.ActivePresentation.Slides[1];
            // The body is replaced with two paragraphs split by \r. That makes five paragraphs in
            // the converted scope: two here, the notes and two on the second slide; the master
            // lies outside it.
            slide.Shapes[0].TextFrame2.Body = new TextBody("Биринчи\rИккинчи");
            Host.Contains("paragraphs=5;pieces=0;edits=5", addin.ConvertIn("latn", "presentation"));
            // Paragraphs is one-based, so this edits Иккинчи; undo skips it and restores the other
            // four.
            slide.Shapes[0].TextFrame2.TextRange.Paragraphs[2].Text = "Changed";
            Assert.AreEqual("restored=4;skipped=1", addin.UndoLast());
            Assert.AreEqual("Салом\nnotes: Изоҳ\n---\nБиринчи\rChanged\nДунё\nmaster: Сарлавҳа", ppt.Dump());
        }
    }
}
