using System.IO;

using log4net.Util;

namespace Evtenia.Management.Utils
{

    /// <summary>
    /// 
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    /// <history>
    /// </history>
    public class SpecialFolderPatternConverter : PatternConverter
    {
        /// <summary>
        /// Method <c>Convert</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        protected override void Convert(TextWriter writer, object state)
        {
            System.Environment.SpecialFolder folder;
            try
            {
                if (string.IsNullOrEmpty(Option))
                {
                    // An empty option joins the parse failure path so both fall back to the same
                    // folder.
                    throw new System.ArgumentException();
                }
                // Case-insensitive, so "commonapplicationdata" matches; an unknown name throws
                // ArgumentException.
                folder = (System.Environment.SpecialFolder)System.Enum.Parse(typeof(System.Environment.SpecialFolder), Option, true);
            }
            catch (System.ArgumentException)
            {
                // we need to log this, but can't use log4net as it's not been setup yet
                writer.Write(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
                // Logging is unavailable here because log4net is not yet set up, so bad options
                // silently use the common application data folder.
                return;
            }

            writer.Write(System.Environment.GetFolderPath(folder));
        }
    }
}
