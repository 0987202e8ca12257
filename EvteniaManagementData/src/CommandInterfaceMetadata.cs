using System.Collections.Generic;

using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Impleentation of ICommandInterfaceMetadata.
    /// </summary>
    class CommandInterfaceMetadata : ICommandInterfaceMetadata
    {
        Dictionary<string, CommandMetadataEntry> m_map;
        string m_interfaceName = "";

        /// <summary>
        /// Default constructor for CommandInterfaceMetadata.
        /// </summary>
        public CommandInterfaceMetadata(string interfaceName)
        {
            // The name is stored as given; null is not rejected.
            m_interfaceName = interfaceName;
            m_map = new Dictionary<string, CommandMetadataEntry>();
        }

        #region ICommandInterfaceMetadata Members

        /// <summary>
        /// Name of command interface.
        /// </summary>
        public string InterfaceName
        {
            get { return m_interfaceName; }
        }

        /// <summary>
        /// Retrieve a command metadata entry based on command name.
        /// </summary>
        /// <param name="commandName">Name of command to retrieve</param>
        public CommandMetadataEntry this[string commandName]
        {
            get
            {
                CommandMetadataEntry commandMetadata;
                // TryGetValue leaves the entry null on a miss, so the null check below treats a
                // missing name and a stored null the same way.
                m_map.TryGetValue(commandName, out commandMetadata);

                if (commandMetadata == null)
                {
                    string errorMsg = "CommandMetadataEntry not found for this commandName: " + commandName;
                    m_log.Error( errorMsg );
                    // A missing command is logged before the throw, so the name shows up in the
                    // log even if the caller swallows the exception.
                    throw new GeneralException( errorMsg );
                }

                return commandMetadata;
            }
        }

        /// <summary>
        /// Adds a command metadata entry to the meta data class.
        /// Entries can be retrieved using the command name.
        /// </summary>
        /// <param name="entry">Existing CommandMetadataEntry</param>
        public void AddEntry(CommandMetadataEntry entry)
        {
            Utils.AssertNullParameter(entry, "AddEntry called with null parameter");
            // Uses the indexer instead of Add, so a second entry with the same CommandName
            // replaces the first instead of throwing.
            m_map[entry.CommandName] = entry;
        }

        #endregion

        #region Logging API

		private static readonly ILog m_log = LogManager.GetLogger( System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType );

		#endregion
    }
}
