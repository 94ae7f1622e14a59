/*
 * Exercises the add-in in Word: ribbon XML and labels per host and locale, conversion through the
 * ribbon, the per-run and XML paths, the selection scope, refusals, and a letter pair cut by a
 * bold border. Documents load from text where each line is a paragraph and asterisks mark bold
 * runs, and Dump writes them back the same way. SetUp reloads the two-paragraph Cyrillic text
 * before each test.
 */
using NUnit.Framework;
using OfficeStubs;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    [TestFixture]
    public class WordTests
    {
        const string Cyrillic = "Салом, *дунё*!\nШаҳар ва *қишлоқ*.", Latin = "Salom, *dunyo*!\nShahar va *qishloq*.";
        WordApplication word;
        Connect addin;

        [SetUp]
        public void Open()
        {
            word = new WordApplication(1033);
            addin = Host.Load(word, Cyrillic + "\n");
        }

        [Test]
        public void LoadingIntoTheHosts()
        {
            // 1033 and 1049 are the English and Russian locale ids, so the Word add-in labels in
            // English and this one in Russian.
            Connect excel = Host.Load(new ExcelApplication(1049), "x\n");
            // Each host gets ribbon XML that names its own Review tab, and an unlisted ribbon id
            // gets none.
            Assert.IsTrue(addin.GetCustomUI("Microsoft.Word.Document").Contains("idMso=\"TabReviewWord\""));
            Assert.IsTrue(excel.GetCustomUI("Microsoft.Excel.Workbook").Contains("idMso=\"TabReview\""));
            // The ribbon id, not the host the add-in was loaded in, selects the XML, so the Excel
            // instance answers for PowerPoint too.
            Assert.IsTrue(excel.GetCustomUI("Microsoft.PowerPoint.Presentation").Contains("uztLatn"));
            Assert.AreEqual(null, addin.GetCustomUI("Microsoft.Outlook.Mail.Read"));
            Assert.AreEqual("Latin", addin.GetLabel(Host.Button("uztLatn")));
            Assert.AreEqual("Латиница", excel.GetLabel(Host.Button("uztLatn")));
            // 0x0443 and 0x0843 are the Uzbek Latin and Uzbek Cyrillic locale ids. French 1036 has
            // no entry and falls back to English, and a missing key comes back as the key itself.
            Assert.AreEqual("Lotin", addin.CatalogGet("ribbon.uztLatn.label", 0x0443));
            Assert.AreEqual("Лотин", addin.CatalogGet("ribbon.uztLatn.label", 0x0843));
            Assert.AreEqual("Latin", addin.CatalogGet("ribbon.uztLatn.label", 1036));
            Assert.AreEqual("no.such.key", addin.CatalogGet("no.such.key", 1049));
            Assert.IsFalse(addin.GetVisible(Host.Button("uztUndo")));
            Assert.IsTrue(addin.GetVisible(Host.Button("uztLatn")));
            Assert.IsTrue(excel.GetVisible(Host.Button("uztUndo")));
            Assert.AreEqual("loaded=True;labels=1", excel.ShowReviewTab());
        }

        [Test]
        public void RibbonButtonsConvertKeepingBoldRuns()
        {
            // Bold runs keep their marks in both directions, and the round trip gives back the
            // exact original text.
            addin.OnConvert(Host.Button("uztLatn", "latn"));
            Assert.AreEqual(Latin, word.Dump());
            Assert.AreEqual("Converted 2 paragraphs.", word.StatusBar);
            addin.OnConvert(Host.Button("uztCyrl", "cyrl"));
            Assert.AreEqual(Cyrillic, word.Dump());
        }

        [Test]
        public void ConvertPerRunAndConvertFastThroughXml()
        {
            // The per-run path reports no XML inserts, while the fast path reports one.
            Host.Contains("xml_inserts=0", addin.Convert("latn", true));
            Assert.AreEqual(Latin, word.Dump());
            Host.Contains("xml_inserts=1", addin.ConvertFast("cyrl", true));
            Assert.AreEqual(Cyrillic, word.Dump());
        }

        [Test]
        public void SelectionConvertsOnlyItself()
        {
            // The selection spans the first five characters, Салом, so only that word changes.
            word.Select(new[] { "0", "5" });
            addin.OnConvert(Host.Button("uztLatn", "latn"));
            Assert.AreEqual("Salom, *дунё*!\nШаҳар ва *қишлоқ*.", word.Dump());
        }

        [Test]
        public void Refusals()
        {
            Connect empty = Host.Load(new WordApplication(1033), null);
            // Refusals come back as catalog keys in the exception message.
            Assert.AreEqual("msg.no_document", Host.Error(() => empty.Convert("latn", true)));
            word.ActiveDocument.ProtectionType = 2;
            Assert.AreEqual("msg.protected", Host.Error(() => addin.ConvertFast("latn", true)));
            // -1 clears protection, so the next check reached is tracked changes. The document
            // stays as loaded after all three refusals.
            word.ActiveDocument.ProtectionType = -1;
            word.ActiveDocument.Revisions.Count = 1;
            Assert.AreEqual("msg.tracked", Host.Error(() => addin.Convert("latn", false)));
            Assert.AreEqual(Cyrillic, word.Dump());
        }

        [Test]
        public void LetterGroupAcrossBoldBorderSkipsItsParagraph()
        {
            // The field is reassigned so Dump reads this document. S is bold and hahar is not, so
            // the sh pair would straddle a run border; that paragraph is skipped while salom
            // converts.
            Connect other = Host.Load(word = new WordApplication(1033), "*S*hahar\nsalom\n");
            Host.Contains("paragraphs=2;pieces=5;edits=1;skipped=1", other.Convert("cyrl", true));
            Assert.AreEqual("*S*hahar\nсалом", word.Dump());
        }
    }
}
