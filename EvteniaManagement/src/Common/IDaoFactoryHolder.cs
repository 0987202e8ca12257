namespace Evtenia.Management.Common
{
    /// <summary>
    /// Interface describing objects that hold a DaoFactory.
    /// </summary>
    public interface IDaoFactoryHolder<T>
    {
        /// <summary>
        /// Gives access to the transaction scopes used around DAO calls made through the factory.
        /// </summary>
        Management.Dali.IPersistSession PersistSession { get; }

        /// <summary>
        /// Gets the dao factory.
        /// </summary>
        /// <value>The dao factory.</value>
        T DaoFactory { get; }

        /// <summary>
        /// Sets the UserSession.
        /// </summary>
        /// <value>The user session.</value>
        IUserSession UserSession { set; }
    }
}
