using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Data.Sddma;
using Evtenia.Management.Notifications;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Utils;
using log4net;
using ServerSummaryData = Evtenia.Management.Protocol.Parser.ServerSummaryData;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Maintains data for servers.
    /// </summary>
    public class ServerDataProvider : IServerDataProvider, IUserSessionAware
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (ServerDataProvider));
        private IUserSession userSession;
        private ISddmaService service;
        private INotificationsService notificationsService;
        private ITranslationService translationService;
        private IUpdateHierarchyMonitor updateHierarchyMonitor;

        private readonly SddmaScribe<ServerSummaryData> scribe = new SddmaScribe<ServerSummaryData>(System.Text.Encoding.UTF8);

        #region ServerDataProvider Protocol.

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerDataProvider"/> class.
        /// </summary>
        public ServerDataProvider()
        {
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Gets or sets user session for persistence operations.
        /// </summary>
        /// <value>The user session.</value>
        public IUserSession UserSession
        {
            get { return userSession; }
            set { userSession = value; }
        }
        
        /// <summary>
        /// Gets or sets the SDDMA service.
        /// </summary>
        internal ISddmaService Service
        {
            get { return service; }
            set { service = value; }
        }

        /// <summary>
        /// Gets or sets the notifications cache.
        /// </summary>
        /// <value>The notifications cache.</value>
        internal INotificationsService NotificationsService
        {
            get { return notificationsService; }
            set { notificationsService = value; }
        }

        /// <summary>
        /// Gets or sets the translation service.
        /// </summary>
        /// <value>The translation service.</value>
        internal ITranslationService TranslationService
        {
            get { return translationService; }
            set { translationService = value; }
        }

        /// <summary>
        /// Gets or sets the update hierarchy monitor.
        /// </summary>
        internal IUpdateHierarchyMonitor UpdateHierarchyMonitor
        {
            get { return updateHierarchyMonitor; }
            set { updateHierarchyMonitor = value; }
        }

        #endregion

        #region IServerDataProvider Members

        /// <summary>
        /// Returns all server data as a string.
        /// </summary>
        /// <param name="cultureNameArg">Culture name.</param>
        /// <returns>Server data reports.</returns>
        public string GetData(string cultureNameArg)
        {
            Contract.Requires(cultureNameArg == null || cultureNameArg.Length > 0, "cultureNameArg cannot be empty.");

            log.Info("Processing request for server data.");
            
            // Keep adding to this, using a sorted list to store the values by their number.
            //
            // From this point forwards, tag is zero based. The client expects this.
            Dictionary<string, SortedList<int, string>> serversByTag = new Dictionary<string, SortedList<int, string>>();
            List<string> tags = new List<string>();
            List<int> endpointIds = new List<int>();
            List<int> serverIds = new List<int>();

            // Fetch the data.
            string serverSummaryDataString = FetchServerSummaryData();

            ServerSummaryData serverSummaryData =
                scribe.FromXml(serverSummaryDataString);


            // A document with no server elements gives an empty result instead of a null
            // reference.
            ServerSummaryDataElement[] servers = serverSummaryData.s ?? new ServerSummaryDataElement[0];
            for (int i = 0; i < servers.Length; i++)
            {
                ServerSummaryDataElement server = servers[i];

                SortedList<int, string> values = new SortedList<int, string>();

                values[0] = server.tag;
                values[1] = server.id.ToString(CultureInfo.InvariantCulture);
                values[2] = server.eId.ToString(CultureInfo.InvariantCulture);
                values[3] = server.n;
                values[4] = server.eAdr;
                values[5] = server.v;
                // The database default date means never, which becomes an empty field; other dates
                // are OLE Automation numbers, for example noon on 1 January 1900 gives "2.5".
                values[6] = server.chk != DefaultValues.DbDateTime ?
                    server.chk.ToOADate().ToString(CultureInfo.InvariantCulture) :
                    string.Empty;
                values[7] = server.upd != DefaultValues.DbDateTime ?
                    server.upd.ToOADate().ToString(CultureInfo.InvariantCulture) :
                    string.Empty;

                // Define the string representation of numeric datatypes
                // here to make sure the culture is set to something
                // sensible.
                values[11] = server.conf.ToString(CultureInfo.InvariantCulture);
                values[14] = server.mSt.ToString(CultureInfo.InvariantCulture);
                values[15] = server.mRes.ToString(CultureInfo.InvariantCulture);
                values[10] = server.act.ToString(CultureInfo.InvariantCulture);

                // Default values. These will be filled in later.
                // They currently have dummy values to make sure this client table
                // has the correct number of columns in it.
                values[12] = "0";
                values[13] = "0";
                values[8] = string.Empty;
                values[9] = string.Empty;

                // Keep track of the endpoint id. These
                // can be used to search the notifications table.
                endpointIds.Add(server.eId);

                // Keep track of the tags. We use this array to
                // pass the server into certain methods which
                // arbitrarily act upon tags.
                tags.Add(server.tag);
                
                serverIds.Add(server.id);

                // A repeated tag overwrites the earlier entry in serversByTag, but tags,
                // endpointIds and serverIds still gain an entry for both, so the index-based loop
                // below writes to that one entry twice.
                serversByTag[server.tag] = values;
            }

            // With no servers, the hierarchy, translation and notification lookups are skipped and
            // the result is an empty string.
            if (tags.Count > 0)
            {
                // Look up number of downstream targets.
                IUpdateHierarchy updateHierarchy = this.UpdateHierarchyMonitor.GetUpdateHierarchy();
                // Both arrays are read by index i against tags, so they must come back in the same
                // order and length as the tags passed in.
                int[] hierarchyData =
                    updateHierarchy.GetNumberOfDownstreamTargets(tags.ToArray());
                bool[] upstreamConfigured =
                    updateHierarchy.GetWhetherPrimaryUpstreamSourceConfigured(tags.ToArray());

                if (cultureNameArg != null)
                {
                    // The culture is switched before Render below so short messages come out in
                    // the requested language; the switch stays in place after this call returns.
                    if (TranslationService.CultureName != cultureNameArg)
                    {
                        log.InfoFormat("Server data has been requested for culture '{0}', so switching to it from '{1}'.",
                                       cultureNameArg, TranslationService.CultureName);
                        TranslationService.SwitchCulture(cultureNameArg);
                    }
                }

                // Set up a connection to the disk cache of notification data.
                IUnitOfWork unitOfWork = NotificationsService.CreateUnitOfWork();
                IErrorRepository notificationRepository =
                    NotificationsService.CreateErrorRepository(unitOfWork);

                try
                {
                    // Ask the disk cache for the lowest error status of each server.
                    List<IError> notificationsUpdate =
                            new List<IError>(
                                notificationRepository.GetWorstErrorForEachEndpoint(
                                    endpointIds.ToArray(),
                                    "SDDM",
                                    string.Empty).Cast<IError>());

                    List<IError> notificationsUpdateAlert =
                            new List<IError>(
                                notificationRepository.GetWorstErrorForEachEndpoint(
                                    endpointIds.ToArray(),
                                    "SDDMALERT",
                                    string.Empty).Cast<IError>());

                    // Now combine the 3 lots of data into the 1 dictionary (turn this into 
                    // the real string response afterwords to prevent us doing lots of 
                    // unnecessary string parsing).
                    for (int i = 0; i < tags.Count; i++)
                    {
                        string tag = tags[i];
                        
                        // Number of downstream targets.
                        serversByTag[tag][12] = hierarchyData[i].ToString(CultureInfo.InvariantCulture);
                        // Primary upstream source configured.
                        serversByTag[tag][13] = upstreamConfigured[i] ? "1" : "0";

                        // Notifications cache status.
                        serversByTag[tag][8] = notificationsUpdate[i] != null &&
                                                       notificationsUpdate[i].Message != null
                                                            ? TranslationService.Render(
                                                                notificationsUpdate[i].Message, "short")
                                                            : string.Empty;
                        // Notifications cache status detail.
                        serversByTag[tag][9] = notificationsUpdateAlert[i] != null &&
                                                       notificationsUpdateAlert[i].Message != null
                                                            ? TranslationService.Render(
                                                                notificationsUpdateAlert[i].Message, "short")
                                                            : string.Empty;
                    }
                }
                finally
                {
                    // Make sure we discard the persistence of the notifications disk cache.
                    unitOfWork.Discard();
                }
            }

            // Lines follow dictionary enumeration order, not query order; each value has line
            // breaks and tabs turned into spaces so a name cannot add rows or columns.
            string[] lines =
                serversByTag.ToList().
                        Select(
                            record => string.Join(
                                "\t",
                      // Remove tabs from names etc to prevent them breaking parsing.
                      record.Value.Values.
                          Select(value => value.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ').Trim()).
                              ToArray())).ToArray();

            string result = string.Join("\n", lines);
            log.InfoFormat("Returning server data string {0} chars long.", result.Length);

            return result;

        }

        // Offset the querying of the database to make it unittestable.
        internal virtual string FetchServerSummaryData()
        {
            string serverSummaryDataString;

            // The caller's session is attached when present so the read runs under that user; the
            // unit of work is always discarded, even if the query throws.
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            if (UserSession != null)
            {
               unitOfWork.DatabaseSessionHolder.UserSession = UserSession;
            }
            try
            {
                DaoFactory daoFactory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);
                IServerDao serverDao = daoFactory.ServerDao;

                serverSummaryDataString = serverDao.GetServerSummaryData();
            }
            finally
            {
                unitOfWork.Discard();
            }
            return serverSummaryDataString;
        }
        
        #endregion
    }
}
