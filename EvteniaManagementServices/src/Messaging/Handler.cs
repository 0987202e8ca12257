namespace Evtenia.Management.Services.Messaging
{
    using System;
    using System.Collections.Generic;
    using log4net;
    using System.Reflection;
    using System.Diagnostics.Contracts;
    using Spring.Objects.Factory;

    /// <summary>
    /// Wires each configured receiver to this handler and sends incoming packets to the receiver
    /// registered for their application.
    /// </summary>
    internal class Handler : IInitializingObject
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs once after Spring sets Receivers; adding receivers later leaves them unsubscribed
        /// and missing from the reverse map.
        /// </summary>
        public void AfterPropertiesSet()
        {
            log.Info(string.Format("Number of receivers registered {0}", receivers.Count));

            foreach (string application in this.receivers.Keys)
            {
                IMessageReceiver mr = this.receivers[application];

                log.Info(string.Format("Registering for events from: {0} to : {1}", mr, application));
                mr.OnDoAction += new EventHandler<EndpointMessageEventArgs>(this.receiver_OnDoAction);
                mr.OnApplyPolicy += new EventHandler<EndpointMessageEventArgs>(this.receiver_OnApplyPolicy);
                // The reverse map lets an event handler find the application name from the
                // receiver that raised the event; each receiver may appear only once, or Add
                // throws.
                receiversReverse.Add(mr, application);
            }
        }

        private IDictionary<string, IMessageReceiver> receivers = new Dictionary<string, IMessageReceiver>();

        private IDictionary<object, string> receiversReverse = new Dictionary<object, string>();

        private IEnumerable<MessagePacket> MakeSendPackets(PacketType type, string application,
                                                           EndpointMessageEventArgs args)
        {
            foreach (EndpointData data in args.Items)
            {
                yield return new MessagePacket(application, data.Endpoint, data.Data, type);
            }
        }

        /// <summary>
        /// Handle even handler, Send "DoAction" event to RMS for execute for requested endpoint
        /// </summary>
        /// <param name="sender">string, Application name, will be used for log tracking</param>
        /// <param name="e">EndpointMessageEventArgs, event data to sent to RMS</param>
        private void receiver_OnDoAction(object sender, EndpointMessageEventArgs e)
        {
            log.Info(string.Format("Received \"do action\" from {0} details {1}", sender, e));
            // A sender not registered in AfterPropertiesSet throws KeyNotFoundException here.
            this.SendDataPacket(MakeSendPackets(PacketType.DoAction, receiversReverse[sender], e));
        }

        /// <summary>
        /// Handle even handler, Send "apply policy" event to RMS for execute for requested endpoint
        /// </summary>
        /// <param name="sender">string, Application name, will be used for log tracking</param>
        /// <param name="e">EndpointMessageEventArgs, event data to sent to RMS for apply policy in endpoint</param>
        private void receiver_OnApplyPolicy(object sender, EndpointMessageEventArgs e)
        {
            log.Info(string.Format("Received \"apply policy\" from {0} details {1}", sender, e));
            this.SendDataPacket(MakeSendPackets(PacketType.ApplyPolicy, this.receiversReverse[sender], e));
        }

        /// <summary>
        /// A thread safe enumerable of application ids that have registered protocol messengers.
        /// </summary>
        public virtual ICollection<string> RegisteredApplications
        {
            // The lock covers only reading the Keys property; the live key collection is handed
            // out unlocked.
            get { lock (this.receivers) { return this.receivers.Keys; } }
        }

        /// <summary>
        /// Receivers
        /// </summary>
        public IDictionary<string, IMessageReceiver> Receivers
        {
            get
            {
                return this.receivers;
            }

            set
            {
                this.receivers = value;
            }
        }

        /// <summary>
        /// This needs to be a Spring configured thread safe function.
        /// </summary>
        /// <param name="packets">
        /// Packets: a collection of messages to be dispatched to the appropriate recipients.
        /// </param>
        public virtual void Dispatch(IEnumerable<MessagePacket> packets)
        {
            Contract.Requires(packets != null);

            bool failedToProcess = false;
            List<string> failures = new List<string>();

            foreach (MessagePacket packet in packets)
            {
                Contract.Requires((packet.Type == PacketType.Event) || (packet.Type == PacketType.Status));

                // While in the context of any lock, get a bunch of state
                bool relevant = false;
                IMessageReceiver receiver;
                lock (this.receivers) { relevant = this.receivers.TryGetValue(packet.Application, out receiver); }
                if (relevant)
                {
                    // The start position is saved so a failed packet's XML can be read again from
                    // the same place for the log.
                    long savedPosition = packet.Data == null ? -1 : packet.Data.Position;
                    Contract.Assert(receiver != null);

                    try
                    {
                        switch (packet.Type)
                        {
                            case PacketType.Event:
                                receiver.EventReceived(packet.Endpoint, packet.Data);
                                break;

                            case PacketType.Status:
                                receiver.StatusChanged(packet.Endpoint, packet.Data);
                                break;

                            default:
                                log.Info(string.Format("There is no function for packet type{0}", packet.Type));
                                break;
                        }
                    }
                    catch (SECException e)
                    {
                        // SECException is logged as a warning and does not count as a failure.
                        log.Warn("SECException while processing message, suppressing.", e);
                    }
                    catch (Exception e)
                    {
                        string data = "Empty XML Stream";
                        if (savedPosition != -1)
                        {
                            packet.Data.Seek(savedPosition, System.IO.SeekOrigin.Begin);
                            data = new System.IO.StreamReader(packet.Data).ReadToEnd();
                        }

                        log.Error(string.Format("Exception while processing message, suppressing. Details: \n{0}", data), e);
                        failedToProcess = true;
                        failures.Add(receiver.GetType().ToString());
                        // Only general exceptions are collected; the batch then ends in one
                        // GeneralException listing the failed receiver types.
                        continue;
                    }
                }
                else
                {
                    log.Info(string.Format("There is no receiver for application {0}", packet.Application));
                }
            }

            if (failedToProcess)
            {
                string failuresMessage =
                    string.Format("The following receivers failed to process the data packets: {0}",
                                  string.Join(", ", failures.ToArray()));
                log.Error(failuresMessage);
                throw new GeneralException(failuresMessage);
            }
        }

        /// <summary>
        /// Send data to RMS, Fires whenever data needs to get sent to an endpoint from a receiver.
        /// </summary>
        public virtual event SendDataPacketEvent SendDataPacket;
    }
}
