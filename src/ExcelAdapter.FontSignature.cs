/*
 * Builds a text key from one character's Excel font settings, so characters with matching
 * formatting yield equal strings.
 */
namespace UzTranslit.Office
{
    internal static partial class ExcelAdapter
    {
        static string Sig(dynamic cell, int pos)
        {
            // Excel's Characters start position is 1-based, and this reads a single character.
            var f = cell.Characters[pos, 1].Font;
            return f.Name + "|" + f.Size + "|" + f.Bold + "|" + f.Italic + "|" + f.Underline + "|" + f.Color + "|" + f.Strikethrough + "|" + f.Superscript + "|" + f.Subscript;
        }
    }
}
