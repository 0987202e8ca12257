/*
 * Declares a holder whose user session and persistence session can both be read and replaced by
 * callers.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management
{
    public interface IDatabaseSessionHolder
    {
        IUserSession UserSession
        {
            get;
            set;
        }

        IPersistSession PersistSession
        {
            get;
            set;
        }
    }
}
