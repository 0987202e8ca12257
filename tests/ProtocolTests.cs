/*
 * Tests the protocol layer using XML built in memory, with no database or service graph involved.
 * It checks that the schema and transform resources load, and that the parsers read status, event,
 * data exchange, encryption, patch, web control and notification messages. The scribes are shown
 * to serialize object graphs and read them back with validation, and the COM reporting wrappers to
 * round-trip their configuration and schedules. StatusEnvelope wraps a payload in a status
 * document whose meta timestamp matches Stamp; ToStream feeds strings to the APIs that take
 * streams. The final test shows that a document breaking its schema is rejected with
 * InvalidOperationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Evtenia.Management;
using Evtenia.Management.Encryption;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.DataControl;
using Evtenia.Management.Protocol.DeviceControl;
using Evtenia.Management.Protocol.DynamicData;
using Evtenia.Management.Protocol.Encryption;
using Evtenia.Management.Protocol.Patch;
using Evtenia.Management.Protocol.Reporting;
using Evtenia.Management.Protocol.TamperProtection;
using Xunit;
using Parser = Evtenia.Management.Protocol.Parser;
using WebControl = Evtenia.Management.Protocol.WebControl;

namespace Evtenia.Tests
{
    /// <summary>
    /// The protocol layer (Evtenia.Management.Protocol): the resources, the parsers reading endpoint messages, the scribes
    /// writing and reading policies and catalogues, and the COM reporting wrappers.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// These are the target namespaces of the message schemas. Each test puts its root element
        /// in the namespace the parser under test expects.
        /// </summary>
        private const string StatusNs = "http://www.evtenia.com/xml/msys/status.xsd";
        private const string EventNs = "http://www.evtenia.com/xml/msys/event.xsd";
        private const string DataExchangeNs = "http://www.evtenia.com/xml/msys/dataexchange.xsd";
        private const string EncryptionNs = "http://www.evtenia.com/xml/msys/encryption.xsd";
        private const string PatchNs = "http://www.evtenia.com/xml/msys/patch.xsd";
        private const string WebControlNs = "http://www.evtenia.com/xml/msys/webcontrol.xsd";
        private const string NacNs = "http://www.evtenia.com/xml/msys/nacstatus.xsd";
        private const string GenericEventNs = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd";
        private const string MigrationReportNs = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd";

        /// <summary>
        /// Equals the timestamp written into the meta elements below. Parsed times are converted to
        /// UTC before comparison, so the tests do not depend on the machine's time zone.
        /// </summary>
        private static readonly DateTime Stamp = new DateTime(2024, 3, 5, 10, 15, 0, DateTimeKind.Utc);

        private static Stream ToStream(string xml)
        {
            // Encodes the text as UTF-8 bytes in a fresh stream positioned at the start.
            return new MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        private static string StatusEnvelope(string type, string data, string extra = "")
        {
            // The payload goes inside CDATA, so embedded markup is carried as text. The extra
            // markup follows the data element as a sibling within the status element.
            return "<status type='" + type + "' xmlns='" + StatusNs + "'>" +
                   "<meta protocolVersion='1.0' softwareVersion='5.2.1' timestamp='2024-03-05T10:15:00Z' errorCode='0'/>" +
                   "<version number='5.2'/>" +
                   "<data><![CDATA[" + data + "]]></data>" + extra +
                   "</status>";
        }

        // ---- Resources ----

        [Fact]
        public void XmlResourcesLoadEverySchemaAndTransform()
        {
            // The combined schema set must be compiled, and it holds 37 schemas.
            Assert.True(XmlResources.Schemas.AllSchemas.IsCompiled);
            Assert.Equal(37, XmlResources.Schemas.AllSchemas.Count);
            // Collects, by reflection, every static property of type XmlSchema, so a schema added
            // without a property would change the count.
            var schemas = typeof(XmlResources.Schemas).GetProperties()
                .Where(p => p.PropertyType == typeof(System.Xml.Schema.XmlSchema))
                .Select(p => (System.Xml.Schema.XmlSchema)p.GetValue(null)).ToList();
            Assert.Equal(37, schemas.Count);
            Assert.All(schemas, s => Assert.NotNull(s));
            // All 37 target namespaces are distinct, so no two properties return schemas for the
            // same namespace.
            Assert.Equal(37, schemas.Select(s => s.TargetNamespace).Distinct().Count());

            // The same reflection check is applied to the compiled XSLT transform properties, of
            // which there are 10.
            var transforms = typeof(XmlResources.Transforms).GetProperties()
                .Where(p => p.PropertyType == typeof(XslCompiledTransform))
                .Select(p => p.GetValue(null)).ToList();
            Assert.Equal(10, transforms.Count);
            Assert.All(transforms, t => Assert.NotNull(t));
            // A culture without its own report falls back to English.
            Assert.NotNull(XmlResources.Transforms.GetMigrationReportTransform("fr-CA"));
        }

        [Fact]
        public void MigrationReportTransformsWriteTheReportAndItsDetails()
        {
            // A report with one migrated policy, one group it was applied to, and one group left
            // unmigrated in the warnings.
            string report =
                "<MigrationReport xmlns='" + MigrationReportNs + "' hostName='srv1' endpointAddress='rms://srv1' acknowledged='false' protocolVersion='1.0' result='Success'>" +
                "<duration start='2024-03-05T10:00:00Z' end='2024-03-05T10:20:00Z'/>" +
                "<actions>" +
                "<MigratedLegacyUpdatingPolicy at='2024-03-05T10:01:00Z' name='Default.xml'/>" +
                "<AppliedUpdatingPolicyToGroup at='2024-03-05T10:03:00Z' group='Sales' updatingPolicy='Default.xml'/>" +
                "</actions>" +
                "<warnings><DidNotApplyUpdatingPolicyToGroup at='2024-03-05T10:04:00Z' group='Ops' legacyUpdatingPolicy='Other.xml'/></warnings>" +
                "</MigrationReport>";
            // Each transform runs with an empty argument list. CRLF is turned into LF so the
            // expected text does not depend on the platform's newlines.
            Func<XslCompiledTransform, string> render = transform =>
            {
                var output = new StringWriter();
                transform.Transform(XmlReader.Create(new StringReader(report)), new XsltArgumentList(), output);
                return output.ToString().Replace("\r\n", "\n");
            };

            // Yields one tab-separated "group, policy" line per AppliedUpdatingPolicyToGroup
            // action.
            Assert.Equal("Sales\tDefault.xml\n", render(XmlResources.Transforms.MigratedGroupsReport));
            // Built from the warnings element rather than from the actions.
            Assert.Equal("Ops\tOther.xml\n", render(XmlResources.Transforms.GroupsNotMigratedReport));
            Assert.Equal("Default.xml\n", render(XmlResources.Transforms.MigratedLegacyUpdatingPoliciesReport));
            // Writes the end attribute of the duration element with no trailing newline.
            Assert.Equal("2024-03-05T10:20:00Z", render(XmlResources.Transforms.MigrationCompletedTimeReport));
            string text = render(XmlResources.Transforms.GetMigrationReportTransform("en-GB"));
            // The Success result is rendered in words as "succeeded".
            Assert.StartsWith("EM Library migration report\nServer: srv1 (rms://srv1)\nResult: succeeded\n", text);
            Assert.Contains("Groups not migrated:\n  Ops: legacy updating policy Other.xml was not applied\n", text);
        }

        // ---- Parsers ----

        [Fact]
        public void StatusParserReadsTheStatusEnvelope()
        {
            // The NAC element is passed as the envelope's extra markup, so it sits after the data
            // element.
            string nac = "<Nac xmlns='" + NacNs + "'><ComplianceResult status='Compliant'/></Nac>";
            string xml = StatusEnvelope("NAC", "payload", nac);

            EndpointStatus status = StatusParser.Parse(ToStream(xml));

            Assert.Equal("NAC", status.Type);
            Assert.Equal("1.0", status.ProtocolVersion);
            Assert.Equal("5.2.1", status.SoftwareVersion);
            Assert.Equal(Stamp, status.Timestamp.ToUniversalTime());
            Assert.Equal(0, status.ErrorCode);
            // The CDATA content comes back unchanged as the Data string.
            Assert.Equal("payload", status.Data);

            // The same envelope through the serializer, as the NAC and auto-update receivers read it.
            Parser.status parsed = new Scribe().FromXml<Parser.status>(ToStream(xml));
            // This number comes from the version element, not from softwareVersion in meta.
            Assert.Equal("5.2", parsed.version.number);
            // The status Item is the Nac element, whose own Item is the compliance result.
            var result = Assert.IsType<Parser.ComplianceResult>(Assert.IsType<Parser.Nac>(parsed.Item).Item);
            Assert.Equal("Compliant", result.status);
        }

        [Fact]
        public void EventParserReadsTheEventEnvelope()
        {
            // Holds four data elements: one empty, one padded text, one whitespace only, and one
            // with CDATA markup.
            string xml =
                "<event type='Encryption' xmlns='" + EventNs + "'>" +
                "<meta protocolVersion='1.0' softwareVersion='5.2.1' timestamp='2024-03-05T10:15:00Z'/>" +
                "<data/>" +
                "<data>  first  </data>" +
                "<data> </data>" +
                "<data><![CDATA[<second/>]]></data>" +
                "</event>";

            var parser = new EventParser(XDocument.Parse(xml));

            Assert.Equal("Encryption", parser.Type);
            Assert.Equal("5.2.1", parser.SoftwareVersion);
            Assert.Equal(Stamp, parser.Timestamp.ToUniversalTime());
            // Text is trimmed, and the empty and whitespace-only elements are dropped, so two
            // entries remain. The CDATA markup is kept as plain text.
            Assert.Equal(new[] { "first", "<second/>" }, parser.Data);
        }

        [Fact]
        public void DataExchangeParserReadsAResponse()
        {
            // The protocol version is optional (the server leaves it out of its acknowledgements).
            string xml =
                "<response type='Encryption' xmlns='" + DataExchangeNs + "'>" +
                "<meta softwareVersion='3.1' timestamp='2024-03-05T10:15:00Z' sessionId='5c0e9a42-1b8e-4c38-9d6c-0b3e9f1f2a10'/>" +
                "<data><![CDATA[ <backup xmlns='" + EncryptionNs + "'>S2V5</backup> ]]></data>" +
                "</response>";

            var parser = new DataExchangeParser(XDocument.Parse(xml));

            Assert.Equal("Encryption", parser.Type);
            // When the protocolVersion attribute is absent, the parser reports "1.0".
            Assert.Equal("1.0", parser.ProtocolVersion);
            // The session id is taken from the meta element.
            Assert.Equal("5c0e9a42-1b8e-4c38-9d6c-0b3e9f1f2a10", parser.SessionId);
            // The whitespace around the CDATA content is trimmed before Data is returned.
            Assert.Equal("<backup xmlns='" + EncryptionNs + "'>S2V5</backup>", parser.Data);
        }

        [Fact]
        public void EncryptionParsersReadEventStatusAndKeyBackup()
        {
            // The message text surrounds an inline volume element.
            string eventXml =
                "<encryptionEvent xmlns='" + EncryptionNs + "' id='E-1' timestamp='2024-03-05T10:15:00Z' user='ann' domain='CORP' level='Error'>" +
                "<message code='0x1002'>Volume <volume name='C:'/> could not be encrypted</message></encryptionEvent>";
            var ev = new EncryptionEventParser(XDocument.Parse(eventXml));
            Assert.Equal("E-1", ev.Id);
            Assert.Equal("ann", ev.User);
            Assert.Equal("CORP", ev.Domain);
            // The level attribute is mapped onto the enum.
            Assert.Equal(EncryptionEventMessageLevel.Error, ev.MessageLevel);
            Assert.Equal("0x1002", ev.MessageCode);
            // Only a substring is checked, because the message text is split around the child
            // element.
            Assert.Contains("could not be encrypted", ev.Message);

            string statusXml =
                "<status xmlns='" + EncryptionNs + "' agentVersion='3.1' ready='true' poaEnabled='true' hardwareEncryption='false' " +
                "wolEnabled='false' encryptionState='Encrypted' encryptedVolumes='C:' unencryptedVolumes='D:'>" +
                "<uma><assignment user='ann' machine='PC1'/></uma></status>";
            // This parser only exposes the validated root element. The Attribute calls take a
            // typed default for when the attribute is missing.
            XElement root = new EncryptionStatusParser(ToStream(statusXml)).Root;
            Assert.Equal("3.1", root.Attribute("agentVersion", string.Empty));
            // The defaults passed here are the opposite of the document's values, so a true result
            // shows the value was read from the attribute.
            Assert.True(root.Attribute("poaEnabled", false));
            Assert.False(root.Attribute("hardwareEncryption", true));
            Assert.NotNull(root.Element(XName.Get("uma", EncryptionNs)));

            string failXml =
                "<fail xmlns='" + EncryptionNs + "'><error code='42'><insert name='volume' value='C:'/></error></fail>";
            // A fail document is also accepted as a key backup reply.
            Assert.Equal("fail", new EncryptionKeyBackupParser(ToStream(failXml)).Root.Name.LocalName);
        }

        [Fact]
        public void PatchStatusParserReadsTheStatusData()
        {
            string patch =
                "<status xmlns='" + PatchNs + "' agentVersion='1.2' serviceRunning='true' assessmentEnabled='false'>" +
                "<wua currentVersion='7.6' requiredVersion='7.4' installed='true' compatible='true'/></status>";
            // Parsing happens in two stages: first the status envelope, whose type must equal the
            // patch parser's type name.
            EndpointStatus envelope = StatusParser.Parse(ToStream(StatusEnvelope("patch", patch)));
            Assert.Equal(PatchStatusParser.StatusTypeName, envelope.Type);

            // The envelope's Data string is streamed again into the patch-specific parser.
            var status = new PatchStatusParser(ToStream(envelope.Data)).EndpointPatchStatus;

            Assert.Equal("1.2", status.AgentVersion);
            Assert.True(status.IsServiceRunning);
            Assert.False(status.IsAssessmentEnabled);
            Assert.Equal("7.6", status.WindowsUpdateAgentStatus.CurrentVersion);
            Assert.Equal("7.4", status.WindowsUpdateAgentStatus.RequiredVersion);
            Assert.True(status.WindowsUpdateAgentStatus.IsInstalled);
            Assert.True(status.WindowsUpdateAgentStatus.IsCompatible);
        }

        [Fact]
        public void WebControlParsersReadEventAndStatus()
        {
            // The web control event travels as CDATA inside a generic event envelope. That
            // envelope's meta has neither protocolVersion nor timestamp.
            string webEvent =
                "<WebControlEvent xmlns='" + WebControlNs + "' timestamp='2024-03-05T10:15:00Z' name='http://games.example/play' " +
                "domain='games.example' userDomain='CORP' userName='ann' action='blocked' reason='category' category='12' ruleId='r-7'/>";
            string eventXml =
                "<event type='webControl' xmlns='" + EventNs + "'><meta softwareVersion='10.3'/>" +
                "<data><![CDATA[" + webEvent + "]]></data></event>";

            var parsedEvent = new WebControl.EventParser().Parse(ToStream(eventXml));

            Assert.Equal("webControl", parsedEvent.Event.type);
            // The missing protocolVersion is read as "1.0".
            Assert.Equal("1.0", parsedEvent.Event.meta.protocolVersion);
            Assert.Equal(Stamp, parsedEvent.WebControlEvent.timestamp.ToUniversalTime());
            Assert.Equal("games.example", parsedEvent.WebControlEvent.domain);
            // The absent referringUrl attribute is read as an empty string, not null.
            Assert.Equal(string.Empty, parsedEvent.WebControlEvent.referringUrl);
            // The category attribute '12' is parsed as an integer.
            Assert.Equal(12, parsedEvent.WebControlEvent.category);
            var decoders = new WebControl.Decoders();
            // Decoders is indexed first by enumeration and then by the text value. Here
            // "webControl" maps to 2, "blocked" to 1, and "category" to 2.
            Assert.Equal(2, decoders[Enumerations.WebControlEventSubtype][parsedEvent.Event.type]);
            Assert.Equal(1, decoders[Enumerations.WebControlEventAction][parsedEvent.WebControlEvent.action]);
            Assert.Equal(2, decoders[Enumerations.WebControlEventReason][parsedEvent.WebControlEvent.reason]);

            // The status payload uses the same envelope helper as the other status tests.
            string statusXml = StatusEnvelope("WebControl", "<WebControlStatus xmlns='" + WebControlNs + "' agentVersion='2.0' enabled='true'/>");
            var parsedStatus = new WebControl.StatusParser().Parse(ToStream(statusXml));

            Assert.Equal("5.2.1", parsedStatus.Status.meta.softwareVersion);
            Assert.Equal(Stamp, parsedStatus.Status.meta.timestamp.ToUniversalTime());
            Assert.Equal("2.0", parsedStatus.WebControlStatus.agentVersion);
            Assert.True(parsedStatus.WebControlStatus.enabled);
        }

        [Fact]
        public void NotificationScribeReadsAGenericEvent()
        {
            // The timestamp uses a compact format and stays a raw string after parsing.
            string xml =
                "<notification xmlns='" + GenericEventNs + "' timestamp='20240305 101500'>" +
                "<user domain='CORP' userId='ann'/>" +
                "<event type='firewall' action='blocked' scfSubType='hiddenProcess' config='primary' name='svc.exe' fileSize='2048'>" +
                "<item role='launcher' file='svc.exe' path='C:\\Tools'/>" +
                "<traffic direction='out' localAddress='10.0.0.2' localPort='5000' remoteAddress='10.0.0.9' remotePort='80' ipProtocol='6'/>" +
                "</event></notification>";

            Parser.NotificationType notification = new NotificationScribe().FromXml(ToStream(xml));

            Assert.Equal("20240305 101500", notification.timestamp);
            Assert.Equal("ann", notification.user.userId);
            var ev = notification.@event.Single();
            Assert.Equal("firewall", ev.type);
            // The attributes are read into generated enums; @out escapes the C# keyword.
            Assert.Equal(Parser.SCFSubType.hiddenProcess, ev.scfSubType);
            Assert.Equal(Parser.ConfigurationType.primary, ev.config);
            Assert.Equal(2048L, ev.fileSize);
            // The event has no tamperTarget attribute, so its Specified flag stays false.
            Assert.False(ev.tamperTargetTypeSpecified);
            Assert.Equal(Parser.ProcessRoleType.launcher, ev.item.Single().role);
            Assert.Equal(Parser.DirectionType.@out, ev.traffic.direction);
            // Ports are kept as strings, not numbers.
            Assert.Equal("80", ev.traffic.remotePort);
        }

        // ---- Scribes ----

        [Fact]
        public void DataControlPolicyIsWrittenValidatedAndReadBack()
        {
            // Destinations are an object array that mixes element types. typeSpecified must be
            // true for the upload app's type to be written.
            var contentRule = new Parser.contentRule
            {
                name = "Card numbers",
                action = Parser.ruleAction.overridableBlock,
                ruleRevisionId = "r-1",
                destination = new object[] { new Parser.destinationDevice { type = "RemovableStorage" }, new Parser.destinationUploadApp { type = 3, typeSpecified = true } },
                excludeFile = new[] { new Parser.filenameExclusion { name = "*.log" } },
                excludeType = new Parser.TrueFileTypeCategoryExclusion[0],
                predefinedContentReferenceSet = new[] { new Parser.PredefinedContentReferenceSetContent { name = "Credit cards", quantity = 5, quantitySpecified = true } },
                contentReferenceSet = new[] { new Parser.contentReferenceSetContent { name = "Project names" } },
            };
            // Items mixes a filename match with a file type category, and their order is checked
            // on the way back.
            var fileRule = new Parser.fileRule
            {
                name = "Executables",
                action = Parser.ruleAction.block,
                Items = new object[] { new Parser.filenameMatch { name = "*.exe" }, new Parser.trueFileTypeCategory { type = "executable" } },
                destination = new object[0],
            };
            // The regular expression is carried as an attribute value, and the condition refers to
            // tag 7 by id.
            var condition = new Parser.contentCondition
            {
                name = "Project names",
                triggerWeight = 2,
                simpleExpressionSet = new[] { new Parser.simpleExpression { value = "apollo", count = 1, weight = 1, nearDistance = 0 } },
                regularExpressionSet = new[] { new Parser.regularExpression { value = "PRJ-[0-9]+", count = 2, weight = 1 } },
                tag = new[] { new Parser.Tag { idRef = 7 } },
            };
            var configuration = new Parser.configuration
            {
                scanning = new Parser.scanning { enabled = true },
                messaging = new Parser.messaging
                {
                    smtp = new Parser.smtp { enabled = true, emailSet = new[] { new Parser.smtpEmail { address = "admin@example.com" } } },
                    snmp = new Parser.snmp { enabled = false },
                    desktop = new Parser.desktop
                    {
                        enabled = true,
                        message = new[] { new Parser.desktopMessage { name = Parser.desktopMessageName.block, Value = "Blocked", displayMatchedRules = true } },
                    },
                },
                rules = new Parser.rules
                {
                    Items = new object[] { contentRule, fileRule },
                    contentConditions = new Parser.contentConditions { contentCondition = new[] { condition } },
                },
            };
            var scribe = new PolicyScribe();

            // The configuration is wrapped as the policy's single item before writing.
            string xml = scribe.ToXml(new Parser.policy { Items = new object[] { configuration } });
            Parser.policy read = scribe.FromXml(xml);

            var readConfiguration = Assert.IsType<Parser.configuration>(read.Items.Single());
            Assert.Equal("admin@example.com", readConfiguration.messaging.smtp.emailSet.Single().address);
            Assert.Equal("Blocked", readConfiguration.messaging.desktop.message.Single().Value);
            var readContentRule = Assert.IsType<Parser.contentRule>(readConfiguration.rules.Items[0]);
            Assert.Equal(Parser.ruleAction.overridableBlock, readContentRule.action);
            // Destination order is kept, so the upload app stays at index 1 and keeps its type 3.
            Assert.Equal(3, Assert.IsType<Parser.destinationUploadApp>(readContentRule.destination[1]).type);
            Assert.Equal(5, readContentRule.predefinedContentReferenceSet.Single().quantity);
            // The empty list may come back as null or as an empty array; the null case is replaced
            // with an empty array, so either passes.
            Assert.Empty(readContentRule.excludeType ?? new Parser.TrueFileTypeCategoryExclusion[0]);
            var readFileRule = Assert.IsType<Parser.fileRule>(readConfiguration.rules.Items[1]);
            Assert.Equal("executable", Assert.IsType<Parser.trueFileTypeCategory>(readFileRule.Items[1]).type);
            var readCondition = readConfiguration.rules.contentConditions.contentCondition.Single();
            Assert.Equal("PRJ-[0-9]+", readCondition.regularExpressionSet.Single().value);
            Assert.Equal(7, readCondition.tag.Single().idRef);

            // The rule list is a document of its own too.
            Parser.rules rules = new RuleScribe().FromXml(new RuleScribe().ToXml(configuration.rules));
            Assert.Equal(2, rules.Items.Length);
        }

        [Fact]
        public void DeviceControlPolicyIsWrittenValidatedAndReadBack()
        {
            // The email set is deliberately empty, and one removable storage type is blocked
            // except for a read-only device.
            var configuration = new Parser.DeviceControlConfiguration
            {
                scanning = new Parser.Scanning { enabled = true, alertOnly = true },
                messaging = new Parser.Messaging
                {
                    snmp = new Parser.Snmp { enabled = false },
                    smtp = new Parser.Smtp { enabled = true, emailSet = new Parser.SmtpEmail[0] },
                    desktop = new Parser.Desktop { enabled = true, message = "Device blocked" },
                },
                devices = new[]
                {
                    new Parser.Type
                    {
                        category = "Storage", value = "RemovableStorage", access = Parser.TypeAccess.blocked,
                        exemption = new[] { new Parser.Exemption { deviceId = "USB\\VID_0781", instanceId = "4C53", access = Parser.TypeAccess.readOnly } },
                    },
                },
            };
            var scribe = new DeviceControlScribe();

            Parser.policy read = scribe.FromXml(scribe.ToXml(new Parser.policy { Items = new object[] { configuration } }));

            var readConfiguration = Assert.IsType<Parser.DeviceControlConfiguration>(read.Items.Single());
            Assert.True(readConfiguration.scanning.alertOnly);
            // The empty email set must come back non-null, because Assert.Empty throws on null.
            Assert.Empty(readConfiguration.messaging.smtp.emailSet);
            Assert.Equal("Device blocked", readConfiguration.messaging.desktop.message);
            var device = readConfiguration.devices.Single();
            Assert.Equal(Parser.TypeAccess.blocked, device.access);
            Assert.Equal(Parser.TypeAccess.readOnly, device.exemption.Single().access);
        }

        [Fact]
        public void DynamicDataCataloguesAreWrittenValidatedAndReadBack()
        {
            // Builds a single English localised name array.
            Func<string, Parser.LocalisedName[]> names = name => new[] { new Parser.LocalisedName { languageCode = "en", name = name } };
            var deviceTypes = new Parser.deviceTypes
            {
                version = "2024.1",
                deviceTypeCategory = new[]
                {
                    new Parser.DeviceTypeCategory
                    {
                        name = "Storage",
                        allowedAccessibility = new[] { Parser.Accessibility.allowed, Parser.Accessibility.blocked },
                        localisedNames = names("Storage"),
                        deviceType = new[] { new Parser.DeviceType { name = "RemovableStorage", id = 3, visibleForDataControl = true, localisedNames = names("Removable storage") } },
                    },
                },
            };
            Parser.deviceTypes readDeviceTypes = new DeviceTypesScribe().FromXml(new DeviceTypesScribe().ToXml(deviceTypes));
            var category = readDeviceTypes.deviceTypeCategory.Single();
            Assert.Equal(new[] { Parser.Accessibility.allowed, Parser.Accessibility.blocked }, category.allowedAccessibility);
            Assert.Equal(3, category.deviceType.Single().id);
            Assert.Equal("Removable storage", category.deviceType.Single().localisedNames.Single().name);

            // The condition body is arbitrary XML in a namespace of its own, carried as a node
            // array.
            var body = new XmlDocument();
            body.LoadXml("<body xmlns='urn:x'><pattern>[0-9]{16}</pattern></body>");
            var conditions = new Parser.predefinedContentConditions
            {
                version = "2024.1",
                tagCategory = new[] { new Parser.TagCategory { id = 1, localisedNames = names("Region"), tagValue = new[] { new Parser.TagValue { id = 7, localisedNames = names("Europe") } } } },
                predefinedContentCondition = new[]
                {
                    new Parser.PredefinedContentCondition
                    {
                        // idSpecified must be set for the id to be written.
                        name = "Credit cards", id = 12, idSpecified = true, localisedNames = names("Credit cards"),
                        localisedDescriptions = new[] { new Parser.LocalisedText { languageCode = "en", text = "Card numbers" } },
                        tag = new[] { new Parser.Tag { idRef = 7 } },
                        quantity = new Parser.Quantity { defaultValue = 5, defaultValueSpecified = true, localisedDescriptions = new Parser.LocalisedText[0] },
                        body = body.DocumentElement.ChildNodes.Cast<XmlNode>().ToArray(),
                    },
                },
            };
            Parser.predefinedContentConditions readConditions =
                new PredefinedContentConditionsScribe().FromXml(new PredefinedContentConditionsScribe().ToXml(conditions));
            var condition = readConditions.predefinedContentCondition.Single();
            Assert.True(condition.idSpecified);
            Assert.Equal(5, condition.quantity.defaultValue);
            Assert.Equal(7, readConditions.tagCategory.Single().tagValue.Single().id);
            // The body is read back as an XmlNode array. OfType<XmlElement> skips any non-element
            // nodes before the pattern is read.
            var bodyNodes = Assert.IsType<XmlNode[]>(condition.body);
            Assert.Equal("[0-9]{16}", bodyNodes.OfType<XmlElement>().Single().InnerText);
        }

        [Fact]
        public void TamperProtectionPolicyIsWrittenValidatedAndReadBack()
        {
            var scribe = new TamperProtectionPolicyScribe();
            // The policy type is stored as the enum's integer value, together with its Specified
            // flag.
            var policy = new Parser.policy { type = "tamperProtection", Comp = new Parser.Comp { RevID = "rev-3", policyType = (int)PolicyType.TamperProtection, policyTypeSpecified = true } };

            Parser.policy read = scribe.FromXml(scribe.ToXml(policy));

            Assert.Equal("tamperProtection", read.type);
            Assert.Equal("rev-3", read.Comp.RevID);
            Assert.Equal((int)PolicyType.TamperProtection, read.Comp.policyType);
        }

        [Fact]
        public void SddmaScribeWritesAndReadsTranslations()
        {
            // The scribe is generic over the document type and here writes UTF-16, through
            // Encoding.Unicode.
            var scribe = new SddmaScribe<Parser.Translations>(Encoding.Unicode);
            var translations = new Parser.Translations
            {
                @namespace = "sddm",
                trans = new[]
                {
                    new Parser.Translation { name = "E42", group = "exceptions", type = "none", lang = "en-us", Value = "Could not reach the source" },
                    new Parser.Translation { name = "E42", group = "exceptions", type = "none", lang = "de-de", Value = "Quelle nicht erreichbar" },
                },
            };

            Parser.Translations read = scribe.FromXml(scribe.ToXml(translations));

            Assert.Equal("sddm", read.@namespace);
            // The two translations share a name and group and differ only by language; their order
            // is preserved.
            Assert.Equal(new[] { "Could not reach the source", "Quelle nicht erreichbar" }, read.trans.Select(t => t.Value));
            Assert.Equal("de-de", read.trans[1].lang);
        }

        // ---- Reporting (COM) ----

        [Fact]
        public void ReportingConfigurationRoundTripsThroughXml()
        {
            var report = new ReportingConfigurationWrapper();
            report.ReportType = ReportType.EventsPerUser;
            // Setting explicit start and end times makes the period read back as Custom.
            report.setReportingPeriodTimes(Stamp.AddDays(-7), Stamp);
            report.IntervalType = IntervalType.Day;
            report.SortBy = SortType.UserName;
            report.NumericType = NumericType.Percentages;
            // Setting a named group sets both LocationType and LocationName.
            report.LocationNamedGroup = "Sales";
            report.GroupBy = GroupByType.Computer;
            report.AlertsLike = "Troj*";
            // The rank filter's type and value are set together, here top 10.
            report.setRankFilter(RankFilterType.TopN, 10);
            report.ThreatTypeFilters = new uint[] { 1, 2 };
            report.PolicyTypeFilters = new uint[0];

            var read = new ReportingConfigurationWrapper();
            read.FromXml(report.ToXml());

            Assert.Equal(ReportType.EventsPerUser, read.ReportType);
            Assert.Equal(ReportingPeriodType.Custom, read.ReportingPeriodType);
            Assert.Equal(Stamp, read.ReportingPeriodEndtime.ToUniversalTime());
            Assert.Equal(IntervalType.Day, read.IntervalType);
            Assert.Equal(SortType.UserName, read.SortBy);
            Assert.Equal(NumericType.Percentages, read.NumericType);
            Assert.Equal(LocationType.NamedGroup, read.LocationType);
            Assert.Equal("Sales", read.LocationName);
            Assert.Equal(GroupByType.Computer, read.GroupBy);
            Assert.Equal("Troj*", read.AlertsLike);
            Assert.Equal(RankFilterType.TopN, read.RankFilterType);
            Assert.Equal(10u, read.RankFilterValue);
            Assert.Equal(new uint[] { 1, 2 }, read.ThreatTypeFilters);
            // A filter list that was never set reads back empty.
            Assert.Empty(read.EndpointTypeFilters);

            // Switching to a preset period and clearing the rank filter must also survive a second
            // round trip.
            read.ReportingPeriodType = ReportingPeriodType.LastMonth;
            read.setRankFilter(RankFilterType.NoFilter, 0);
            var again = new ReportingConfigurationWrapper();
            again.FromXml(read.ToXml());
            Assert.Equal(ReportingPeriodType.LastMonth, again.ReportingPeriodType);
            Assert.Equal(RankFilterType.NoFilter, again.RankFilterType);
        }

        [Fact]
        public void ReportScheduleRoundTripsThroughXml()
        {
            var timeZone = new TimeZoneInformation();
            timeZone.FirstDayOfTheWeek = 1;
            timeZone.Bias = -60;
            timeZone.StandardName = "W. Europe Standard Time";
            // The first argument is the month and the third the occurrence within the month. The
            // asserts below read these back as month 3 for the daylight date and occurrence 5 for
            // the standard date.
            timeZone.SetStandardDate(10, 0, 5, 3, 0);
            timeZone.DaylightName = "W. Europe Daylight Time";
            timeZone.DaylightBias = -60;
            timeZone.SetDaylightDate(3, 0, 5, 2, 0);
            var schedule = new ReportSchedule();
            schedule.Subject = "Weekly alerts";
            // Takes the start date, interval 7, report formats 1 and 3, recipients, a language
            // code and the time zone.
            schedule.setSchedule(Stamp, 7, new uint[] { 1, 3 }, new[] { "admin@example.com" }, 1033, timeZone);

            var read = new ReportSchedule();
            read.Deserialize(schedule.Serialize());

            Assert.True(read.isScheduleSet());
            Assert.Equal("Weekly alerts", read.Subject);
            // A Body that was never set reads back as an empty string.
            Assert.Equal(string.Empty, read.Body);
            Assert.Equal(Stamp, read.Date.ToUniversalTime());
            Assert.Equal(7u, read.Interval);
            Assert.Equal(new uint[] { 1, 3 }, read.Formats);
            Assert.Equal(new[] { "admin@example.com" }, read.EmailAddresses);
            Assert.Equal(1033u, read.Language);
            Assert.Equal(-60, read.TimeZoneInformation.Bias);
            Assert.Equal(3u, read.TimeZoneInformation.DaylightDate.Month);
            Assert.Equal(5u, read.TimeZoneInformation.StandardDate.DayOccurrenceWithinMonth);

            // A cleared schedule must also survive serialization as not set.
            read.clearSchedule();
            var cleared = new ReportSchedule();
            cleared.Deserialize(read.Serialize());
            Assert.False(cleared.isScheduleSet());
        }

        // ---- Validation ----

        [Fact]
        public void AMessageThatBreaksItsSchemaIsRejected()
        {
            // A status without its type.
            string status = StatusEnvelope("patch", "x").Replace("type='patch' ", string.Empty);
            // Schema violations surface as InvalidOperationException from the parser.
            Assert.Throws<InvalidOperationException>(() => StatusParser.Parse(ToStream(status)));

            // An encryption event without its id.
            string encryptionEvent = "<encryptionEvent xmlns='" + EncryptionNs + "' level='Error'><message code='1'/></encryptionEvent>";
            // The missing id is rejected as soon as the parser is constructed.
            Assert.Throws<InvalidOperationException>(() => new EncryptionEventParser(XDocument.Parse(encryptionEvent)));

            // A data control rule with an action the schema does not know.
            string rule = new ContentRuleScribe().ToXml(new Parser.contentRule { name = "r", action = Parser.ruleAction.block })
                .Replace("action=\"block\"", "action=\"shred\"");
            Assert.Throws<InvalidOperationException>(() => new ContentRuleScribe().FromXml(rule));
        }
    }
}
