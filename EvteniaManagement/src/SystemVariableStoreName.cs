namespace Evtenia.Management
{
    /// <summary>
    /// Tells where a system variable lives; the comments in SystemVariableName mark each one
    /// Registry or Database.
    /// </summary>
    public enum SystemVariableStoreName : int
    {
        /// System variable is stored in registry.
        Registry = 0,

        /// System variable is stored in the database.
        Database = 1
    }
}
