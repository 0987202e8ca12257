namespace Evtenia.Management
{
	using System;

	using Evtenia.Management.DomainInfrastructure;

	/// <summary>
	/// Policy master factory interface.
	/// </summary>
	[System.Runtime.InteropServices.Guid("EBFB6718-5481-4224-8A27-AC3BB2074941")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface IPolicyService
	{
		/// <summary>
		/// Factory method to CreateUnitOfWork.
		/// </summary>
		/// <returns>IUnitOfWork.</returns>
		IUnitOfWork CreateUnitOfWork();

		/// <summary>
		/// Factory method to CreatePolicyRepository.
		/// </summary>
		/// <param name="unitOfWorkArg">IUnitOfWork.</param>
		/// <returns>IPolicyRepository.</returns>
		IPolicyRepository CreatePolicyRepository(IUnitOfWork unitOfWorkArg);

		/// <summary>
		/// Factory method to create a policy.
		/// </summary>
		/// <param name="nameArg">Name.</param>
		/// <param name="policyTypeArg">Policy type.</param>
		/// <param name="blobArg">Policy blob.</param>
		/// <returns>IPolicy.</returns>
		IPolicy CreatePolicy(string nameArg, PolicyType policyTypeArg, string blobArg);
		
		/// <summary> Ticker for Clock classes </summary>
        IClockTicker ClockTicker { get; }

	    /// <summary>
        /// Factory method to get all available policy types in numeric values which are defined in PolicyType-class.
        /// </summary>
        /// <returns></returns>
        int[] GetAvailablePolicyTypes();
	}
}
