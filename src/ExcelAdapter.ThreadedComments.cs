/*
 * Converts the text of each threaded comment and its replies on a worksheet, writes changed text
 * back, counts edits and skips in Stats, and records an undo action per change in the snapshot.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office
{
    internal static partial class ExcelAdapter
    {
        private static void Threaded(object ws, Mode mode, Stats st, Snapshot snap)
        {
            dynamic comments;
            // A worksheet without this property makes the method return with nothing counted.
            try { comments = ((dynamic)ws).CommentsThreaded; } catch { return; }
            foreach (dynamic th in comments)
            {
                List<object> all = new List<object>();
                all.Add(th);
                // Reply failures are ignored so the top comment is still converted.
                try { foreach (dynamic r in th.Replies) all.Add(r); } catch { }
                foreach (dynamic c in all)
                {
                    try
                    {
                        string old = c.Text();
                        string neu = Native.Convert(old, mode.To, mode.Alphabet);
                        if (neu == old) continue;
                        c.Text(neu);
                        snap.Other.Add(new Action(() => {
                            // Restores only if the text is unchanged since conversion, so later
                            // user edits survive undo.
                            if ((string)c.Text() == neu) c.Text(old);
                        }));
                        st.Edits++;
                    }
                    catch { st.Skipped++; }
                }
            }
        }
    }
}
