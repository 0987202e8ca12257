using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// A server to which an unsatisfiable update manager subscription has been assigned.
    /// </summary>
    sealed class UnsatisfiedSubscription : IUnsatisfiedSubscription
    {
        private readonly IServer server;

        private readonly ISubscriptionPolicy subscriptionPolicy;

        /// <summary>
        /// Creates a new instance of UnsatisfiedSubscription.
        /// </summary>
        /// <param name="server">The server that must gain the subscription policy.</param>
        /// <param name="subscriptionPolicy">The subscription policy that it lacks.</param>
        public UnsatisfiedSubscription(IServer server, ISubscriptionPolicy subscriptionPolicy)
        {
            this.server = server;
            this.subscriptionPolicy = subscriptionPolicy;
        }

        public IServer Server
        {
            get { return server; }
        }

        public ISubscriptionPolicy SubcriptionPolicy
        {
            get { return subscriptionPolicy; }
        }
    }
}
