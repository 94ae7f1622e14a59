using System;
using NUnit.Framework;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    [TestFixture]
    public class IconTests
    {
        [Test]
        public void PicturesOfTheTwoConvertButtonsOnly()
        {
            Assert.AreEqual(32, Icons.Size());
            Assert.AreEqual(null, Icons.Picture("undo"));
            foreach (string tag in new[] { "cyrl", "latn" })
            {
                // Mono's AxHost makes no OLE picture; Windows gives one of the icon's size.
                try { Assert.IsTrue(Icons.Picture(tag) != null); }
                catch (NotImplementedException e) { Assert.AreEqual("GetIPictureDispFromPicture", e.TargetSite.Name); }
            }
        }
    }
}
