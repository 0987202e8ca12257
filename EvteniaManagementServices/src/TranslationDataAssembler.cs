using System;
using System.Text;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;


namespace Evtenia.Management.Services
{
    internal class TranslationDataAssembler : ITranslationDataAssembler
    {
        private SddmaScribe<Translations> translationsScribe;
        private TranslationDataObjectUpdater objectUpdater;

        public TranslationDataAssembler()
        {
            translationsScribe = new SddmaScribe<Translations>(Encoding.Unicode);
            objectUpdater = new TranslationDataObjectUpdater();
        }

        #region IAssembler<TranslationData,IDataSourceEntryDto> Members

        /// <summary>
        /// Accepts a data transfer object and returns an instance of a domain
        /// object which captures the state information of the object.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns>A valid domain object.</returns>
        public TranslationData CreateDomainObject(IDataSourceEntryDto dto)
        {
            Contract.Requires(dto != null);
            Contract.Requires(dto.DataSourceName.StartsWith("TranslationData/"));

            // The domain name is the data source name with the "TranslationData/" prefix removed,
            // so "TranslationData/sddmexceptions.xml" becomes "sddmexceptions.xml".
            TranslationData translationData = new TranslationData(dto.DataSourceName.Substring("TranslationData/".Length));
            // The stored id is copied onto the new object before its contents are filled in from
            // the XML.
            DomainObjectHelper.SetObjectId(translationData, dto.Id);
            UpdateDomainObject(dto, translationData);

            Contract.Ensures(translationData != null);

            return translationData;
        }


        /// <summary>
        /// Given an instance of a domain object and a data transfer object,
        /// updates the state information of the data transfer object to match
        /// the state information present in the domain object.
        /// </summary>
        /// <param name="translationData">The instance of a domain object
        /// from which to retrieve state data for the DTO.</param>
        /// <param name="dto">The data transfer object to update.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If <c>domainObject</c> or <c>dto</c> are a null reference.
        /// </exception>
        public void UpdateDataTransferObject(TranslationData translationData,
                                             IDataSourceEntryDto dto)
        {
            Contract.Requires(dto != null);
            Contract.Requires(translationData != null);

            Translations translationDataDto = new Translations();
            objectUpdater.UpdateDataFromObject(translationDataDto, translationData);

            string transferData;
            try
            {
                // The scribe uses UTF-16 (Encoding.Unicode), so the stored text must be read back
                // by the same scribe setup.
                transferData = translationsScribe.ToXml(translationDataDto);
            }
            catch (InvalidOperationException e)
            {
                // Serialization failures are rewrapped as GeneralException so callers handle a
                // single exception type.
                throw new GeneralException("Error converting EntityEvent object to XML.", e);
            }

            Contract.Assert(!string.IsNullOrEmpty(transferData));

            // The name gets the same prefix that CreateDomainObject strips, keeping the round trip
            // consistent.
            dto.DataSourceName = "TranslationData/" + translationData.Name;
            dto.Version = new Version(1, 0, 0, 0).ToString();
            dto.Data = transferData;
        }

        /// <summary>
        /// Accepts a data transfer object and a domain object and sets the domain object
        /// to contain state information present in the data transfer object.
        /// </summary>
        /// <param name="dto"></param>
        public void UpdateDomainObject(IDataSourceEntryDto dto, TranslationData translationData)
        {
            Contract.Requires(dto != null);
            Contract.Requires(translationData != null);
            // The entry must belong to this exact object; a mismatched name would load another
            // object's translations.
            Contract.Requires(dto.DataSourceName == "TranslationData/" + translationData.Name);

            Translations translationDataDto;

            try
            {
                Contract.Assert(translationsScribe != null);
                translationDataDto = translationsScribe.FromXml(dto.Data);
            }
            catch (InvalidOperationException e)
            {
                // Parse failures are rewrapped as GeneralException, unlike the importer, which
                // logs and returns.
                throw new GeneralException("Error parsing DTO for translation data", e);
            }

            Contract.Assert(translationDataDto != null);
            Contract.Assert(objectUpdater != null);
            objectUpdater.UpdateObjectFromData(translationData, translationDataDto);
            Contract.Ensures(translationData != null);
        }

        #endregion
    }
}
