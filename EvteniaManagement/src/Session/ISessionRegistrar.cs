using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Session
{
    /// <summary>
    /// ISessionRegistrar is an interface that describes a contract
    /// for managing the lifetime of IPersistentIObjects and registering
    /// them for use during a key transaction scope.
    /// </summary>
    public interface ISessionRegistrar
    {
        /// <summary>
        /// Registers the specified object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="persistentObject">The persistent object.</param>
        void Register<T>(T persistentObject) where T : class, IPersistentObject;

        /// <summary>
        /// Unregisters the specified business object and
        /// removes any notion of future persistence or tracking.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="persistentObject">The persistent object.</param>
        void Unregister<T>(T persistentObject) where T : class, IPersistentObject;

        /// <summary>
        /// Gets the specified name.
        /// May thrown an exception if the object cannot satisfy
        /// the request.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Complicates metadata consumption.")]
        T Get<T>(string name) where T : class, IPersistentObject;

        /// <summary>
        /// Gets the specified id.
        /// May throw an exception if the object cannot be found.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Complicates metadata consumption.")]
        T Get<T>(int id) where T : class, IPersistentObject;

        /// <summary>
        /// Gets all the instances of type T currently
        /// registered within the registrar.
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Complicates metadata consumption.")]
        ICollection<T> GetAll<T>() where T : class, IPersistentObject;

        /// <summary>
        /// Assesses whether the registrar contains an object matching the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the registar contains the named object.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Complicates metadata consumption.")]
        bool Any<T>(string name);

        /// <summary>
        /// Names the match.
        /// </summary>
        /// <param name="name1">The name1.</param>
        /// <param name="name2">The name2.</param>
        /// <returns></returns>
        bool NamesMatch(string name1, string name2);

        /// <summary>
        /// Gets or sets the service associated with the registrar.
        /// </summary>
        /// <value>The service.</value>
        object Service { get; set; }

        /// <summary>
        /// Creates the nested transaction scope.
        /// </summary>
        /// <returns></returns>
		Dali.ITransactionScope CreateNestedDatabaseTransactionScope();
    }
}
