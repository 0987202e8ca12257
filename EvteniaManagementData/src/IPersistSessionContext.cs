/*
 * Supplies a session's SQL connection context and looks up session objects by name.
 */
namespace Evtenia.Management.Data
{
    public interface IPersistSessionContext
    {
        ISqlConnectionContext SqlConnectionContext
        {
            get;
        }
        object GetObject(string objectName);
    }
}
