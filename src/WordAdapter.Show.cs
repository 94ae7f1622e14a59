/*
 * Makes control characters in a string visible as bracketed decimal codes.
 */
namespace UzTranslit.Office
{
    internal static partial class WordAdapter
    {
        /// <summary>
        /// Characters below 0x20 are replaced, so a tab becomes &lt;9&gt;; all others pass through
        /// unchanged.
        /// </summary>
        private static string Show(string s) { var sb = new System.Text.StringBuilder(); foreach (char c in s) { if (c < 0x20) sb.Append("<" + (int)c + ">"); else sb.Append(c); } return sb.ToString(); }
    }
}
