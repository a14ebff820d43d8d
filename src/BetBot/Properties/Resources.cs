namespace BetBot.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The program's artwork. The logos and icons are blank placeholder images embedded from
    /// Properties/Resources/ (blank.png and blank.ico); each read gives a new object.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap logo
        {
            get { return new Bitmap(Open("blank.png")); }
        }

        internal static Bitmap logobq
        {
            get { return new Bitmap(Open("blank.png")); }
        }

        internal static Icon betfair
        {
            get { return new Icon(Open("blank.ico")); }
        }

        internal static Icon betdaq
        {
            get { return new Icon(Open("blank.ico")); }
        }

        internal static Icon bot
        {
            get { return new Icon(Open("blank.ico")); }
        }

        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("BetBot.Properties.Resources." + name);
        }
    }
}
