using System;

namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// NAC Status Data
    /// </summary>
    public interface INacStatusDataAccess
    {
        /// <summary>
        /// Sets the NAC Status for the requested computer.
        /// </summary>
        /// <param name="computerID">The computer ID of the computer to set status for.</param>
        /// <param name="nacAssessmentResult">The NAC Status value to set.</param>
        /// <param name="version">The NAC Version value to set.</param>
        void SetNacStatus(int computerID, int nacAssessmentResult, string version);

        /// <summary>
        /// Sets Column NetworkAccessControl to NULL and NetworkAccessControlClientVersion to NULL for given Computer
        /// </summary>
        /// <param name="computerID">Computer ID for Computer that needs NAC state and version to be reset to NULL.</param>
        void SetNacStatusNotInstalled(int computerID);
    }
}
