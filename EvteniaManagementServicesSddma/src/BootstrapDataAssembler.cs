/*
 * Converts between the BootstrapData domain object and its stored data-source entry, whose Data
 * string holds the protocol BootstrapData as XML in Unicode encoding. Reading runs from the entry
 * through scribe.FromXml into objectUpdater.UpdateObjectFromData, which fills the domain object.
 * Writing runs the other way through UpdateDataFromObject and ToXml, then stamps the entry with a
 * fixed version and data-source name. The scribe and updater are built once in the constructor and
 * shared by every call. The updater gets the product-release and location repositories it needs to
 * resolve references.
 */
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Review.")]
    internal sealed class BootstrapDataAssembler : IBootstrapDataAssembler
    {
        private readonly SddmaScribe<Protocol.Parser.BootstrapData> scribe;
        private readonly BootstrapDataObjectUpdater objectUpdater;

        public BootstrapDataAssembler(IProductReleasesDataRepository productReleasesDataRepository, ILocationRepository locationRepository)
        {
            Contract.Requires(productReleasesDataRepository != null);
            Contract.Requires(locationRepository != null);
            // The same scribe both reads and writes the Data strings in this class, so entries it
            // writes use the encoding it later parses with.
            scribe = new SddmaScribe<Protocol.Parser.BootstrapData>(System.Text.Encoding.Unicode);
            objectUpdater = new BootstrapDataObjectUpdater(productReleasesDataRepository, locationRepository);
        }

        #region IAssembler<BootstrapData,IDataSourceEntryDto>

        /// <summary>
        /// The id is set before the fill so that UpdateDomainObject's precondition, that the DTO
        /// and domain ids match, holds.
        /// </summary>
        public BootstrapData CreateDomainObject(IDataSourceEntryDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            var ret = new BootstrapData();
            DomainObjectHelper.SetObjectId(ret, dataTransferObject.Id);
            UpdateDomainObject(dataTransferObject, ret);
            Contract.Ensures(ret != null);
            return ret;
        }

        public void UpdateDomainObject(IDataSourceEntryDto dataTransferObject, BootstrapData domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject.Id == domainObject.Id);
            // Only entries with this data-source name are accepted; UpdateDataTransferObject
            // writes the same name, so entries written here read back.
            Contract.Requires(dataTransferObject.DataSourceName == "BootstrapData");
            Contract.Requires(!string.IsNullOrEmpty(dataTransferObject.Data));
            Protocol.Parser.BootstrapData data;
            try
            {
                data = scribe.FromXml(dataTransferObject.Data);
            }
            catch (System.InvalidOperationException injectedEx)
            {
                // Parse failures that arrive as InvalidOperationException are rethrown as
                // GeneralException with the original as the inner exception; other exception types
                // pass through unchanged.
                throw new GeneralException("Invalid XML in DTO.", injectedEx);
            }
            Contract.Assert(data != null);
            objectUpdater.UpdateObjectFromData(domainObject, data);
        }

        public void UpdateDataTransferObject(BootstrapData domainObject, IDataSourceEntryDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);
            // A fresh protocol object is filled from the domain object, so the entry's previous
            // Data is replaced as a whole, not merged.
            var data = new Protocol.Parser.BootstrapData();
            objectUpdater.UpdateDataFromObject(data, domainObject);
            dataTransferObject.Data = scribe.ToXml(data);
            dataTransferObject.Version = new Version(1, 0, 0, 0).ToString();
            dataTransferObject.DataSourceName = "BootstrapData";
        }

        #endregion
    }
}
