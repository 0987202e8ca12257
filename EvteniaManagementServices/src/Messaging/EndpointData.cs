/*
 * Pairs one endpoint with a stream of data, and EndpointMessageEventArgs carries a list of such
 * pairs as the payload of receiver events. Handler turns each listed pair into one outgoing
 * MessagePacket, tagged with the application that raised the event.
 */
namespace Evtenia.Management.Services.Messaging
{
    using System.Collections.Generic;
    using System.IO;
    using System;

    /// <summary>
    /// Event Arguments for the MessageReceiver
    /// </summary>
    public sealed class EndpointData
    {
        private Endpoint ep;
        private Stream data;

        /// <summary>
        /// Endpoint
        /// </summary>
        public Endpoint Endpoint
        {
            get
            {
                return this.ep;
            }

            set
            {
                this.ep = value;
            }
        }

        /// <summary>
        /// Data
        /// </summary>
        public Stream Data
        {
            get
            {
                return this.data;
            }

            set
            {
                this.data = value;
            }
        }
    }

    public sealed class EndpointMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Items
        /// </summary>
        public IList<EndpointData> Items
        {
            get
            {
                return this.items;
            }

            set
            {
                this.items = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so a new instance can be enumerated without a null check unless
        /// the setter later assigns null.
        /// </summary>
        private IList<EndpointData> items = new List<EndpointData>();
    }
}
