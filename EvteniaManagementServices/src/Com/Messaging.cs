/*
 * Bridges a COM host and the internal message Handler in both directions. Inbound, the host's
 * parallel arrays of addresses, applications, packet types and data become a list of MessagePacket
 * objects handed to Handler.Dispatch. Outbound, packets raised by the Handler's SendDataPacket
 * event are flattened back into parallel arrays and passed to the host's Sink. Handler must be set
 * before AfterPropertiesSet runs, because that subscription opens the outbound path.
 */
using System;
using System.Collections.Generic;
using log4net;
using Evtenia.Management.Common;
using Spring.Objects.Factory;
using Evtenia.Management.Services.Messaging;
using IO = System.IO;
using PacketType = Evtenia.Management.Services.Com.PacketType;

namespace Evtenia.Management.Services.Com
{
    internal class Messaging : IMessaging, IInitializingObject
    {
        private static readonly ILog log = LogManager.GetLogger(
                                              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Handler handler;
        private IMessagingEvents sink;

        #region IMessaging Members

        public String[] GetRegisteredApplications()
        {
            // The collection is copied into a new array of its current size, so the caller gets a
            // plain array rather than the Handler's collection.
            ICollection<String> registeredApplicationsCopy = Handler.RegisteredApplications; //prevent collection changing whilst iterating
            String[] registeredApplications = new String[registeredApplicationsCopy.Count];
            registeredApplicationsCopy.CopyTo(registeredApplications, 0);

            return registeredApplications;
        }

        public void SyncronouslyProcessDataPackets(String[] rmsAddresses, String[] applications,
                                                   PacketType[] types, Object[] data)
        {
            Contract.Requires(rmsAddresses != null, "rmsAddresses must be supplied");
            Contract.Requires(applications != null, "applications must be supplied");
            Contract.Requires(types != null, "types must be supplied");
            Contract.Requires(data != null, "Data must be supplied");
            // The four arrays are parallel, with index i of each describing the same packet, so
            // they must all have the same length; empty arrays dispatch an empty list.
            Contract.Requires(
                (data.Length == rmsAddresses.Length) &&
                (data.Length == applications.Length) &&
                (data.Length == types.Length));

            log.Debug(String.Format("Processing {0} message packets", data.Length));

            List<MessagePacket> packets = new List<MessagePacket>(data.Length);

            for (int i = 0; i < data.Length; i++)
            {
                // The COM enum value is converted to the internal PacketType by its underlying
                // number, so both enums must keep matching values.
                Evtenia.Management.Services.Messaging.PacketType type = (Evtenia.Management.Services.Messaging.PacketType)types[i];

                // Only Event and Status packets are accepted inbound; any other type is logged and
                // skipped, so packets may hold fewer entries than data.
                if (type != Evtenia.Management.Services.Messaging.PacketType.Event && type != Evtenia.Management.Services.Messaging.PacketType.Status)
                {
                    log.InfoFormat(String.Format("Ignoring unknown message type from {0} {1}",
                            applications[i], rmsAddresses[i]));

                    continue;

                }

                // A null data element becomes a null stream; otherwise the element is treated as a
                // byte array and wrapped in a MemoryStream.
                packets.Add(new MessagePacket(
                    applications[i],
                    new Evtenia.Management.Endpoint(rmsAddresses[i]),
                    data[i] == null ? null : new IO.MemoryStream(data[i] as byte[]),
                    type));
                log.Debug(String.Format("Added Packet {0}", packets[packets.Count - 1].ToString()));
            }

            try
            {
                Handler.Dispatch(packets);
            }
            catch (Exception e)
            {
                log.Error("Exception raised whilst processing messages:", e);
                throw;
            }

        }

        public IMessagingEvents Sink
        {
            get
            {
                int retryCount = 0;
                // Waits for the host to set the sink, sleeping one second per pass; the break
                // comes on the pass where retryCount has reached 20, so the getter blocks for
                // about 21 seconds at most and then returns null.
                while (sink == null)
                {
                    log.Info("Sink is not ready. Sleeping.");
                    System.Threading.Thread.Sleep(1000);                    
                    if (retryCount >= 20)
                    {
                        if (sink == null)
                            break;
                    }
                    retryCount++;                    
                }
                if (sink != null)
                    log.Info("Message Sink is ready.");
                else
                    log.Info("Message sink is not ready.");
                return sink;
            }
            set
            {
                sink = value;
            }
        }

        #endregion IMessaging Members
        #region Properties

        internal Handler Handler
        {
            get { return handler; }
            set { handler = value; }
        }

        #endregion Properties

        #region IInitializingObject

        /// <summary>
        /// Registers the object to receive DoActions.
        /// </summary>
        public void AfterPropertiesSet()
        {
            // Spring calls this after injecting properties, so handler is already set here;
            // without this subscription outbound packets never reach the Sink.
            handler.SendDataPacket += handler_SendDataPacket;
        }

        #endregion IInitializingObject

        internal virtual void handler_SendDataPacket(IEnumerable<MessagePacket> packets)
        {
            // These four lists grow together, one entry per forwarded packet, so their indexes
            // stay aligned when turned into arrays.
            IList<String> targets = new List<String>();
            IList<string> applications = new List<String>();
            IList<PacketType> types = new List<PacketType>();
            IList<Object> data = new List<Object>();

            Byte[] dataBuffer;

            foreach (MessagePacket packet in packets)
            {
                // Only DoAction and ApplyPolicy go outbound, mapped to the COM PacketType; for any
                // other type, continue skips adding endpoint, application and data, which keeps
                // the lists aligned.
                switch (packet.Type)
                {
                    case Evtenia.Management.Services.Messaging.PacketType.DoAction:
                        types.Add(PacketType.DoAction);
                        break;
                    case Evtenia.Management.Services.Messaging.PacketType.ApplyPolicy:
                        types.Add(PacketType.ApplyPolicy);
                        break;
                    default:
                        log.InfoFormat(String.Format("Ignoring unknown message type from {0} {1}",
                                packet.Application, packet.Endpoint));
                        continue;
                }

                targets.Add(packet.Endpoint.Address);
                applications.Add(packet.Application);
                
                // The buffer is sized to the whole stream length and filled by one Read from the
                // stream's current position.
                dataBuffer = new Byte[packet.Data.Length];
                packet.Data.Read(dataBuffer, 0, (int)packet.Data.Length);
                data.Add(dataBuffer);
                
                log.Info(String.Format("Marshaling a {0} message for {1} on {2} data size {3}",
                    packet.Type, packet.Application, packet.Endpoint, packet.Data.Length));
            }

            String[] targetsArray = new String[targets.Count];
            targets.CopyTo(targetsArray, 0);

            string[] applicationsArray = new string[applications.Count];
            applications.CopyTo(applicationsArray, 0);

            PacketType[] typesArray = new PacketType[types.Count];
            types.CopyTo(typesArray, 0);

            object[] dataArray = new object[data.Count];
            data.CopyTo(dataArray, 0);

            try
            {
                // Sink is called even when every packet was skipped, with empty arrays, and its
                // getter may block. A SystemException from the host is logged and swallowed; other
                // exceptions propagate to the event raiser.
                Sink.SendDataPackets(targetsArray, applicationsArray, typesArray, dataArray);
            }
            catch (SystemException ex)
            {
                log.ErrorFormat("Message cannot be sent. exception occured : {0}", ex);
                log.Warn("The above exception has been swallowed");
            }
        }



    }
}
