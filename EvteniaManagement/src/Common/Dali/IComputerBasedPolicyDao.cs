/*
 * Declares data access for per-computer policy records, adding lookups by policy type and name or
 * by identity tag.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IComputerBasedPolicyDao : IDao<IComputerBasedPolicyDto>
  {
    IComputerBasedPolicyDto FetchByTypeAndName( int policyType, string name );

    IComputerBasedPolicyDto FetchByIdentityTag( string identityTag );
  }
}
