namespace Evtenia.Management
{
    /// <summary> By implementing this interface the object claim to be identifiable.
    /// That means that it can be uniquely identified. 
    /// Identifiers have a default base-class implementation of Equals and 
    /// GetHashCode. 
    /// </summary>
    public interface IIdentifiable
    {
        /// <summary>
        /// Same name and type as IBusinessRule.Id, so one implementing member satisfies both
        /// interfaces.
        /// </summary>
        int Id { get; }
    }
}
