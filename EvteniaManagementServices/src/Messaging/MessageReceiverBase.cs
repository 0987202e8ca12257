/*
 * Base for endpoint message receivers. DoAction and ApplyPolicy wrap the given endpoint data as
 * the single item of a new EndpointMessageEventArgs and raise the matching event. StatusChanged
 * and EventReceived only log a debug line unless a subclass overrides them.
 */
using System;
using System.IO;

using log4net;

using Evtenia.Management.Protocol;


namespace Evtenia.Management.Services.Messaging
{
    internal abstract class MessageReceiverBase : IMessageReceiver
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageReceiverBase));

        internal IDatabaseSessionHolder DatabaseSessionHolder { get; set; }

        public event EventHandler<EndpointMessageEventArgs> OnDoAction;
        public event EventHandler<EndpointMessageEventArgs> OnApplyPolicy;

        /// <summary>
        /// One deserializer per receiver, shared with subclasses for turning incoming streams into
        /// protocol objects.
        /// </summary>
        protected Scribe scribe = new Scribe();

        public void DoAction(EndpointData endpointData)
        {
            Contract.Requires(endpointData != null, "EndpointData cannot be null.");

            var e = new EndpointMessageEventArgs();
            e.Items.Add(endpointData);

            // With no subscribers, the call returns having done nothing beyond the null check.
            if (OnDoAction != null)
            {
                OnDoAction(this, e);
            }
        }

        public void ApplyPolicy(EndpointData endpointData)
        {
            Contract.Requires(endpointData != null, "EndpointData cannot be null.");

            var e = new EndpointMessageEventArgs();
            e.Items.Add(endpointData);

            if (OnApplyPolicy != null)
            {
                OnApplyPolicy(this, e);
            }
        }

        public virtual void StatusChanged(Endpoint endpoint, Stream status)
        {
            log.Debug("MessageReceiverBase.StatusChanged : This method is not supported");
        }

        public virtual void EventReceived(Endpoint endpoint, Stream eventData)
        {
            log.Debug("MessageReceiverBase.StatusChanged : This method is not supported");
        }
    }
}
