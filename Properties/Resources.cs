using System.Drawing;

namespace MidaLia.Properties
{
    /// <summary>
    /// The images of Resources.resx that the main window's designer reads (the art is missing:
    /// each one is a blank placeholder).
    /// </summary>
    internal class Resources
    {
        internal static Bitmap ContactUs { get { return Blank(); } }
        internal static Bitmap btHelp2 { get { return Blank(); } }
        internal static Bitmap X { get { return Blank(); } }
        internal static Bitmap Lng_0 { get { return Blank(); } }
        internal static Bitmap Lng_1 { get { return Blank(); } }
        internal static Bitmap flag_2 { get { return Blank(); } }

        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
