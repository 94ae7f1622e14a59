using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace UzTranslit.Office
{
	// WordAdapter — the Word object model adapter.
	//
	// Word-specific glue between the Word object model and the converter.
	// Paragraph ranges of a story are classified from their WordOpenXML. Runs of
	// paragraphs the classifier accepts are converted as a whole and written back
	// with Range.InsertXML. Other paragraphs go through the per-run path.
	internal static partial class WordAdapter
	{
		/// <summary>
		/// Converts story paragraphs [i, j) by whole-element passes. Each entry of
		/// ps holds a paragraph's start and end position. When the classifier
		/// rejects the range, the range is halved until it reaches single
		/// paragraphs, which go through the per-run path.
		/// </summary>
		private static void XmlParagraphs(dynamic story, List<int[]> ps, int i, int j,
			Mode mode, Stats st)
		{
			dynamic range = story.Duplicate;
			// The end is one before the last paragraph's end, so the final paragraph mark is left
			// out of the range; InsertXML then replaces content without removing the mark that
			// follows.
			range.SetRange(ps[i][0], ps[j - 1][1] - 1);
			string before = (string)range.WordOpenXML;
			XmlDocument doc = WordXml.Load(before);
			bool[] safe = WordXml.Classify(doc, j - i);
			if (safe == null) {
				// The classifier rejected the range: split it, later half first,
				// down to single paragraphs, which are converted run by run.
				if (j - i == 1) {
					PerRun(story, ps[i][0], ps[i][1], mode, st);
					return;
				}
				int m = (i + j) / 2;
				XmlParagraphs(story, ps, m, j, mode, st);
				XmlParagraphs(story, ps, i, m, mode, st);
				return;
			}
			// Walk the runs of equally classified paragraphs from the end, so that
			// earlier paragraph positions stay valid.
			int k = j;
			while (k > i) {
				int groupEnd = k;
				bool groupSafe = safe[k - 1 - i];
				while (k > i && safe[k - 1 - i] == groupSafe)
					k--;
				if (!groupSafe) {
					PerRun(story, ps[k][0], ps[groupEnd - 1][1], mode, st);
					continue;
				}
				int r = ps[k][0];
				int e = ps[groupEnd - 1][1] - 1;
				range.SetRange(r, e);
				string cur = (string)range.Text;
				XmlDocument xs = k == i && groupEnd == j ? doc : WordXml.Load((string)range.WordOpenXML);
				string fixedPoint, observed;
				string xNew = WordXml.Convert(xs, groupEnd - k, mode, out fixedPoint, out observed);
				// observed is the text the converter read from the XML; if it differs from the
				// live range text, the XML cannot be trusted to cover the same characters, so the
				// group falls back to the per-run path.
				if (xNew == null || observed != cur) {
					st.XmlMismatch++;
					PerRun(story, ps[k][0], ps[groupEnd - 1][1], mode, st);
				} else if (cur == fixedPoint) {
					st.Paragraphs += groupEnd - k;
				} else {
					try {
						range.InsertXML(xNew);
					} catch (COMException ex) {
						// The failed InsertXML may have moved the range, so it is reset before
						// comparing; any text change means a partial write, and the exception is
						// rethrown.
						range.SetRange(r, e);
						if ((string)range.Text != cur) throw;
						// Word refused the XML and left the text unchanged: record
						// the error and convert the paragraphs run by run instead.
						st.XmlRefused++;
						st.Refused = "0x" + ex.ErrorCode.ToString("X8") + "@" + ps[k][0].ToString();
						PerRun(story, r, ps[groupEnd - 1][1], mode, st);
						continue;
					}
					st.XmlInserts++;
					st.XmlParagraphs += groupEnd - k;
					st.Paragraphs += groupEnd - k;
					// Check that the inserted text is exactly the converted text.
					range.SetRange(r, r + fixedPoint.Length + 1);
					string after = (string)range.Text;
					string expect = fixedPoint + "\r";
					if (after != expect) {
						int x = 0;
						while (x < after.Length && x < expect.Length && after[x] == expect[x])
							x++;
						// The message shows up to 40 characters, starting 20 before the first
						// difference, e.g. a difference at 50 shows 30..69.
						int shownFrom = Math.Max(0, x - 20);
						throw new InvalidOperationException(
							"InsertXML changed the text at " + (r + x).ToString() +
							": '" + Show(after.Substring(shownFrom, Math.Min(40, after.Length - shownFrom))) +
							"' instead of '" + Show(expect.Substring(shownFrom, Math.Min(40, expect.Length - shownFrom))) + "'");
					}
				}
			}
		}
	}
}
