using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.ThreatData
{
  /// <summary>
  /// Interface describing objects capable of importing
  /// threat data into an Enterprise Manager deployment.
  /// </summary>
  [Guid( "B45DA6C1-3442-4bac-A306-B3748826A66B" )]
  [ComVisible( true )]
  public interface IThreatDataImporter
  {
    /// <summary>
    /// Imports into system.
    /// </summary>
    void Import( byte[] threatDataArg );
  }
}
