namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Responsible for creating instances of <see cref="UpdatingPolicy"/> in their default state.
    /// </summary>
    public class UpdatingPolicyFactory : IUpdatingPolicyFactory
    {
        /// <summary>
        /// Given the name, returns an <see cref="UpdatingPolicy"/> instance initialized
        /// to the default state.
        /// </summary>
        public IUpdatingPolicy CreateUpdatingPolicy(string nameArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(nameArg));

            // A new policy has no subscription policy until one is assigned.
            return new UpdatingPolicy(nameArg);
        }
    }
}
