/*
 * Reports whether a dynamic font object passes Set for each of nine properties, and returns false
 * otherwise.
 */
namespace UzTranslit.Office
{
    internal static partial class ExcelAdapter
    {
        private static bool Uniform(dynamic font)
        {
            try
            {
                // The && chain stops at the first property Set rejects, and any exception from
                // dynamic access gives false.
                return Set(font.Name)
                    && Set(font.Size)
                    && Set(font.Bold)
                    && Set(font.Italic)
                    && Set(font.Underline)
                    && Set(font.Color)
                    && Set(font.Strikethrough)
                    && Set(font.Superscript)
                    && Set(font.Subscript);
            }
            catch { return false; }
        }
    }
}
