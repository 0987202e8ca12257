namespace Evtenia.Management
{
    /// <summary>
    /// Data that is modelled as a value: it can be hashed to inspect and compare its content and
    /// validated against business rules, but has no identity. <see cref="ValueObject"/> is the
    /// base implementation.
    /// </summary>
    public interface IValueObject : IHashableObject, IValidatable
    {
    }
}
