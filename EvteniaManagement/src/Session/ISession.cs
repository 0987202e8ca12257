using System.Runtime.InteropServices;


namespace Evtenia.Management.Session
{
	/// <summary>
	/// ISession describes an interface for managing
	/// client sessions that hold context specific persistent
	/// objects.
	/// </summary>
	[Guid("EAC79DAD-B89F-4ebb-8CF3-5F7DDD72E4CD")]
    [ComVisible(true)]
	public interface ISession
	{
        /// <summary>
        /// Begins the edit session.
        /// </summary>
		void BeginEdit();

        /// <summary>
        /// Saves this instance.
        /// </summary>
		void Save();

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Determines whether this instance is begun.
        /// </summary>
        /// <returns></returns>
		bool IsBegun();
	}
}
