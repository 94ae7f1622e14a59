using System.Collections.Generic;
using System.Text;

namespace UzTranslit.Office
{
    /// <summary>
    /// The transliteration core: Uzbek Cyrillic to Latin (to 1) and Latin to Cyrillic (to 0).
    /// Alphabet 2 writes the sign of oʻ and gʻ as U+02BB and the tutuq belgisi as U+02BC.
    /// </summary>
    internal static class Native
    {
        // е and ц depend on the letter before them and are handled apart.
        const string Cyr = "абвгдёжзийклмнопрстуфхчшъьэюяўқғҳ";
        static readonly string[] Lat = {
            "a", "b", "v", "g", "d", "yo", "j", "z", "i", "y", "k", "l", "m", "n", "o", "p", "r",
            "s", "t", "u", "f", "x", "ch", "sh", "\u02BC", "", "e", "yu", "ya", "o\u02BB", "q", "g\u02BB", "h" };
        const string Vowels = "аеёиоуэюяў";
        // every form the sign after o or g, or an apostrophe, may take in Latin text
        const string Signs = "\u02BB\u02BC'\u2018\u2019`";
        static readonly Dictionary<string, char> ToCyr = new Dictionary<string, char>();

        static Native()
        {
            for (int k = 0; k < Cyr.Length; k++)
                if (Lat[k].Length > 0 && Lat[k].IndexOfAny(Signs.ToCharArray()) < 0) ToCyr[Lat[k]] = Cyr[k];
            ToCyr["ye"] = 'е';
        }

        public static string Convert(string text, uint to, uint alphabet)
        {
            return ConvertRuns(new[] { text }, new[] { true }, to, alphabet)[0];
        }

        public static string[] ConvertRuns(string[] texts, bool[] convert, uint to, uint alphabet)
        {
            var owner = new List<int>();
            for (int p = 0; p < texts.Length; p++)
                foreach (char ch in texts[p] ?? "") owner.Add(p);
            string all = string.Concat(texts);
            var outs = new StringBuilder[texts.Length];
            for (int p = 0; p < outs.Length; p++) outs[p] = new StringBuilder();
            for (int i = 0; i < all.Length; )
            {
                int len;
                string piece = to == 1 ? Latin(all, i, alphabet, out len) : Cyrillic(all, i, out len);
                int p = owner[i];
                // a letter group may not be split between pieces
                if (owner[i + len - 1] != p) return null;
                outs[p].Append(convert[p] ? piece : all.Substring(i, len));
                i += len;
            }
            var result = new string[texts.Length];
            for (int p = 0; p < result.Length; p++) result[p] = outs[p].ToString();
            return result;
        }

        static bool WordStart(string s, int i) { return i == 0 || !char.IsLetterOrDigit(s[i - 1]); }

        // One Cyrillic letter at i, in Latin.
        static string Latin(string s, int i, uint alphabet, out int len)
        {
            len = 1;
            char c = s[i], lc = char.ToLowerInvariant(c);
            string lat;
            if (lc == 'е')
                lat = WordStart(s, i) || (Vowels + "ъь").IndexOf(char.ToLowerInvariant(s[i - 1])) >= 0 ? "ye" : "e";
            else if (lc == 'ц')
                lat = i > 0 && Vowels.IndexOf(char.ToLowerInvariant(s[i - 1])) >= 0 ? "ts" : "s";
            else if (Cyr.IndexOf(lc) >= 0)
                lat = Lat[Cyr.IndexOf(lc)];
            else
                return c.ToString();
            if (alphabet != 2) lat = lat.Replace('\u02BB', '\'').Replace('\u02BC', '\'');
            if (c == lc || lat.Length == 0) return lat;
            // A capital written as two letters is all capitals beside another capital: the next
            // letter, or the previous one at the end of a word.
            bool caps = i + 1 < s.Length && char.IsLetter(s[i + 1]) ? char.IsUpper(s[i + 1])
                      : i > 0 && char.IsLetter(s[i - 1]) && char.IsUpper(s[i - 1]);
            return caps ? lat.ToUpperInvariant() : char.ToUpperInvariant(lat[0]) + lat.Substring(1);
        }

        // One Latin letter group at i (a pair, or a letter and its sign), in Cyrillic.
        static string Cyrillic(string s, int i, out int len)
        {
            len = 1;
            char c = s[i], lc = char.ToLowerInvariant(c);
            char? cyr = null;
            bool next = i + 1 < s.Length;
            string two = next ? "" + lc + char.ToLowerInvariant(s[i + 1]) : "";
            if ((lc == 'o' || lc == 'g') && next && Signs.IndexOf(s[i + 1]) >= 0)
            {
                len = 2;
                cyr = lc == 'o' ? 'ў' : 'ғ';
            }
            else if (two.Length == 2 && ToCyr.ContainsKey(two)
                     && !(two == "yo" && i + 2 < s.Length && Signs.IndexOf(s[i + 2]) >= 0))
            {
                len = 2;
                cyr = ToCyr[two];
            }
            else if (lc == 'e')
                cyr = WordStart(s, i) ? 'э' : 'е';
            else if (ToCyr.ContainsKey(lc.ToString()))
                cyr = ToCyr[lc.ToString()];
            else if (c == '\u02BC' || (Signs.IndexOf(c) >= 0 && i > 0 && next
                                       && char.IsLetter(s[i - 1]) && char.IsLetter(s[i + 1])))
                cyr = 'ъ';
            if (cyr == null) return c.ToString();
            return (char.IsUpper(c) ? char.ToUpperInvariant(cyr.Value) : cyr.Value).ToString();
        }
    }
}
