namespace Evtenia.Management
{
    /// <summary>
    /// Generic lookups by name and by identity tag. IPolicyRepository hides the tag lookup with its
    /// own non-generic GetByIdentityTag.
    /// </summary>
    public interface IPolicyRepository<TPolicy>
        where TPolicy : IPolicy
    {
        TPolicy GetByName(string nameArg);

        /// <summary>
        /// Get a specific policy by its unique identity tag.
        /// </summary>
        /// <param name="identityTagArg">Policy identity tag.</param>
        /// <returns>Instance of IPolicy policy.</returns>
        TPolicy GetByIdentityTag(string identityTagArg);
    }
}
