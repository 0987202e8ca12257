/*
 * Data-access contract for ISddmPackageDto records, adding a per-computer expiry operation.
 */
using System;

namespace Evtenia.Management.Sddma.Dali
{
    public interface ISddmPackageDao : Evtenia.Management.Dali.IDao<ISddmPackageDto>
    {
        void SetSddmPackagesExpire(int computerId, DateTime expiryTime);
    }
}
