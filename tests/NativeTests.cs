/*
 * Checks the transliteration core in both directions: letter pairs and their case, the positional
 * rules for е and ц, the sign letters with their apostrophe variants, and conversion split across
 * formatting pieces. For pieces, Runs joins the converted parts with | or gives null when the
 * split is refused.
 */
using NUnit.Framework;
using OfficeStubs;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    [TestFixture]
    public class NativeTests
    {
        static string Latn(string s) { return Native.Convert(s, 1, 2); }
        static string Cyrl(string s) { return Native.Convert(s, 0, 0); }
        /// <summary>
        /// Mode.Parse turns the mode word into the target and alphabet arguments that ConvertRuns
        /// takes. Each flag says whether its piece may be converted.
        /// </summary>
        static string Runs(string to, bool[] flags, params string[] texts)
        {
            Mode m = Mode.Parse(to);
            string[] r = Native.ConvertRuns(texts, flags, m.To, m.Alphabet);
            return r == null ? null : string.Join("|", r);
        }

        [Test]
        public void ConvertTextBothWaysAndUnknownModeRefused()
        {
            Connect addin = Host.Load(new WordApplication(1033), null);
            Assert.AreEqual("Oʻzbekiston, salom dunyo!", addin.ConvertText("Ўзбекистон, салом дунё!", "latn"));
            Assert.AreEqual("Ўзбекистон, салом дунё!", addin.ConvertText("Oʻzbekiston, salom dunyo!", "cyrl"));
            // An unknown mode word is refused with an exception naming it.
            Assert.AreEqual("mode: Latin", Host.Error(() => addin.ConvertText("x", "Latin")));
        }

        [Test]
        public void CaseOfPairs()
        {
            // A two-letter result follows its neighbours: all capitals inside a capitalised word,
            // and title case before lowercase or when alone. So ЁШ gives YOSH and Чой gives Choy.
            Assert.AreEqual("SHAHAR", Latn("ШАҲАР"));
            Assert.AreEqual("Shahar", Latn("Шаҳар"));
            Assert.AreEqual("Sh", Latn("Ш"));
            Assert.AreEqual("YOSH va Choy", Latn("ЁШ ва Чой"));
            Assert.AreEqual("ШАҲАР", Cyrl("SHAHAR"));
            // Going back, a pair takes the case of its first letter, so sH becomes ш.
            Assert.AreEqual("Шаҳар ш", Cyrl("Shahar sH"));
            Assert.AreEqual("Sh|ahar", Runs("latn", new[] { true, true }, "Ш", "аҳар"));
        }

        [Test]
        public void EAndYeAndTs()
        {
            // е becomes ye at a word start or after a vowel or ъ. ц becomes s after a consonant
            // and ts after a vowel, and э becomes e. The reverse restores э for a word-initial e.
            Assert.AreEqual("yer", Latn("ер"));
            Assert.AreEqual("poyezd sʼyezd element", Latn("поезд съезд элемент"));
            Assert.AreEqual("konsert militsiya", Latn("концерт милиция"));
            Assert.AreEqual("Ekran", Latn("Экран"));
            Assert.AreEqual("Экран элемент ер поезд", Cyrl("Ekran element yer poyezd"));
        }

        [Test]
        public void SignFormsAndHardSign()
        {
            Assert.AreEqual("maʼno", Latn("маъно"));
            Assert.AreEqual("маъно маъно", Cyrl("maʼno ma'no"));
            Assert.AreEqual("yoʻl Gʻ", Latn("йўл Ғ"));
            // Every apostrophe form in the input (ʻ ' ‘ ’ `) is read as the same sign.
            Assert.AreEqual("йўл ўғил ўғил ўғил ўғил Ўғил", Cyrl("yoʻl o'g'il o‘g‘il o’g’il o`g`il Oʻgʻil"));
            // The same call with 0 as its last argument writes ASCII apostrophes where the calls
            // above write ʻ.
            Assert.AreEqual("o'g'il", Native.Convert("ўғил", 1, 0));
            // Letters outside the Uzbek alphabet, digits and punctuation pass through unchanged in
            // both directions.
            Assert.AreEqual("c w щ ы 12, '№' «»", Latn("c w щ ы 12, '№' «»"));
            Assert.AreEqual("c w щ ы 12, '№' «»", Cyrl("c w щ ы 12, '№' «»"));
        }

        [Test]
        public void Pieces()
        {
            // A piece flagged false is copied as it is.
            Assert.AreEqual("salom |дунё", Runs("latn", new[] { true, false }, "салом ", "дунё"));
            // The result is null when a Latin letter group such as s+h or o+ʻ is split across
            // pieces, including when its second half lies in an unconverted piece. With sh whole
            // inside that piece, the first piece converts alone.
            Assert.AreEqual(null, Runs("cyrl", new[] { true, true }, "s", "h"));
            Assert.AreEqual(null, Runs("cyrl", new[] { true, true }, "o", "ʻl"));
            Assert.AreEqual(null, Runs("cyrl", new[] { true, false }, "as", "h"));
            Assert.AreEqual("ас|sh", Runs("cyrl", new[] { true, false }, "as", "sh"));
        }
    }
}
