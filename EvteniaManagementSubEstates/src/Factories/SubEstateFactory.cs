/*
 * Builds a sub-estate from a non-empty name; the SubEstate constructor gives it a new GUID
 * identity tag and empty group and user lists.
 */
using System.Diagnostics.Contracts;
using Evtenia.Management.SubEstates.Factories;

namespace Evtenia.Management.SubEstates.Factories
{
    public class SubEstateFactory : ISubEstateFactory
    {
        #region ISubEstateFactory Members

        public ISubEstate CreateSubEstate(string name)
        {
            Contract.Requires(!string.IsNullOrEmpty(name));

            return new SubEstate(name);
        }

        #endregion
    }
}
