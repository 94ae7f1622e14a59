using System.Drawing;
using System.Windows.Forms;

namespace UzTranslit.Office
{
    /// <summary>
    /// The images of the Cyrillic and Latin ribbon buttons, as the OLE pictures Office takes.
    /// </summary>
    internal static class Icons
    {
        /// <summary>
        /// The edge of a large ribbon icon: 32 pixels at 96 DPI, scaled with the screen's DPI.
        /// </summary>
        public static int Size()
        {
            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
                return (int)System.Math.Round(32 * g.DpiX / 96);
        }

        public static object Picture(string tag)
        {
            if (tag != "cyrl" && tag != "latn") return null;
            // The button art is missing: a blank placeholder of the icon's size stands in for it.
            using (var bmp = new Bitmap(Size(), Size()))
                return Ole.Convert(bmp);
        }

        // AxHost's protected converter is reached through a subclass.
        sealed class Ole : AxHost
        {
            Ole() : base("00000000-0000-0000-0000-000000000000") { }
            public static object Convert(Image image) { return GetIPictureDispFromPicture(image); }
        }
    }
}
