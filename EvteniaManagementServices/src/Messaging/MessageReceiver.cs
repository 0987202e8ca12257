/*
 * Declares how endpoint messages are handled: status and event data come in as streams tied to an
 * Endpoint, while action and policy requests are raised as events with EndpointMessageEventArgs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using log4net;

using Evtenia.Management.Data;
using Evtenia.Management.Data.DataControl;
using Evtenia.Management.DataControl;
using Evtenia.Management.Data.DeviceControl;
using Evtenia.Management.DeviceControl;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Patch;
using Spring.Context;
using Spring.Context.Support;

namespace Evtenia.Management.Services.Messaging
{
    public interface IMessageReceiver
    {
        event EventHandler<EndpointMessageEventArgs> OnDoAction;
        event EventHandler<EndpointMessageEventArgs> OnApplyPolicy;
        void StatusChanged(Endpoint ep,Stream status);
        void EventReceived(Endpoint ep, Stream eventDetails);
    }

    /// <summary>
    /// Internal because it has no access modifier; its four kinds share names with the receiver's
    /// two calls and two events.
    /// </summary>
    enum PacketType
    {
        Event, Status, DoAction, ApplyPolicy
    }

    /// <summary>
    /// Handlers get a whole batch of packets in one call.
    /// </summary>
    delegate void SendDataPacketEvent(IEnumerable<MessagePacket> packets);
 }
