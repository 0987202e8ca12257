/*
 * Adds audit events for SDDMA policy deletes, edits, inserts, assignments, duplicates and renames
 * to an AuditEventBatch supplied by the caller. Each Create...Event method wraps its Add call in a
 * catch-all, so a failing lookup or batch never reaches the operation being audited; a null policy
 * argument, or an object that is not a server policy, means no event. Policy names written to the
 * audit go through GetPolicyNameForAuditing, which replaces the name of a type's default policy
 * with a fixed label. That check chains IsDefaultPolicy, GetPolicyId and IPolicyDao lookups, each
 * turning any exception into false or null.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    internal static class SddmaAuditingHelper
    {
        /// <summary>
        /// Labels written in place of a default policy's own name: "Recommended" for computer
        /// updating policies and "Default" for every other type.
        /// </summary>
        private const string k_DefaultPolicyName = "Default";
        private const string k_UpdRecommendationPolicyName = "Recommended";

        /// <summary>
        /// Records the server's name rather than the policy name, along with the numeric policy
        /// type and no content.
        /// </summary>
        internal static void CreateDeletePolicyEvent(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            try
            {
                IServerPolicy policy = domainObject as IServerPolicy;
                if (policy != null)
                {
                    auditEventBatch.Add(AuditAction.Delete, AuditTargetType.SddmaPolicy, policy.Server.Name, AuditParameterType.NotApplicable, String.Empty, (int)policy.PolicyType, "");
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Uses the audit name, so deleting a type's default policy is recorded under its label
        /// rather than its stored name.
        /// </summary>
        internal static void CreateDeletePolicyEvent(IPolicyDto policyDto, IPolicyDao policyDao, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policyDto != null)
                {
                    auditEventBatch.Add(AuditAction.Delete, AuditTargetType.SddmaPolicy, GetPolicyNameForAuditing(policyDto, policyDao), AuditParameterType.NotApplicable, String.Empty, policyDto.Type, "");
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Uses the supplied computer name as the target instead of a looked-up policy name, and
        /// records the policy XML.
        /// </summary>
        internal static void CreateUpdatePolicyEvent(IComputerBasedPolicyDto policyDto, string computerName, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policyDto != null)
                {
                    auditEventBatch.Add(AuditAction.Edit, AuditTargetType.SddmaPolicy, computerName, AuditParameterType.NotApplicable, String.Empty, policyDto.Type, policyDto.ContentXml);
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Same as the insert event below except for the Edit action; both record the content XML.
        /// </summary>
        internal static void CreateUpdatePolicyEvent(IPolicyDto policyDto, IPolicyDao policyDao, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policyDto != null)
                {
                    auditEventBatch.Add(AuditAction.Edit, AuditTargetType.SddmaPolicy, GetPolicyNameForAuditing(policyDto, policyDao), AuditParameterType.NotApplicable, String.Empty, policyDto.Type, policyDto.ContentXml);
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        internal static void CreateInsertPolicyEvent(IPolicyDto policyDto, IPolicyDao policyDao, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policyDto != null)
                {
                    auditEventBatch.Add(AuditAction.Insert, AuditTargetType.SddmaPolicy, GetPolicyNameForAuditing(policyDto, policyDao), AuditParameterType.NotApplicable, String.Empty, policyDto.Type, policyDto.ContentXml);
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Only assignment records a computer target: the server name goes in the parameter slot
        /// and the policy blob as content.
        /// </summary>
        internal static void CreateAssignPolicyEvent(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            try
            {
                IServerPolicy policy = domainObject as IServerPolicy;
                if (policy != null)
                {
                    auditEventBatch.Add(AuditAction.Assign, AuditTargetType.SddmaPolicy, policy.Name, AuditParameterType.ComputerTarget, policy.Server.Name, (int)policy.PolicyType, policy.Blob);
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// The source name duplicatedFrom becomes the target and the new copy's name the parameter;
        /// both go through default-name replacement using the new policy's type.
        /// </summary>
        internal static void CreateDuplicatePolicyEvent(IPolicyDto policyDto, IPolicyDao policyDao, string duplicatedFrom, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policyDto != null)
                {
                    auditEventBatch.Add(AuditAction.Duplicate, AuditTargetType.SddmaPolicy, GetPolicyNameForAuditing(duplicatedFrom, policyDto.Type, policyDao), AuditParameterType.OtherPolicyName, GetPolicyNameForAuditing(policyDto, policyDao), policyDto.Type, "");
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Records the previous name as target and the new name as parameter; no default-label
        /// replacement is applied here.
        /// </summary>
        internal static void CreateRenamePolicyEvent(Policy policy, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policy != null)
                {
                    auditEventBatch.Add(AuditAction.Rename, AuditTargetType.SddmaPolicy, policy.PreviousName, AuditParameterType.OtherPolicyName, policy.Name, (int)policy.PolicyType, "");
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        /// <summary>
        /// Same name pairing as a rename, but with the Edit action and the type and content taken
        /// from policyDto.
        /// </summary>
        internal static void CreateEditWithRenamePolicyEvent(Policy policy, IPolicyDto policyDto, AuditEventBatch auditEventBatch)
        {
            try
            {
                if (policy != null)
                {
                    auditEventBatch.Add(AuditAction.Edit, AuditTargetType.SddmaPolicy, policy.PreviousName, AuditParameterType.OtherPolicyName, policy.Name, policyDto.Type, policyDto.ContentXml);
                }
            }
            catch (Exception)
            {
                //Failure to audit should not impact the operation.
            }
        }

        internal static string GetPolicyNameForAuditing(IPolicyDto policyDto, IPolicyDao policyDao)
        {//returns a dynamic name if policy instance is a default policy
            return GetPolicyNameForAuditing(policyDto.Name, policyDto.Type, policyDao);
        }

        /// <summary>
        /// Example: a ComputerUpdating policy that is its type's default audits as "Recommended",
        /// the default of any other type as "Default", and any other policy keeps its name. A
        /// failed lookup counts as not default, so the real name is used.
        /// </summary>
        internal static string GetPolicyNameForAuditing(string policyName, int policyType, IPolicyDao policyDao)
        {
            if (policyType == (int) PolicyType.ComputerUpdating)
            {
                return IsDefaultPolicy(policyName, policyType, policyDao) ? k_UpdRecommendationPolicyName : policyName;
            }
            return IsDefaultPolicy(policyName, policyType, policyDao) ? k_DefaultPolicyName : policyName;
        }

        /// <summary>
        /// Resolves the name to an id and then compares it with the type's default id; a null id
        /// makes Value throw, which is caught and gives false.
        /// </summary>
        internal static bool IsDefaultPolicy(string policyName, int policyType, IPolicyDao policyDao)
        {
            try
            {
                int policyId = GetPolicyId(policyName, policyType, policyDao).Value;
                return IsDefaultPolicy(policyId, policyType, policyDao);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the DAO's default id for the type equals policyId; a DAO failure gives
        /// false.
        /// </summary>
        internal static bool IsDefaultPolicy(int policyId, int policyType, IPolicyDao policyDao)
        {
            try
            {
                return policyDao.GetDefaultPolicyId(policyType) == policyId;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception from the fetch or from reading Id gives null.
        /// </summary>
        internal static int? GetPolicyId(string policyName, int policytype, IPolicyDao policyDao)
        {
            try
            {
                return policyDao.FetchByTypeAndName(policytype, policyName).Id;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
