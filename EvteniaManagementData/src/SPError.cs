using Evtenia.Management.Dali;
using System.Diagnostics.CodeAnalysis;
using System.Data.SqlClient;

namespace Evtenia.Management.Data {
	/// <summary>
	/// SPError
	/// </summary>
	/// <remarks>Must correspond to all SQL Server stored procedures' return values</remarks>
	public enum SPError
	  {
	  /// <summary>
	  /// Success value
	  /// </summary>
	  Success = 0,
      /// <summary>
      /// invalid parameter passed to SP
      /// </summary>
      InvalidParameter = 1,
      /// <summary>
      /// Functional database access error
      /// </summary>
      SqlError = 2,
	  /// <summary>
	  /// Duplicate error value
	  /// </summary>
	  Duplicate = 8,
	  /// <summary>
	  /// Not Found error value
	  /// </summary>
	  NotFound = 22,
      /// <summary>
      /// Unexpected database access error
      /// </summary>
      Unexpected = 35,
	  /// <summary>
	  /// Values must match stored procedure return codes; renumbering breaks the mapping.
	  /// </summary>
	  NotPermitted = 38
	  }
}
