using System.Drawing;
using System.IO;

namespace GALNEREN.Update.Client.Properties
{
    /// <summary>
    /// The images embedded from src/Resources, each read anew from the assembly.
    /// </summary>
    static class Resources
    {
        public static Bitmap Close { get { return new Bitmap(Read("Close.png")); } }

        public static Icon WINLSS { get { return new Icon(Read("WINLSS.ico")); } }

        private static Stream Read(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }
    }
}
