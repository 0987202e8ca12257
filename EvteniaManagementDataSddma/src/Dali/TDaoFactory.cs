#region Using directives

using Evtenia.Management.Dali;

#endregion

#region Public TDaoFactory

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Dao factory for specific Dao objects.
    /// </summary>
    /// <typeparam name="IDaoT">Type of Dao to be created.</typeparam>
    public class TDaoFactory<IDaoT> : DaoObjectCreator
    {
        /// <summary>
        /// Create a new instance of dao factory.
        /// </summary>
        /// <param name="persistSession">Persist session.</param>
        public TDaoFactory( IPersistSession persistSession ) : base( persistSession )
        {
        }

        /// <summary>
        /// Create Dao object.
        /// </summary>
        /// <returns>Dao object.</returns>
        public IDaoT Create()
        {
            // The call resolves to DaoObjectCreator.Create, since this class derives from it, so
            // the SDDMA branches are checked before the base creator.
            return ( IDaoT )( Create( typeof( IDaoT ) ) );
        }
    }
}

#endregion
