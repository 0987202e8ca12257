using System.Collections.Generic;
 
using Evtenia.Management.Dali;
using Evtenia.Management.Common;


namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// Interface for the DAO for Glue Error DTO objects.
    /// Provides access to the underlying database stored procs.
    /// </summary>
    public interface IErrorDao : IDao<IErrorDto>
    {
        /// <summary>
        /// Acknowledges all of the outstanding errors for the computer with the given computerId and from source.
        /// </summary>
        /// <param name="computerId"></param>
        /// <param name="source"></param>
        void AcknowledgeAllForComputerAndSource(int computerId, string source);
        
        /// <summary>
        /// Narrows the acknowledgement to errors whose opaque EntityInfo equals the given value, so
        /// other errors from the same computer and source remain outstanding.
        /// </summary>
        void AcknowledgeAllForComputerAndSourceAndEntityInfo(int computerId, string source, string entityInfo);

        /// <summary>
        /// Takes a list of computer ids and returns the latest errors for that source across all of
        /// them in a single call.
        /// </summary>
        List<IErrorDto> FetchLatestErrors(IList<int> computerIdList, string source);
    }
}
