/*
 * Declares data access for computer host records, adding a lookup by RMS address.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IComputerHostDao : IDao<IComputerHostDto>
  {
    IComputerHostDto FetchByRmsAddress( string rmsAddress );
  }
}
