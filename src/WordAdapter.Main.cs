/*
 * Reads the start, end and Information[12] flag of each paragraph overlapping from..to, then walks
 * them backwards in groups that share one Candidate result, sending candidate groups to
 * XmlParagraphs and the rest to PerRun.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office
{
    // Word COM reached with late binding.
    internal static partial class WordAdapter
    {
        private static void Main(dynamic story, int from, int to, int storyEnd, Mode mode, Stats st)
        {
            dynamic rng = story.Duplicate;
            rng.SetRange(from, to);
            // Each entry holds start, end, and 1 or 0 from Information[12].
            var paras = new List<int[]>();
            foreach (dynamic p in rng.Paragraphs) {
                dynamic pr = p.Range;
                paras.Add(new[] { (int)pr.Start, (int)pr.End, ((bool)pr.Information[12]) ? 1 : 0 });
            }

            int i = paras.Count;
            while (i > 0) {
                int j = i;
                bool c = Candidate(paras[j - 1], from, to, storyEnd);
                // Extends the group back while the Candidate result matches, capping candidate
                // groups at XmlGroup paragraphs, so the group is paragraphs i to j-1.
                while (i > 0 && Candidate(paras[i - 1], from, to, storyEnd) == c && (!c || j - i < XmlGroup))
                    i--;
                if (c)
                    XmlParagraphs(story, paras, i, j, mode, st);
                else
                    PerRun(story, Math.Max(paras[i][0], from), Math.Min(paras[j - 1][1], to), mode, st);
            }
        }

        private static bool Candidate(int[] p, int from, int to, int storyEnd)
        {
            // A paragraph lying wholly inside from..to, ending before storyEnd, with a zero flag.
            return p[0] >= from && p[1] <= to && p[1] < storyEnd && p[2] == 0;
        }
    }
}
