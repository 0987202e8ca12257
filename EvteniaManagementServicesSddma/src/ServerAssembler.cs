/*
 * Converts between Server domain objects and Sddma server DTOs in both directions.
 * CreateDomainObject builds a Server from the DTO's ExternalKey and forces its Id. It then hands
 * off to UpdateDomainObject, which copies the plain fields, parses StatusXml into a status object
 * for the object updater, and casts the stored migration integers to enums.
 * UpdateDataTransferObject writes the other way and turns "no value" times into
 * DefaultValues.DbDateTime. The scribe and updater are built once per assembler and reused on
 * every call.
 */
using System;
using System.Text;
using Evtenia.Management;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;
using SddmaDali = Evtenia.Management.Sddma.Dali;
using MigrationResult = Evtenia.Management.Sddma.MigrationResult;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class ServerAssembler : IServerAssembler
    {
        private readonly ServerObjectUpdater objectUpdater;
        /// <summary>
        /// Deserializes StatusXml with Unicode encoding in UpdateDomainObject; serializing back is
        /// done by Status.Xml instead.
        /// </summary>
        private readonly SddmaScribe<status> statusScribe;
        
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerAssembler));

        public ServerAssembler()
        {
            this.objectUpdater = new ServerObjectUpdater();
            this.statusScribe = new SddmaScribe<status>(Encoding.Unicode);
        }

        #region IAssembler<Server,SddmaDali.IServerDto> Members

        public Server CreateDomainObject(SddmaDali.IServerDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ExternalKey));
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.IdentityTag));

            Server newServer = new Server(dataTransferObject.ExternalKey);
            DomainObjectHelper.SetObjectId(newServer, dataTransferObject.Id);

            this.UpdateDomainObject(dataTransferObject, newServer);
            
            return newServer;
        }

        public void UpdateDomainObject(SddmaDali.IServerDto dataTransferObject, Server domainObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.StatusXml));
            
            domainObject.Name = dataTransferObject.Name;
            domainObject.EndpointAddress = dataTransferObject.ExternalKey;
            domainObject.EndpointId = dataTransferObject.EndpointId;
            domainObject.IdentityTag = dataTransferObject.IdentityTag;
            // An empty stored LastName becomes null here, and UpdateDataTransferObject turns null
            // back into an empty string, so "" round-trips as "" → null → "".
            domainObject.LastName = string.IsNullOrEmpty(dataTransferObject.LastName) ? null : dataTransferObject.LastName;

            status statusData = this.statusScribe.FromXml(dataTransferObject.StatusXml);
            this.objectUpdater.UpdateObjectFromData(domainObject, statusData);
            domainObject.Status.ReceivedTime = dataTransferObject.LastStatusRefreshDateTime != DefaultValues.DbDateTime ? 
                dataTransferObject.LastStatusRefreshDateTime : DateTime.MinValue;

            domainObject.MigrationData = dataTransferObject.MigrationData;
            domainObject.MigrationReport = dataTransferObject.MigrationReport;
            // These are plain integer casts with no range check, so a stored number with no
            // matching member still produces an enum value.
            domainObject.MigrationStatus  = (MigrationStatus) dataTransferObject.MigrationStatus;
            domainObject.MigrationResult = (MigrationResult) dataTransferObject.MigrationResult;
        }
        #endregion

        public void UpdateDataTransferObject(Server domainObject, SddmaDali.IServerDto dataTransferObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject != null);

            dataTransferObject.ExternalKey = domainObject.EndpointAddress;
            dataTransferObject.EndpointId = domainObject.EndpointId;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;
            dataTransferObject.LastName = domainObject.LastName ?? string.Empty;
            dataTransferObject.StatusXml = domainObject.Status.Xml;
            // DateTime.MinValue and the unavailable update times are stored as
            // DefaultValues.DbDateTime, the sentinel UpdateDomainObject recognises when reading.
            dataTransferObject.LastStatusRefreshDateTime = domainObject.Status.ReceivedTime != DateTime.MinValue ? 
                domainObject.Status.ReceivedTime : DefaultValues.DbDateTime;
            dataTransferObject.LastBinaryUpdateDateTime = domainObject.IsLastUpdateReceivedTimeAvailable ?
                domainObject.LastUpdateReceivedTime : DefaultValues.DbDateTime;
            dataTransferObject.LastDataUpdateDateTime = domainObject.IsLastUpdateCheckTimeAvailable ?
                domainObject.LastUpdateCheckTime : DefaultValues.DbDateTime;
            dataTransferObject.SoftwareVersion = domainObject.SoftwareVersion;
            dataTransferObject.MatchesConfiguration = (int)domainObject.MatchesConfiguration;
            dataTransferObject.MigrationData = domainObject.MigrationData;
            dataTransferObject.MigrationReport = domainObject.MigrationReport;
            dataTransferObject.MigrationStatus = (int)domainObject.MigrationStatus;
            dataTransferObject.MigrationResult = (int)domainObject.MigrationResult;
        }

    }
}
