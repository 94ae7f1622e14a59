/*
 * Mutable holders collecting edit records, each two integers and two strings, plus one string per
 * integer key and a delegate.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office
{
    internal sealed class RunEdit
    {
        public int Para;
        public int Start;
        public string Old;
        public string New;
    }

    internal sealed class TextEdits
    {
        public readonly List<RunEdit> Edits = new List<RunEdit>();

        public readonly Dictionary<int, string> ParaNew = new Dictionary<int, string>();

        /// <summary>
        /// Null until a caller assigns it, and its result is typed only as object.
        /// </summary>
        public Func<object> Range;
    }
}
