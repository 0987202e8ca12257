/*
 * COM-visible contract that propagates subscriptions to one server, or updates policies that
 * reference a subscription policy; each call can also request an update.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("0734208E-AEBF-45b1-803D-9248DE4DF425")]
    public interface IAutomaticSubscriptionsAgent
    {
        void PropagateSubscriptionsForServer(string serverIdentityTagArg, bool requestUpdateArg);
        void UpdatePoliciesReferencingSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg, bool requestUpdateArg);
    }
}
