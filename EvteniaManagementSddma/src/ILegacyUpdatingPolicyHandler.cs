/*
 * COM-visible contract keyed by updating-policy id. It reads and writes the linked
 * subscription-policy id and generates a legacy name and XML text for that policy.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("8979E0D2-CA35-45c8-8A20-C54816325CCF")]
    public interface ILegacyUpdatingPolicyHandler
    {
        int GetAssociatedSubscriptionPolicyId(int updatingPolicyIdArg);

        void SetAssociatedSubscriptionPolicyId(int updatingPolicyIdArg, int subscriptionPolicyIdArg);

        string GenerateLegacyUpdatingPolicyName(int updatingPolicyIdArg);
        
        string GenerateLegacyUpdatingPolicyXml(int updatingPolicyIdArg);
    }
}
