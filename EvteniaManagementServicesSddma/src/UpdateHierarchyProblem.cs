using Evtenia.Management;
using Evtenia.Management.Collections;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Represents an update-hierarchy problem.
    /// </summary>
    sealed class UpdateHierarchyProblem : IUpdateHierarchyProblem
    {
        /// <summary>
        /// The <see cref="ILocation"/> that is affiliated with the update-hierarchy problem.
        /// </summary>
        private readonly ILocation location;

        /// <summary>
        /// The <see cref="IServer"/> that is affiliated with the update-hierarchy problem.
        /// </summary>
        private readonly IServer server;
        
        /// <summary>
        /// <see cref="UpdateHierarchyProblemIndicators"/> that describes the specific update-hierarchy problem(s).
        /// </summary>
        private readonly UpdateHierarchyProblemIndicators indicators;


        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of UpdateHierarchyProblem.
        /// </summary>
        /// <param name="location">The <see cref="ILocation"/> that is affiliated with the 
        /// update-hierarchy problem. May be null.</param>
        /// <param name="server">The <see cref="IServer"/> that is affiliated with the 
        /// update-hierarchy problem. May be null.</param>
        /// <param name="indicators">A valid <see cref="UpdateHierarchyProblemIndicators"/> value.</param>
        public UpdateHierarchyProblem(ILocation location, IServer server, UpdateHierarchyProblemIndicators indicators)
        {
            // AllCases is a catch-all value, so each problem must carry a specific indicator.
            Contract.Requires(indicators != UpdateHierarchyProblemIndicators.All, "Specific problem type required.");
            // Either reference may be null, but not both. Callers should check for null before
            // reading Location or Server.
            Contract.Requires(location != null || server != null, "Both, location and server, cannot be null.");
            
            // All three fields are readonly, so a problem cannot change once it is built and can
            // be shared after it is returned.
            this.location = location;
            this.server = server;
            this.indicators = indicators;
        }

        #endregion
        
        #region IUpdateHierarchyProblem Members

        public ILocation Location
        {
            get { return location; }
        }

        public IServer Server
        {
            get { return server; }
        }

        public UpdateHierarchyProblemIndicators Indicators
        {
            get { return indicators; }
        }

        #endregion
    }
}
