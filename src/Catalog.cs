/*
 * Loads a tab-separated string table embedded in the assembly into a lookup keyed by context id,
 * picking one translation column from a Windows LCID. Load must run first; Get then returns the
 * stored text, or the context id itself when it is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UzTranslit.Office
{
    /// <summary>
    /// UI string catalog keyed by stable context ids, read from the embedded
    /// msaddin.tsv. The language column is chosen from an LCID (ru/uz_latn/uz_cyrl/en);
    /// empty translations fall back to the English source text.
    /// </summary>
    internal sealed class Catalog
    {
        public string Lang = "en";
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string LangOf(int lcid)
        {
            // The low ten bits hold the primary language and the rest the sublanguage; for example
            // 0x0843 gives primary 0x43 and sub 0x02, so Uzbek Cyrillic.
            int primary = lcid & 0x3FF;
            int sub = lcid >> 10;
            if (primary == 0x43) return sub == 0x02 ? "uz_cyrl" : "uz_latn";
            if (primary == 0x19) return "ru";
            return "en";
        }

        public static Catalog Load(int lcid)
        {
            var c = new Catalog { Lang = LangOf(lcid) };
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("msaddin.tsv"))
            using (var r = new StreamReader(s))
            {
                string[] header = r.ReadLine().Split('\t');
                int ctx = Array.IndexOf(header, "context");
                int en = Array.IndexOf(header, "source_en");
                // English reads the source column directly, while other languages find their
                // column by header name.
                int col = c.Lang == "en" ? en : Array.IndexOf(header, c.Lang);
                for (string line; (line = r.ReadLine()) != null; )
                {
                    string[] f = line.Split('\t');
                    // Rows too short to hold the chosen column or the context are skipped.
                    if (f.Length <= Math.Max(col, ctx)) continue;
                    // A later row with the same context replaces an earlier one.
                    c.strings[f[ctx]] = f[col].Length > 0 ? f[col] : f[en];
                }
            }
            return c;
        }

        public string Get(string context)
        {
            string v;
            return strings.TryGetValue(context, out v) ? v : context;
        }
    }
}
