using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Updates server domain objects from status data and status data
    /// from server domain objects.
    /// </summary>
    [global::System.CLSCompliant(false)]
    public class ServerObjectUpdater : IObjectUpdater<Server, status>, IObjectUpdater<IServer, status>
    {
        private readonly SddmaScribe<status> statusScribe;

        /// <summary>
        /// Initializes a new instance of the ServerObjectUpdater class.
        /// </summary>
        public ServerObjectUpdater()
        {
            statusScribe = new SddmaScribe<status>(Encoding.Unicode);
        }

        /// <summary>
        /// Updates a domain object with data.
        /// </summary>
        /// <param name="domainObject">The domain object to update</param>
        /// <param name="data">The data to be used for updating the domain object</param>
        public void UpdateObjectFromData(Server domainObject, status data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            UpdateObjectFromData(domainObject as IServer, data);
        }

        /// <summary>
        /// Updates the data with the domain object.
        /// </summary>
        /// <param name="data">The data to update.</param>
        /// <param name="domainObject">The domain object to be used for updating the data</param>
        public void UpdateDataFromObject(status data, Server domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject != null);
            UpdateDataFromObject(data, domainObject as IServer);
        }

        /// <summary>
        /// Updates a domain object with data.
        /// </summary>
        /// <param name="domainObject">The domain object to update</param>
        /// <param name="data">The data to be used for updating the domain object</param>
        public void UpdateObjectFromData(IServer domainObject, status data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);

            UpdateManagerStatus updateManagerStatus = ExtractUpdateManagerStatus(data);
            ServerStatus status = new ServerStatus();

            if (!String.IsNullOrEmpty(updateManagerStatus.status))
            {
                var statusList = updateManagerStatus.status.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(match => { return match.Trim(); }).ToList();
                status.RebootRequired = statusList.Contains("RestartRequired");
            }

            ICredentials defaultShareCredentials = null;
            if(ExtractDefaultShareCredentials(updateManagerStatus, out defaultShareCredentials))
            {
                status.LastReceivedDefaultShareCredentials = defaultShareCredentials;
            }

            DateTime lastProgramsUpdateFinishedTime=DateTime.MinValue;
            DateTime lastProgramsDataDeliveredTime=DateTime.MinValue;
            ExtractProgramsUpdateOperationTime(updateManagerStatus, out lastProgramsUpdateFinishedTime, out lastProgramsDataDeliveredTime);
            status.ProgramsUpdateFinishedTime = lastProgramsUpdateFinishedTime;
            status.ProgramsDataDeliveredTime = lastProgramsDataDeliveredTime;

            DateTime lastSupplementsUpdateFinishedTime=DateTime.MinValue;
            DateTime lastSupplementsDataDeliveredTime=DateTime.MinValue;
            ExtractSupplementsUpdateOperationTime(updateManagerStatus, out lastSupplementsUpdateFinishedTime, out lastSupplementsDataDeliveredTime);
            status.SupplementsUpdateFinishedTime = lastSupplementsUpdateFinishedTime;
            status.SupplementsDataDeliveredTime = lastSupplementsDataDeliveredTime;

            UpdateOperationResult lastProgramsUpdateOperationResult = UpdateOperationResult.NotAvailable;
            ExtractProgramsUpdateOperationResult(updateManagerStatus, out lastProgramsUpdateOperationResult);
            status.ProgramsUpdateOperationResult = lastProgramsUpdateOperationResult;

            UpdateOperationResult lastSupplementsUpdateOperationResult = UpdateOperationResult.NotAvailable;
            ExtractSupplementsUpdateOperationResult(updateManagerStatus, out lastSupplementsUpdateOperationResult);
            status.SupplementsUpdateOperationResult = lastSupplementsUpdateOperationResult;

            status.SoftwareVersion = ExtractSoftwareVersion(updateManagerStatus);

            ExtractLastDistributionData(updateManagerStatus, status.DeliveryFinishedTimes, status.DataDeliveredTimes, status.DeliveryResults);

            ExtractPolicyComplianceData(data, status.PolicyComplianceData);

            // Convert back to the string form for serialization.
            status.Xml = statusScribe.ToXml(data);
            Contract.Assert(status != null);
            domainObject.Status = status;
        }

        /// <summary>
        /// Updates the data with the domain object.
        /// </summary>
        /// <param name="data">The data to update.</param>
        /// <param name="domainObject">The domain object to be used for updating the data</param>
        public void UpdateDataFromObject(status data, IServer domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            Contract.Assert(domainObject.Status != null);
            Contract.Assert(!String.IsNullOrEmpty(domainObject.Status.Xml));

            status statusData = statusScribe.FromXml(domainObject.Status.Xml);
            Contract.Assert(statusData != null);

            // Update only the properties that can be changed from the server object
            data.CompRes = statusData.CompRes;
            data.Item = statusData.Item;
            data.type = statusData.type;
            data.version = statusData.version;

            Contract.Ensures(data != null);
        }

        private static bool TryParseDateTime(string candidate, out DateTime result)
        {
            if (DateTime.TryParse(candidate, out result))
            {
                // The following does not modify "result", but returns a
                // semantically equivalent DateTime with Kind set to Utc. 
                DateTime.SpecifyKind(result, DateTimeKind.Utc);
                return true;
            }

            return false;
        }

        private static UpdateManagerStatus ExtractUpdateManagerStatus(status statusData)
        {
            Contract.Requires(statusData != null);

            // Check for valid status data.
            if (statusData.type != "sddm" || statusData.Item == null)
            {
                throw new InvalidOperationException("Invalid status data.");
            }
            UpdateManagerStatus updateManagerStatus = statusData.Item as UpdateManagerStatus;
            if (updateManagerStatus == null)
            {
                throw new InvalidOperationException("Invalid status data. Missing updateManager status.");
            }

            Contract.Ensures(updateManagerStatus != null);
            return updateManagerStatus;
        }

        private static bool ExtractDefaultShareCredentials(UpdateManagerStatus updateManagerStatus, out ICredentials defaultShareCredentials)
        {
            Contract.Requires(updateManagerStatus != null);

            defaultShareCredentials = Credentials.CreateDefault();
            if (updateManagerStatus.defaultShare != null)
            {
                // Copy over user name and password.
                defaultShareCredentials.UserName = updateManagerStatus.defaultShare.user ?? String.Empty;
                defaultShareCredentials.Password = updateManagerStatus.defaultShare.password ?? String.Empty;
                return true;
            }

            return false;           
        }
        
        private static bool ExtractProgramsUpdateOperationTime(UpdateManagerStatus updateManagerStatus, out DateTime lastProgramsUpdateFinishedTime,out DateTime lastProgramsDataDeliveredTime)
        {
            Contract.Requires(updateManagerStatus != null);
            lastProgramsUpdateFinishedTime = DateTime.MinValue;
            lastProgramsDataDeliveredTime = DateTime.MinValue;
            
            foreach (UpdateOperationStatus updateOperation in updateManagerStatus.updateOperation ?? new UpdateOperationStatus[0])
            {
                if (updateOperation.id == "programsUpdate")
                {
                    TryParseDateTime(updateOperation.lastNonNullFinishedAt, out lastProgramsDataDeliveredTime);
                    // If the update is currently ongoing then ignore the result of any previous 
                    // update operation.
                    if (updateOperation.finishedResult != null)
                    {
                        if (TryParseDateTime(updateOperation.lastFinishedAt, out lastProgramsUpdateFinishedTime))
                        {
                            return true;
                        }
                    }
                    break;
                }
            }

            return false;
        }
        
        private static bool ExtractSupplementsUpdateOperationTime(UpdateManagerStatus updateManagerStatus, out DateTime lastSupplementsUpdateFinishedTime, out DateTime lastSupplementsDataDeliveredTime)
        {
            Contract.Requires(updateManagerStatus != null);
            lastSupplementsUpdateFinishedTime = DateTime.MinValue;
            lastSupplementsDataDeliveredTime = DateTime.MinValue;

            foreach (UpdateOperationStatus updateOperation in updateManagerStatus.updateOperation ?? new UpdateOperationStatus[0])
            {
                if (updateOperation.id == "supplementsUpdate")
                {
                    TryParseDateTime(updateOperation.lastNonNullFinishedAt, out lastSupplementsDataDeliveredTime);
                    // If the update is currently ongoing then ignore the result of any previous 
                    // update operation.
                    if (updateOperation.finishedResult != null)
                    {
                        if (TryParseDateTime(updateOperation.lastFinishedAt, out lastSupplementsUpdateFinishedTime))
                        {
                            return true;
                        }
                    }
                    break;
                }
            }

            return false;
        }

        private static bool ExtractProgramsUpdateOperationResult(UpdateManagerStatus updateManagerStatus, out UpdateOperationResult lastProgramsUpdateOperationResult)
        {
            Contract.Requires(updateManagerStatus != null);
            lastProgramsUpdateOperationResult = UpdateOperationResult.NotAvailable;

            foreach (UpdateOperationStatus updateOperation in updateManagerStatus.updateOperation ?? new UpdateOperationStatus[0])
            {
                if (updateOperation.id == "programsUpdate")
                {
                    if (updateOperation.finishedResult != null)
                    {
                        lastProgramsUpdateOperationResult = ServerStatus.ParseUpdateOperationResult(updateOperation.finishedResult);
                        return true;
                    }
                    break;
                }
            }

            return false;
        }

        private static bool ExtractSupplementsUpdateOperationResult(UpdateManagerStatus updateManagerStatus, out UpdateOperationResult lastSupplementsUpdateOperationResult)
        {
            Contract.Requires(updateManagerStatus != null);
            lastSupplementsUpdateOperationResult = UpdateOperationResult.NotAvailable;

            foreach (UpdateOperationStatus updateOperation in updateManagerStatus.updateOperation ?? new UpdateOperationStatus[0])
            {
                if (updateOperation.id == "supplementsUpdate")
                {
                    if (updateOperation.finishedResult != null)
                    {
                        lastSupplementsUpdateOperationResult = ServerStatus.ParseUpdateOperationResult(updateOperation.finishedResult);
                        return true;
                    }
                    break;
                }
            }

            return false;
        }

        private static void ExtractPolicyComplianceData(status statusData, Dictionary<PolicyType, PolicyComparisonResult> policyComplianceData)
        {
            Contract.Requires(statusData != null);
            Contract.Requires(policyComplianceData != null);

            policyComplianceData.Clear();
            foreach (CompRes compRes in statusData.CompRes ?? new CompRes[0])
            {
                var policyType = (PolicyType)compRes.policyType;
                var res = ComparisonResult.NoRef;
                if (compRes.ResSpecified)
                {
                    res = compRes.Res;
                }
                policyComplianceData.Add(policyType, (PolicyComparisonResult)res);
            }

            Contract.Ensures(policyComplianceData != null);
        }

        private static string ExtractSoftwareVersion(UpdateManagerStatus updateManagerStatus)
        {
            Contract.Requires(updateManagerStatus != null);

            Contract.Ensures(!String.IsNullOrEmpty(updateManagerStatus.softwareVersion));
            return updateManagerStatus.softwareVersion;
        }

        private static void ExtractLastDistributionData(
            UpdateManagerStatus updateManagerStatus,
            Dictionary<string, List<KeyValuePair<string, DateTime>>> deliveryFinishedTimes,
            Dictionary<string, List<KeyValuePair<string, DateTime>>> dataDeliveredTimes,
            Dictionary<string, List<KeyValuePair<string, DistributionDeliveryResult>>> deliveryResults)
        {
            Contract.Requires(updateManagerStatus != null);
            Contract.Requires(deliveryFinishedTimes != null);
            Contract.Requires(dataDeliveredTimes != null);
            Contract.Requires(deliveryResults != null);

            deliveryFinishedTimes.Clear();
            dataDeliveredTimes.Clear();
            deliveryResults.Clear();
            foreach (DistributionGroupStatus distributionGroupStatus in updateManagerStatus.distributionGroup ?? new DistributionGroupStatus[0])
            {
                if (!deliveryFinishedTimes.ContainsKey(distributionGroupStatus.id))
                {
                    deliveryFinishedTimes.Add(distributionGroupStatus.id, new List<KeyValuePair<string, DateTime>>());
                }
                if (!dataDeliveredTimes.ContainsKey(distributionGroupStatus.id))
                {
                    dataDeliveredTimes.Add(distributionGroupStatus.id, new List<KeyValuePair<string, DateTime>>());
                }
                if (!deliveryResults.ContainsKey(distributionGroupStatus.id))
                {
                    deliveryResults.Add(distributionGroupStatus.id, new List<KeyValuePair<string, DistributionDeliveryResult>>());
                }
                foreach (DistributionStatus distributionStatus in distributionGroupStatus.distribution
                                                                    ?? new DistributionStatus[0])
                {
                    DateTime lastDeliveryAt = DateTime.MinValue;
                    TryParseDateTime(distributionStatus.lastDeliveryAt, out lastDeliveryAt);
                    deliveryFinishedTimes[distributionGroupStatus.id].Add(new KeyValuePair<string, DateTime>(distributionStatus.subscriptionId, lastDeliveryAt));
                    DateTime lastNonNullDeliveryAt = DateTime.MinValue;
                    TryParseDateTime(distributionStatus.lastNonNullDeliveryAt, out lastNonNullDeliveryAt);
                    dataDeliveredTimes[distributionGroupStatus.id].Add(new KeyValuePair<string, DateTime>(distributionStatus.subscriptionId, lastNonNullDeliveryAt));
                    deliveryResults[distributionGroupStatus.id].Add(
                        new KeyValuePair<string, DistributionDeliveryResult>(
                            distributionStatus.subscriptionId
                            , distributionStatus.deliveryResult != null ? ServerStatus.ParseDistributionDeliveryResult(distributionStatus.deliveryResult)
                                : DistributionDeliveryResult.NotAvailable));
                }
            }
            Contract.Ensures(deliveryFinishedTimes != null);
            Contract.Ensures(dataDeliveredTimes != null);
            Contract.Ensures(deliveryResults != null);
        }

    }
}
