/*
 * Drives the add-in inside an Excel application loaded from a text dump, where "--- name" starts a
 * sheet, tabs split cells, asterisks mark a bold run, "=" starts a formula and comment: and shape:
 * lines hold other sheet objects. SetUp reloads both sheets before each test, so every test starts
 * from the same Cyrillic workbook. Dump writes the workbook back in the same form for
 * whole-workbook comparisons.
 */
using NUnit.Framework;
using OfficeStubs;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    [TestFixture]
    public class ExcelTests
    {
        const string Sheet1 = "--- Sheet1\nСалом\tдунё\t12\t=\"Шаҳар\"\n*Қалин* матн\t1е5";
        const string Sheet2 = "--- Иккинчи\nШаҳар\ncomment: Изоҳ | Жавоб\nshape: Матн қутиси";
        ExcelApplication excel;
        Connect addin;

        [SetUp]
        public void Open()
        {
            excel = new ExcelApplication(1033);
            addin = Host.Load(excel, Sheet1 + "\n" + Sheet2 + "\n");
        }

        [Test]
        public void RibbonOnSeveralCellsThenUndo()
        {
            excel.Select(new[] { "A1:D2" });
            addin.OnConvert(Host.Button("uztLatn", "latn"));
            // Four cells change: Салом, дунё, *Қалин* матн and 1е5. The 12 has no letters and the
            // formula is kept. The converted 1е5 gains a leading apostrophe, because 1e5 in Latin
            // letters would be read by Excel as a number.
            Assert.AreEqual("--- Sheet1\nSalom\tdunyo\t12\t=\"Шаҳар\"\n*Qalin* matn\t'1e5\n" + Sheet2, excel.Dump());
            Assert.AreEqual("Converted 4 items. 1 formula cells left as they are. To undo, use the add-in's Undo button.", excel.StatusBar);
            addin.OnUndo(Host.Button("uztUndo"));
            // Undo returns every changed cell to its loaded text, so the dump equals the two
            // constants again.
            Assert.AreEqual(Sheet1 + "\n" + Sheet2, excel.Dump());
            Assert.AreEqual("Restored 4 items.", excel.StatusBar);
        }

        [Test]
        public void SingleCellPromptAnsweredCancel()
        {
            addin.OnConvert(Host.Button("uztLatn", "latn"));
            Assert.AreEqual(Sheet1 + "\n" + Sheet2, excel.Dump());
            Assert.AreEqual(null, excel.StatusBar);
        }

        [Test]
        public void SheetThenWorkbook()
        {
            string sheet = addin.ConvertIn("latn", "sheet");
            Host.Contains("edits=4;", sheet);
            Host.Contains("formulas=1;rich=1;prefixed=1;", sheet);
            Assert.AreEqual("--- Sheet1\nSalom\tdunyo\t12\t=\"Шаҳар\"\n*Qalin* matn\t'1e5\n" + Sheet2, excel.Dump());
            // The sheet scope left Иккинчи untouched, and this workbook pass still reports 4
            // edits, all on Иккинчи: the cell, both comment parts and the shape. Sheet1 is already
            // Latin here, and the sheet name itself is not converted.
            Host.Contains("edits=4;", addin.ConvertIn("latn", "workbook"));
            Assert.AreEqual("--- Sheet1\nSalom\tdunyo\t12\t=\"Шаҳар\"\n*Qalin* matn\t'1e5\n--- Иккинчи\nShahar\ncomment: Izoh | Javob\nshape: Matn qutisi", excel.Dump());
        }

        [Test]
        public void UndoLeavesACellChangedSince()
        {
            addin.ConvertIn("latn", "workbook");
            // Cells are one-based, so [1, 2] is the cell that became dunyo. Of the 8 workbook
            // edits, 7 are restored and this one keeps the value typed after conversion.
            excel.ActiveSheet.Cells[1, 2].Value2 = "ўзгарди";
            Assert.AreEqual("restored=7;skipped=1", addin.UndoLast());
            Assert.AreEqual(Sheet1.Replace("дунё", "ўзгарди") + "\n" + Sheet2, excel.Dump());
        }
    }
}
