using System;

namespace UzTranslit.Office
{
    // Word automation shared by the ribbon. Duck-typed (dynamic), so no
    // compile-time dependency on Microsoft.Office.Interop.Word.
    internal static partial class WordAdapter
    {
        /// <summary>
        /// Start and End are a character range in the document that Text replaces.
        /// </summary>
        struct Edit { public int Start; public int End; public string Text; }

        // A piece is one text operation in document order.
        struct Piece { public int Start; public int End; public string Text; public bool Convert; public bool ParagraphEnd; }
    }
}
