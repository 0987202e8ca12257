/*
 * Declares policy data access with lookups by type and name, by identity tag or by type alone,
 * plus reading and setting each type's default policy id.
 */
using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IPolicyDao : IDao<IPolicyDto>
  {
    IPolicyDto FetchByTypeAndName( int policyType, string name );

    IPolicyDto FetchByIdentityTag( string identityTag );

    List<IPolicyDto> FetchAllByType( int policyType );

    int GetDefaultPolicyId( int policyType );

    void SetDefaultPolicyId( int policyType, int policyId);
  }
}
