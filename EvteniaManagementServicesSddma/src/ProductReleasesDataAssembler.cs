/*
 * Converts between ProductReleasesData domain objects and data-source entries. An entry's Data
 * holds an EntityEvent serialised to XML with a ProductReleasesReply as its item, and its
 * DataSourceName is the object's name under the "ProductReleaseData/" prefix. CreateDomainObject
 * takes the name from that suffix, copies the Id and fills the rest through UpdateDomainObject;
 * UpdateDataTransferObject goes the other way and stamps the version.
 * ProductReleasesDataObjectUpdater copies the fields in both directions.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Collections;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class ProductReleasesDataAssembler : IProductReleasesDataAssembler
    {
        public ProductReleasesDataAssembler()
        {
            // One scribe, using Unicode encoding, both reads and writes the XML.
            scribe = new SddmaScribe<EntityEvent>(Encoding.Unicode);
            this.objectUpdater = new ProductReleasesDataObjectUpdater();
        }

        #region IAssembler<ProductReleasesData,IDataSourceEntryDto> Members

        public ProductReleasesData CreateDomainObject(IDataSourceEntryDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);

            const string Prefix = "ProductReleaseData/";
            Contract.Requires(dataTransferObject.DataSourceName.StartsWith(Prefix));
            // The name is the text after the 19-character prefix, so "ProductReleaseData/Foo"
            // yields "Foo".
            var domainObject = new ProductReleasesData(dataTransferObject.DataSourceName.Substring(Prefix.Length));
            DomainObjectHelper.SetObjectId(domainObject, dataTransferObject.Id);

            UpdateDomainObject(dataTransferObject, domainObject);

            Contract.Ensures(domainObject != null);

            return domainObject;
        }

        public void UpdateDomainObject(IDataSourceEntryDto dataTransferObject, ProductReleasesData domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject.Id == domainObject.Id);
            const string Prefix = "ProductReleaseData/";
            Contract.Requires(dataTransferObject.DataSourceName == Prefix + domainObject.Name);
            Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Data));

            EntityEvent entityEvent;
            try
            {
                entityEvent = this.scribe.FromXml(dataTransferObject.Data);
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException from deserialisation is rethrown as a
                // GeneralException that wraps it.
                throw new GeneralException("Invalid XML in DTO.", e);
            }

            Contract.Assert(entityEvent != null);

            // The as cast gives null if the event carries some other item type, which the next
            // assertion checks.
            ProductReleasesReply productData = entityEvent.Item as ProductReleasesReply;
            Contract.Assert(productData != null);

            this.objectUpdater.UpdateObjectFromData(domainObject, productData);
        }

        public void UpdateDataTransferObject(ProductReleasesData domainObject, IDataSourceEntryDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);

            ProductReleasesReply productData = new ProductReleasesReply();
            this.objectUpdater.UpdateDataFromObject(productData, domainObject);

            EntityEvent entityEvent = new EntityEvent();
            entityEvent.Item = productData;

            dataTransferObject.Data = this.scribe.ToXml(entityEvent);
            dataTransferObject.Version = new Version(1, 0, 0, 0).ToString();

            const string Prefix = "ProductReleaseData/";
            // Setting the name here keeps it in the form that CreateDomainObject and
            // UpdateDomainObject expect when the entry is read back.
            dataTransferObject.DataSourceName = Prefix + domainObject.Name;

        }

        private SddmaScribe<EntityEvent> scribe;
        private ProductReleasesDataObjectUpdater objectUpdater;

        #endregion
    }
}
