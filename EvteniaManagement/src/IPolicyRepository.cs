namespace Evtenia.Management
{
    using Evtenia.Management.DomainInfrastructure;

    /// <summary>
    /// Repository interface for IPolicy objects specifically.
    /// </summary>
    [System.Runtime.InteropServices.Guid("AF53EB31-EA75-4afb-ACA0-59B87CB49FAC")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IPolicyRepository : IRepository<IPolicy>, IPolicyRepository<IPolicy>
    {
        /// <summary>
        /// Add changed obj to repository (encypt content first).
        /// </summary>
        /// <param name="objArg">Changed IPolicy.</param>
        new void Add(IPolicy objArg);

        /// <summary>
        /// Delete obj to repository (and remove it from the database).
        /// </summary>
        /// <param name="objArg"></param>
        new void Delete(IPolicy objArg);

        /// <summary>
        /// Discard obj.
        /// </summary>
        /// <param name="objArg"></param>
        new void Discard(IPolicy objArg);

        /// <summary>
        /// Get a policy by id.
        /// </summary>
        /// <param name="idArg">Id (primary key).</param>
        /// <returns>IPolicy.</returns>
        new IPolicy GetById(int idArg);

        /// <summary>
        /// Get a specific policy by its unique identity tag.
        /// </summary>
        /// <param name="identityTagArg">Policy identity tag.</param>
        /// <returns>Instance of IPolicy policy.</returns>
        new IPolicy GetByIdentityTag(string identityTagArg);
        
        /// <summary>
        /// Get all policies.
        /// </summary>
        /// <returns>Collection of IPolicy.</returns>
        System.Collections.IEnumerable GetAllPolicies();

        /// <summary>
        /// Get a policy by name and type.
        /// </summary>
        /// <param name="policyTypeArg">Policy type.</param>
        /// <param name="nameArg">Policy name.</param>
        /// <returns>An IPolicy.</returns>
        IPolicy GetByTypeAndName(PolicyType policyTypeArg, string nameArg);
    }
}
