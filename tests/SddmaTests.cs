/*
 * Builds update-manager XML as literal strings and checks it against the combined schemas,
 * treating warnings as failures. It parses the XML with SddmaScribe into the generated Parser
 * types and writes it back. The parsed messages are passed to the object updaters, which move data
 * into and out of domain objects such as Server and ProductReleasesData. RoundTrip ties the steps
 * together: write, validate, then read. Each round-trip test therefore shows that what the scribe
 * writes is schema-valid and that the domain values survive the trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Evtenia.Management;
using Evtenia.Management.Protocol;
using Evtenia.Management.Sddma;
using Xunit;
using Parser = Evtenia.Management.Protocol.Parser;

namespace Evtenia.Tests
{
    /// <summary>
    /// The update manager messages that the Sddma domain (Evtenia.Management.Sddma) reads and writes, through the protocol
    /// layer's (Evtenia.Management.Protocol) scribe and schemas, and the domain rules that rest on them.
    /// </summary>
    public class SddmaTests
    {
        private const string StatusNs = "http://www.evtenia.com/xml/msys/status.xsd";
        private const string SddmNs = "http://www.evtenia.com/msys/sddm/sddm.xsd";
        /// <summary>
        /// Used as the xmlns of each CompRes element; in this regular C# string each doubled
        /// backslash is a single backslash in the written attribute.
        /// </summary>
        private const string CscNs = "com.evtenia\\msys\\csc";
        private const string CommonNs = "http://www.evtenia.com/msys/sddm/common.xsd";

        /// <summary>Validates a document against every schema, failing on anything undeclared too.</summary>
        private static void AssertValid(string xml)
        {
            // AllSchemas supplies every namespace the tests use, so status, sddm, common and
            // policy elements are all checked by the one reader.
            var settings = new XmlReaderSettings { Schemas = XmlResources.Schemas.AllSchemas, ValidationType = ValidationType.Schema };
            // Without this flag the handler would see only errors, and content with no matching
            // declaration would pass silently.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // The handler throws on any event, warning or error alike, so validation stops at the
            // first problem and the message names its severity.
            settings.ValidationEventHandler += (sender, e) => throw new XmlSchemaValidationException(e.Severity + ": " + e.Message);
            // A leading byte-order-mark character, if the text starts with one, is stripped so the
            // reader sees the markup first.
            using (var reader = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings))
            {
                // Validation runs only as the reader advances, so the document must be read to its
                // end for every node to be checked.
                while (reader.Read()) { }
            }
        }

        /// <summary>Writes a node with its scribe, checks the text against the schemas and reads it back.</summary>
        private static T RoundTrip<T>(SddmaScribe<T> scribe, T node) where T : new()
        {
            // Writing comes first so the scribe's own output, not the hand-built input, is what
            // gets validated.
            string written = scribe.ToXml(node);
            AssertValid(written);
            // The object read back is returned so callers can assert on what survived the trip.
            return scribe.FromXml(written);
        }

        /// <summary>An update manager status; each entry of <paramref name="results"/> is one comparison
        /// result of the five server policies (9 to 13): "-" leaves it out, "" reports it without a result.</summary>
        private static string SddmStatus(params string[] results)
        {
            // Entry i becomes policyType 9+i with RevID "r"+i. For example, SddmStatus("Same", "",
            // "-") yields type 9 with Res='Same', type 10 with no Res, and nothing for type 11.
            string compRes = string.Concat(results.Select((res, i) => res == "-" ? "" :
                "<CompRes xmlns='" + CscNs + "' policyType='" + (9 + i) + "' RevID='r" + i + "'" + (res.Length > 0 ? " Res='" + res + "'" : "") + "/>"));
            // The fixed block carries the values asserted later: RestartRequired among the status
            // flags, the share user, a PartialFailure programs update, distribution group g1 with
            // CannotWriteDstFailure, and an AV currency entity.
            return "<status type='sddm' xmlns='" + StatusNs + "'>" +
                   "<meta protocolVersion='1.0' softwareVersion='2.1' timestamp='2024-03-05T10:15:00Z'/>" + compRes +
                   "<UpdateManagerStatus xmlns='" + SddmNs + "' softwareVersion='2.1.3' status='RestartRequired, Busy'>" +
                   "<defaultShare user='share-user' password='pw'/>" +
                   "<updateOperation id='programsUpdate' lastFinishedAt='2024-03-05T09:00:00Z' lastNonNullFinishedAt='2024-03-04T09:00:00Z' finishedResult='PartialFailure'/>" +
                   "<distributionGroup id='g1'><distribution subscriptionId='s1' lastDeliveryAt='2024-03-05T09:30:00Z' deliveryResult='CannotWriteDstFailure'>" +
                   "<distributionSite><unc uri='\\\\host\\share'/></distributionSite></distribution></distributionGroup>" +
                   "<currency><entity line='AV' version='10.8' engineVersion='3.9'/></currency>" +
                   "</UpdateManagerStatus></status>";
        }

        [Fact]
        public void StatusWithUpdateManagerStatusIsTakenIntoTheServer()
        {
            // Five "Same" results give a status that must already be valid before the scribe
            // touches it.
            string xml = SddmStatus("Same", "Same", "Same", "Same", "Same");
            AssertValid(xml);
            var scribe = new SddmaScribe<Parser.status>(Encoding.UTF8);
            Parser.status parsed = RoundTrip(scribe, scribe.FromXml(xml));

            // The envelope's single Item holds the update-manager block; its type is checked
            // before its fields are read.
            var block = Assert.IsType<Parser.UpdateManagerStatus>(parsed.Item);
            Assert.Equal("share-user", block.defaultShare.user);
            Assert.Equal("\\\\host\\share", ((Parser.Unc)block.distributionGroup[0].distribution[0].distributionSite.Item).uri);
            Assert.Equal("3.9", block.currency.entity[0].engineVersion);
            Assert.Equal(5, parsed.CompRes.Length);

            var server = new Server("http://server1:8190");
            // The updater maps the flags, share credentials, operation results and per-group
            // delivery results onto the server, and folds the five comparisons into
            // MatchesConfiguration.
            new ServerObjectUpdater().UpdateObjectFromData(server, parsed);
            Assert.True(server.Status.RebootRequired);
            Assert.Equal("2.1.3", server.SoftwareVersion);
            Assert.Equal("share-user", server.Status.LastReceivedDefaultShareCredentials.UserName);
            Assert.Equal(UpdateOperationResult.PartialFailure, server.Status.ProgramsUpdateOperationResult);
            Assert.Equal(DistributionDeliveryResult.CannotWriteDstFailure, server.Status.DeliveryResults["g1"][0].Value);
            // With every policy reporting Same, the combined match is ConfigurationSame.
            Assert.Equal(ConfigurationMatchType.ConfigurationSame, server.MatchesConfiguration);

            // The status kept with the server reads back into a status envelope with the same block.
            var restored = new Parser.status();
            // Restoring from the server rebuilds the envelope from the status kept on the object,
            // so the block's version returns unchanged.
            new ServerObjectUpdater().UpdateDataFromObject(restored, server);
            Assert.Equal("2.1.3", ((Parser.UpdateManagerStatus)restored.Item).softwareVersion);
        }

        /// <summary>
        /// Diff outweighs NoRef here. A missing policy ("-") or a Failure gives Unknown. A result
        /// left empty next to NoRef gives NoReferenceData.
        /// </summary>
        [Theory]
        [InlineData(ConfigurationMatchType.ConfigurationDiffers, "Same", "Diff", "Same", "NoRef", "Same")]
        [InlineData(ConfigurationMatchType.Unknown, "Same", "Same", "-", "Same", "Same")]
        [InlineData(ConfigurationMatchType.NoReferenceData, "Same", "", "Same", "NoRef", "Same")]
        [InlineData(ConfigurationMatchType.Unknown, "Same", "NoRef", "Failure", "Same", "Same")]
        public void ServerConfigurationMatchFollowsThePolicyComparisons(ConfigurationMatchType expected, params string[] results)
        {
            var server = new Server("http://server1:8190");
            // These statuses go straight to the parser without schema validation, since only the
            // comparison folding is under test.
            new ServerObjectUpdater().UpdateObjectFromData(server, new SddmaScribe<Parser.status>(Encoding.UTF8).FromXml(SddmStatus(results)));
            Assert.Equal(expected, server.MatchesConfiguration);
        }

        /// <summary>
        /// Each case is one configuration block that the common policy envelope must accept, parse
        /// and write back.
        /// </summary>
        [Theory]
        [InlineData("<UpstreamConfiguration xmlns='" + SddmNs + "'><sourceSite id='s1' searchOrder='0'><http uri='http://updates.example.com/'>" +
                    "<proxyserver address='proxy' port='8080' user='u'/></http></sourceSite><sourceSite searchOrder='1'><unc uri='\\\\h\\s' user='a' password='b'/></sourceSite></UpstreamConfiguration>")]
        [InlineData("<DownstreamConfiguration xmlns='" + SddmNs + "'><targetSite id='t1'><custom uri='C:\\share'/></targetSite></DownstreamConfiguration>")]
        [InlineData("<GeneralConfiguration xmlns='" + SddmNs + "'><log recordTtl='30' maxSize='100' useMaxSize='true'/></GeneralConfiguration>")]
        [InlineData("<ScheduleConfiguration xmlns='" + SddmNs + "'>" +
                    "<programs><select type='simple'/><simple triggerPeriod='60'/><complex><week><mon daySchedule='d1'/><tue/><wed/><thu/><fri/><sat/><sun/></week>" +
                    "<daySchedule id='d1'><interval startMinute='0' duration='1440' triggerPeriod='60'/></daySchedule></complex></programs>" +
                    "<supplements><select type='complex'/><simple triggerPeriod='10'/><complex><week><mon/><tue/><wed/><thu/><fri/><sat/><sun/></week></complex></supplements>" +
                    "</ScheduleConfiguration>")]
        [InlineData("<SubscriptionConfiguration xmlns='" + SddmNs + "'><subscription id='1' productLine='AV' version='10' type='absolute'/>" +
                    "<subscriptionGroup id='G' identityTag='sp1'><subscription id='1'/></subscriptionGroup>" +
                    "<distributionGroup id='D' subscriptionGroupId='G' siteId='t1' format='CID'/></SubscriptionConfiguration>")]
        [InlineData("<SubscriptionPolicy xmlns='http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd' shortTag='REC' fixedVersionRollover='true'>" +
                    "<subscription id='1' productLine='AV' baseVersion='10' version='Recommended' type='generic'/></SubscriptionPolicy>")]
        [InlineData("<UpdatingPolicy xmlns='http://www.evtenia.com/xml/msys/updatingpolicy.xsd'><updateLocation bandwidth='0' macProtocol='afp'>" +
                    "<sourceSite searchOrder='0'><unc xmlns='" + SddmNs + "' uri='\\\\h\\s'/></sourceSite></updateLocation>" +
                    "<logging enabled='true' maxSize='1' logLevel='Verbose' numDaysToKeep='7'/><schedule autoUpdate='true' updateFrequency='10' useDialUp='false'/>" +
                    "<bootstrap usePrimary='true'/><intelligentUpdating enabled='false'/><subscription identityTag='sp1'/></UpdatingPolicy>")]
        public void PolicyEnvelopeCarriesEachConfiguration(string configuration)
        {
            // The block is wrapped in the common-namespace policy element of type sddm.
            string xml = "<policy xmlns='" + CommonNs + "' type='sddm'>" + configuration + "</policy>";
            AssertValid(xml);
            // This scribe writes UTF-16 rather than the UTF-8 used elsewhere, and the round trip
            // must still validate.
            var scribe = new SddmaScribe<Parser.policy>(Encoding.Unicode);
            Parser.policy parsed = scribe.FromXml(xml);
            object block = Assert.Single(parsed.Items);
            // The parsed item's class name must equal the block's root element name; the trailing
            // space stops a longer name from matching.
            Assert.StartsWith("<" + block.GetType().Name + " ", configuration);

            Parser.policy again = RoundTrip(scribe, parsed);
            // A second write of the reread object must equal the first, so writing is stable
            // across a round trip.
            Assert.Equal(scribe.ToXml(parsed), scribe.ToXml(again));
        }

        [Fact]
        public void ProductReleasesReplyIsTakenIntoProductReleasesDataAndWrittenBack()
        {
            // The AV release carries an identity tag, a release tag naming a Recommended version
            // and an include of ENG 3.9; ENG is listed as a release in its own right.
            string release = "<productRelease productLine='AV' version='10.8.1' type='absolute'>" +
                             "<attribute name='Features'><token value='CORE'/><token value='FW'/></attribute>" +
                             "<attribute name='IdentityTag'><token value='AV-10'/></attribute>" +
                             "<attribute name='DefaultHomeFolder'><string value='av'/></attribute>" +
                             "<attribute name='ReleaseTags'><releaseTag><element name='BaseVersion'><string value='10'/></element>" +
                             "<element name='Tag'><token value='Recommended'/></element><element name='Label'><token value='Rec'/></element></releaseTag></attribute>" +
                             "<includes><productReleaseID productLine='ENG' version='3.9' type='absolute'/></includes></productRelease>" +
                             "<productRelease productLine='ENG' version='3.9' type='absolute'/>";
            string xml = "<EntityEvent xmlns='" + SddmNs + "'><ProductReleasesReply><actionReply correlationID='c-1'/>" +
                         "<result name='all'>" + release + "</result></ProductReleasesReply></EntityEvent>";
            AssertValid(xml);
            // The EntityEvent's Item must be the ProductReleasesReply, which carries the
            // correlation ID from its actionReply.
            var reply = Assert.IsType<Parser.ProductReleasesReply>(new SddmaScribe<Parser.EntityEvent>(Encoding.UTF8, true).FromXml(xml).Item);
            Assert.Equal("c-1", reply.actionReply.correlationID);

            var data = new ProductReleasesData(ProductReleasesData.CurrentProductReleaseDataName);
            var updater = new ProductReleasesDataObjectUpdater();
            updater.UpdateObjectFromData(data, reply);
            // The updater builds one product instance per line; AV is picked out by its Line.
            IProductInstance av = data.ProductInstances.Single(instance => instance.Line == "AV");
            Assert.Equal("AV-10", av.IdentityTag);
            // The include becomes AV's one component, the ENG instance.
            Assert.Equal("ENG", av.Components.Cast<IProductInstance>().Single().Line);
            // The ReleaseTags attribute becomes a Generic release whose version is the Tag token,
            // Recommended.
            Assert.Contains(av.Releases.Cast<IProductRelease>(), r => r.Type == ProductReleaseType.Generic && r.Version == "Recommended");

            var written = new Parser.ProductReleasesReply();
            // Writing back from the data object produces a new reply, which is then round-tripped
            // through its own scribe.
            updater.UpdateDataFromObject(written, data);
            var scribe = new SddmaScribe<Parser.ProductReleasesReply>(Encoding.UTF8);
            Parser.ProductReleasesReply back = RoundTrip(scribe, written);
            // The first item of the written reply is the result holding the releases; AV is found
            // among them by productLine.
            var avBack = ((Parser.ProductReleaseResult)back.Items[0]).productRelease.Single(r => r.productLine == "AV");
            // The identity tag must come back as a single simple attribute value.
            Assert.Equal("AV-10", avBack.attribute.Single(a => a.name == Parser.AttributeName.IdentityTag).Items.Cast<Parser.SimpleAttribute>().Single().value);
        }
    }
}
