using System;

using log4net;

using Evtenia.Management.Common;
using Evtenia.Management.Protocol;
using Evtenia.Management.Services;
using Evtenia.Management.Data;
using Evtenia.Management.Sddma;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Synchronises the signature of translatable strings and their checksums.
    /// </summary>
    internal sealed class WarehouseAttributesSynchroniser : MetadataSynchroniser
    {
        /// <summary>
        /// Serialises request building, clearing and reply processing, so a clear cannot interleave
        /// with an update of the same translation data.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// The name of the translation.
        /// </summary>
        private const string TranslationName = "WarehouseAttributes";

        /// <summary>
        /// A logger instance for logging from within this class.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(WarehouseAttributesSynchroniser));

        /// <summary>
        /// Constructs an instance of the <b>WarehouseAttributesSynchroniser</b> class.
        /// </summary>
        private WarehouseAttributesSynchroniser()
        { }

        /// <summary>
        /// A function that returns the corresponding protocol request given to provide the
        /// synchroniser with the requisite information about the signature.
        /// </summary>
        protected override Request GetRequestMessage()
        {
            lock(locker)
            {
                log.Info("Generating getWarehouseAttributes request.");

                WarehouseAttributeSelection attributeSelection = new WarehouseAttributeSelection();
                // Asking with a select-all specification fetches every warehouse attribute rather
                // than a filtered subset.
                attributeSelection.Items = new object[] { new SelectAllSpecification() };

                GetWarehouseAttributes request = new GetWarehouseAttributes();
                request.selectAttributes = attributeSelection;
                request.selectLanguages = new LanguageSelection();
                // Languages are also selected in full, so the reply carries translations for every
                // language.
                request.selectLanguages.Items = new object[] { new SelectAllSpecification() };

                return request;
            } //lock
        }
        
        /// <summary>
        /// Returns the name of the metadata type corresponding to the sddma signature.
        /// </summary>
        public override MetadataType MetadataType
        {
            get { return MetadataType.text; }
        }

        /// <summary>
        /// Clears the translatable strings and their checksums from the system.
        /// </summary>
        public override void ClearMetadata()
        {
            lock (locker)
            {
                log.InfoFormat("Clearing the latest warehouse attributes from the database.");

                Contract.Assert(TranslationService != null);

                // Each call works in its own unit of work; nothing is written until Commit is
                // reached.
                IUnitOfWork unitOfWork = TranslationService.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                ITranslationDataRepository repository = TranslationService.CreateTranslationDataRepository(unitOfWork);
                Contract.Assert(repository != null);

                ITranslationData data = repository.GetTranslationData(TranslationName);
                Contract.Assert(data != null);

                // Remove the stored translation tables.
                data.RemoveAllTranslationTables();

                // Tables are removed before the signature is cleared, so a failure while
                // committing leaves the signature in place.
                unitOfWork.Commit();

                log.InfoFormat("Clearing the warehouse attributes signature.");
                // Clearing the signature after the data means the stored metadata and its
                // signature are dropped together.
                ClearSignature();
            } //lock
        }

        /// <summary>
        /// Processes the reply to update the translatable strings and its checksums.
        /// </summary>
        protected override bool ProcessReply(Reply message)
        {
            lock (locker)
            {
                WarehouseAttributesReply reply = message as WarehouseAttributesReply;
                Contract.Requires(reply != null);

                log.Info("Received warehouse attributes reply.");
                // An empty or missing item list is treated as a failed reply, and the database is
                // left untouched.
                if (reply.Items == null || reply.Items.GetLength(0) == 0)
                {
                    log.Error("Warehouse attributes reply has no items.");
                    return false;
                }

                // A protocol exception is expected only as the first item; it is rendered in the
                // "long" form and the reply is rejected.
                if (reply.Items[0] is Evtenia.Management.Protocol.Parser.Exception)
                {
                    log.Error("Warehouse attributes reply has an exception:");
                    ProtocolExceptionInfo info = new ProtocolExceptionInfo(reply.Items[0] as Evtenia.Management.Protocol.Parser.Exception);
                    log.Error(TranslationService.Render(info, "long"));
                    return false;
                }

                Translations translations = null;
                // The first Translations item wins; any later ones and items of other types are
                // ignored.
                foreach (object item in reply.Items)
                {
                    translations = item as Translations;
                    if (translations != null)
                        break;
                }

                if (translations == null)
                {
                    log.Error("Warehouse attributes reply is missing translations.");
                    return false;
                }

                Contract.Assert(TranslationService != null);

                IUnitOfWork unitOfWork = TranslationService.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                ITranslationDataRepository repository = TranslationService.CreateTranslationDataRepository(unitOfWork);
                Contract.Assert(repository != null);

                ITranslationData data = repository.GetTranslationData(TranslationName);
                Contract.Assert(data != null);

                Contract.Assert(translations != null);

                TranslationDataObjectUpdater updater = new TranslationDataObjectUpdater();
                // The stored translation data is updated from the reply, then committed in one
                // step below.
                updater.UpdateObjectFromData(data, translations);

                unitOfWork.Commit();

                // Recorded only after a successful commit, so a rejected reply never advances the
                // last received time.
                LastReceivedTime = System.DateTime.UtcNow;
                return true;
            } //lock
        }

    } // class WarehouseAttributesSynchroniser
} // namespace
