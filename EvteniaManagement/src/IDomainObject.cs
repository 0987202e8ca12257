namespace Evtenia.Management
{
    /// <summary>
    /// A value object that also has an identity (<see cref="IIdentifiable.Id"/>).
    /// <see cref="DomainObject"/> is the base implementation.
    /// </summary>
    public interface IDomainObject : IValueObject, IIdentifiable
    {
    }
}
