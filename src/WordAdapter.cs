using System.Xml.XPath;
using UzTranslit.Core;

namespace UzTranslit.Office
{
    /// <summary>
    /// Adapts Word's COM object model to the shared core.
    /// </summary>
    internal static partial class WordAdapter
    {
        /// <summary>
        /// These mirror Word's own constant values; changing any number sends Word a different
        /// setting.
        /// </summary>
        private const int wdCharacterFormatting = 13;
        private const int wdNoProtection = -1;
        private const int wdMainTextStory = 1;
        private const int XmlGroup = 50;
    }
}
