/*
 * Builds the getProductReleases request and applies its reply to the stored product releases data,
 * as one kind of MetadataSynchroniser. GetRequestMessage asks for every attribute and every
 * release of the one product selection named "EndpointSoftware". ProcessReply checks the reply,
 * writes it into the current record and moves the earlier content into the previous record,
 * commits, stamps LastReceivedTime and then runs both version rollovers. ClearMetadata empties the
 * current record and clears the signature. All three take the same per-instance lock and need
 * Service set, and ProcessReply also needs VersionRolloverService set.
 */
using System;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Services.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    #region ProductReleasesSynchroniser Class

    internal sealed class ProductReleasesSynchroniser : MetadataSynchroniser
    {
        #region Constructor

        /// <summary>
        /// Private, so no instance can be created with new from outside this class.
        /// </summary>
        private ProductReleasesSynchroniser() { }

        #endregion Constructor

        #region Protected methods

        /// <summary>
        /// Builds a GetProductReleases message holding a single selection; the lock keeps it from
        /// running alongside ClearMetadata or ProcessReply on the same instance.
        /// </summary>
        protected override Request GetRequestMessage()
        {
            lock (locker)
            {
                log.Info("Generating getProductReleases request.");

                List<ProductReleaseSelection> selections = new List<ProductReleaseSelection>();

                ProductReleaseSelection releaseSelection = new ProductReleaseSelection();
                // Only the product named "EndpointSoftware" is requested; no other product is
                // selected.
                releaseSelection.name = "EndpointSoftware";

                releaseSelection.selectAttributes = new NamedAttributeSelection();
                // A SelectAllSpecification as the only item asks for all named attributes rather
                // than a listed subset; releases are selected the same way below.
                releaseSelection.selectAttributes.Items = new object[] { new SelectAllSpecification() };

                releaseSelection.selectReleases = new AttributeSelection();
                releaseSelection.selectReleases.Items = new object[] { new SelectAllSpecification() };

                selections.Add(releaseSelection);

                return new GetProductReleases
                {
                    selection = selections.ToArray()
                };
            }
        }

        #endregion Protected methods

        #region Public properties

        public override MetadataType MetadataType
        {
            // Marks the data this synchroniser handles as MetadataType.product.
            get { return MetadataType.product; }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// The cleared data is committed before the signature is cleared, so a commit that throws
        /// leaves the signature untouched.
        /// </summary>
        public override void ClearMetadata()
        {
            lock (locker)
            {
                log.InfoFormat("Clearing the latest product releases data from the database.");
                Contract.Assert(Service != null);
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);
                IProductReleasesDataRepository repository = Service.CreateProductReleasesDataRepository(unitOfWork);
                Contract.Assert(repository != null);
                IProductReleasesData data = repository.GetCurrent();
                Contract.Assert(data != null);
                // Only the current record is emptied; the previous record from GetPrevious is not
                // touched here.
                data.Clear();
                unitOfWork.Commit();

                log.InfoFormat("Clearing the product releases data signature.");
                this.ClearSignature();
            }                
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Returns false without touching the database when the reply has no usable first item or
        /// carries a protocol Exception; otherwise it stores the reply and returns true. Only
        /// Items[0] is examined for these checks.
        /// </summary>
        protected override bool ProcessReply(Reply message)
        {
            lock (locker)
            {
                ProductReleasesReply reply = message as ProductReleasesReply;
                // A message of any other Reply type makes the cast yield null and fails this
                // requirement.
                Contract.Requires(reply != null);

                log.Info("Received product releases reply.");
                // A null array, an empty array and a null first element are all treated the same
                // way.
                if (reply.Items == null || reply.Items.Length == 0 || reply.Items[0] == null)
                {
                    log.Error("Product releases reply has no items.");
                    return false;
                }

                if (reply.Items[0] is global::Evtenia.Management.Protocol.Parser.Exception)
                {
                    log.Error("Product releases reply has an exception:");
                    // The exception is wrapped and rendered in its "long" form for the error log,
                    // and the reply is not stored.
                    ProtocolExceptionInfo info = new ProtocolExceptionInfo(reply.Items[0] as global::Evtenia.Management.Protocol.Parser.Exception);
                    log.Error(TranslationService.Render(info, "long"));
                    return false;
                }

                Contract.Assert(Service != null);
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                IProductReleasesDataRepository productReleasesDataRepository = Service.CreateProductReleasesDataRepository(unitOfWork);
                Contract.Assert(productReleasesDataRepository != null);

                ProductReleasesData productReleasesData = productReleasesDataRepository.GetCurrent() as ProductReleasesData;
                Contract.Assert(productReleasesData != null);

                ProductReleasesDataObjectUpdater updater = new ProductReleasesDataObjectUpdater();

                // Empty reply object used as a carrier: it is filled from the current record
                // before that record is overwritten, so the next two calls must stay in this
                // order.
                ProductReleasesReply previousReply = new ProductReleasesReply();
                updater.UpdateDataFromObject(previousReply, productReleasesData); // store the old data in the history
                updater.UpdateObjectFromData(productReleasesData, reply);

                // The previous record then receives the carried content, so after the commit it
                // holds what was current before this reply.
                ProductReleasesData productReleasesDataHistory = productReleasesDataRepository.GetPrevious() as ProductReleasesData;
                Contract.Assert(productReleasesDataHistory != null);
                updater.UpdateObjectFromData(productReleasesDataHistory, previousReply);

                // Both records come from the same repository on this unit of work, so this one
                // commit saves them together.
                unitOfWork.Commit();
                // Set only after the commit; a commit that throws skips this and leaves the
                // timestamp as it was.
                LastReceivedTime = DateTime.UtcNow;

                Contract.Assert(this.VersionRolloverService != null);
                // Rollovers run only after the new release data has been committed; the standard
                // one runs before the predefined one.
                this.VersionRolloverService.PerformVersionRollover();
                this.VersionRolloverService.PerformPredefinedVersionRollover();

                return true;
            }
        }

        #endregion Protected methods

        #region Internal properties

        /// <summary>
        /// Must be set before ProcessReply stores a reply; it is asserted there, not at
        /// construction.
        /// </summary>
        internal IVersionRolloverService VersionRolloverService { get; set; }

        #endregion Internal properties

        #region Fields
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ProductReleasesSynchroniser));

        /// <summary>
        /// Per-instance lock shared by GetRequestMessage, ClearMetadata and ProcessReply.
        /// </summary>
        private readonly object locker = new object(); 

        #endregion Fields
    }

    #endregion ProductReleasesSynchroniser Class
}
