/*
 * Gives the program's icons and images, each read from the assembly's embedded resources.
 */
using System.Drawing;
using System.IO;

namespace DalsaLor.Properties
{
    /// <summary>
    /// The program's images, embedded from Resources/. The art is missing: each file is a blank
    /// placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Icon e_icon
        {
            // Every read opens a fresh stream and builds a new Icon, so callers own what they get.
            get { return new Icon(stream("e_icon.ico")); }
        }

        internal static Icon folderopen
        {
            get { return new Icon(stream("folderopen.ico")); }
        }

        internal static Icon db_animatefwd
        {
            get { return new Icon(stream("db_animatefwd.ico")); }
        }

        internal static Icon db_animatebwd
        {
            get { return new Icon(stream("db_animatebwd.ico")); }
        }

        internal static Icon stop_2
        {
            get { return new Icon(stream("stop_2.ico")); }
        }

        internal static Icon db_next
        {
            get { return new Icon(stream("db_next.ico")); }
        }

        internal static Icon db_previous
        {
            get { return new Icon(stream("db_previous.ico")); }
        }

        internal static Image drasario_info_sm
        {
            get { return Image.FromStream(stream("drasario_info_sm.png")); }
        }

        /// <summary>
        /// The name must match the manifest resource name exactly; GetManifestResourceStream
        /// returns null when no resource of that name exists, and the Icon or Image constructors
        /// then fail.
        /// </summary>
        private static Stream stream(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }
    }
}
