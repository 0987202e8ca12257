/*
 * Declares two-way copying between an object and its data form, each method filling its first
 * argument from the second.
 */
using Evtenia.Management.Common;


namespace Evtenia.Management.DomainInfrastructure
{
    public interface IObjectUpdater<TObject, TData>
    {
        void UpdateObjectFromData(TObject domainObject, TData data);
        void UpdateDataFromObject(TData data, TObject domainObject);
    }
}
