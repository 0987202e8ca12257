namespace Evtenia.Management
{
    using System;

    /// <summary>
    /// Interface for (management-side) generaified policy functionality.
    /// </summary>
    [System.Runtime.InteropServices.Guid("E99F92FB-975A-4e70-9395-2C636E93720A")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IPolicy : IDomainObject
    {
        /// <summary>
        /// Name of policy.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Policy identity tag.
        /// </summary>
        string IdentityTag { get; }

        /// <summary>
        /// Policy type.
        /// </summary>
        PolicyType PolicyType { get; }

        /// <summary>
        /// Policy revision id.
        /// </summary>
        string RevisionId { get; }

        /// <summary>
        /// Policy content blob.
        /// </summary>
        string Blob { get; set; }

        /// <summary>
        /// Determines if the specified name is valid for this policy.
        /// </summary>
        /// <param name="candidateNameArg">Candidate name.</param>
        /// <returns>True if valid otherwise false.</returns>
        bool IsValidName(string candidateNameArg);

        /// <summary>
        /// Reset policy to defaults.
        ///
        /// Blob should be generated (from default state).
        /// </summary>
        void Reset();
    }
}
