namespace Evtenia.Management.Data
{
	/// <summary>
    /// This class is used by a UOW list to define the SP to call for 
    /// data retrieval and updating and the NAME of the column in the 
    /// underlying data table which represents the Key field of the 
    /// linked object.
    /// </summary>
    /// 
    public class RelationCommandMetadata
    {
        /// <summary>
        /// Both values may be changed after construction; nothing here checks them for null.
        /// </summary>
        private string m_commandName;
        private string m_idColumnName;

        /// <summary>
        /// Constructor
        /// </summary>
        ///
        public RelationCommandMetadata(string commandName, string idColumnName)
        {
            this.m_commandName   = commandName;
            this.m_idColumnName  = idColumnName;
        }
 
        /// <summary>
        /// Get or set the command name.
        /// </summary>
        ///
        public string CommandName
        {
            get {return m_commandName;}
            set {m_commandName = value;}
        }

        /// <summary>
        /// Get or set the id column name.
        /// </summary>
        ///
        public string IdColumnName
        {
            get {return m_idColumnName;}
            set {m_idColumnName = value;}
        }
    }
}
