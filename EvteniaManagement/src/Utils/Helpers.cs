/*
 * Opens an embedded resource of the calling assembly, whose simple name is FullName before the
 * first comma, so assembly Foo and path Images.a.png ask for Foo.Images.a.png.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Evtenia.Management.Utils
{
    public class Helpers
    {
        public static Stream ResourceToStream (string resourcePath)
        {
            int nameEnd = Assembly.GetCallingAssembly ().FullName.IndexOf (",");
            string fullResourcePath = Assembly.GetCallingAssembly ().FullName.Substring (0, nameEnd) + "." + resourcePath;
            // GetManifestResourceStream returns null when no resource matches, and the caller owns
            // the returned stream.
            Stream resourceStream = Assembly.GetCallingAssembly ().GetManifestResourceStream (fullResourcePath);
            Contract.Ensures (resourceStream != null, String.Format ("Could not find resource: {0}", fullResourcePath));
            return resourceStream;
        }
    }
}
