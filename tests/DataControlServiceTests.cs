/*
 * Drives the data control service end to end against the database. Each test takes services from
 * the Application, opens an edit with Session.BeginEdit, builds conditions, rules or policies with
 * the private builders at the bottom, calls Session.Save and then checks the outcome through
 * another NewService call. Names get a random eight-character suffix from Unique so that tests
 * sharing one database do not clash. AuditedService sets a user session for the tests that expect
 * audit rows, and Validate checks exported XML against the compiled schemas.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using Evtenia.Management;
using Evtenia.Management.DataControl;
using Evtenia.Management.Protocol;
using Evtenia.Management.Services;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// Data control through the Application's DataControlService: content conditions, rules and policies edited in a
    /// session, saved and read back by a new service.
    /// </summary>
    public class DataControlServiceTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;

        public DataControlServiceTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AContentConditionWithAnExpressionIsSavedAndReadBack()
        {
            string name = Unique("Papers");
            IDataControlService service = NewService();
            service.Session.BeginEdit();
            // NewCondition asserts that the expression checks Ok, so a rejected expression fails
            // the test here, before anything is saved.
            ICustomContentCondition condition = NewCondition(service, name, "confidential & secr*");
            condition.Comment = "internal papers";
            service.Session.Save();

            var read = (ICustomContentCondition)NewService().ContentConditionService.GetContentCondition(name);
            Assert.Equal("internal papers", read.Comment);
            Assert.Equal("confidential & secr*", read.Expressions.ItemAt(0).Expression);
            // Read with plain SQL on a separate connection, outside the service, so the comment is
            // shown to reach the Comment column of dbo.ContentControlList.
            Assert.Equal("internal papers", Scalar("SELECT Comment FROM dbo.ContentControlList WHERE Name = @Name", name));
        }

        [Fact]
        public void AConditionCreatedAndDeletedBeforeSaveLeavesTheOtherChangesSaved()
        {
            string name = Unique("Papers");
            IDataControlService service = NewService();
            service.Session.BeginEdit();
            NewCondition(service, name, "confidential");
            // The Drafts condition is created and deleted inside the same edit, so it has nothing
            // to remove from the store; the save must still write the Papers condition made just
            // before it.
            service.ContentConditionService.DeleteContentCondition(NewCondition(service, Unique("Drafts"), "draft").Name);
            service.Session.Save();

            Assert.NotNull(NewService().ContentConditionService.GetContentCondition(name));
        }

        /// <summary>
        /// The first service seeds the predefined conditions and the shipped rules from DynamicData's resources; once
        /// seeded, a rule deleted stays deleted for the next service. A predefined condition is not deleted.
        /// </summary>
        [Fact]
        public void DataControlIsSeededFromTheResourcesOnce()
        {
            const string seededRule = "Archives to removable storage";
            IDataControlService service = NewService();
            // The seeded credit card condition brings a default quantity of 5 from the resource,
            // unlike the 7 that NewContentRule sets on a rule.
            Assert.Equal(5, CreditCards(service).ParameterInfo.DefaultQuantityValue);
            var fileRule = (IFileRule)service.RuleService.GetRule(seededRule);
            // The seeded rule holds exactly one file type condition, the archive type.
            Assert.Equal(new[] { "archive" }, fileRule.FileTypeConditions.Cast<IFileType>().Select(t => t.Id));

            service.Session.BeginEdit();
            fileRule.Delete();
            // The predefined condition is passed to the delete call too; it must still be found by
            // the next service.
            service.ContentConditionService.DeleteContentCondition(CreditCards(service).Name);
            service.Session.Save();
            Assert.NotNull(CreditCards(NewService()));
            // If the seeding ran again for this new service, the deleted rule would be back among
            // the descriptions.
            Assert.DoesNotContain(seededRule, NewService().RuleService.GetRuleDescriptions().Cast<IRuleDescription>().Select(r => r.Name));
        }

        /// <summary>
        /// An updated predefined conditions file under MSDC is imported when its version is newer by number: 10 after 9.
        /// </summary>
        [Fact]
        public void APredefinedConditionsFileOfVersion10IsImportedAfterVersion9()
        {
            string seed;
            // The shipped resource text is the starting point, so each generated file keeps every
            // seeded condition and changes only the version attribute and one appended condition.
            using (var reader = new StreamReader(fixture.Application.GetType().Assembly.GetManifestResourceStream(
                       "Evtenia.Management.Services.DynamicData.PredefinedContentControlLists.xml")))
            {
                seed = reader.ReadToEnd();
            }
            // The handler that the supplemental data handler calls for MSDC/PredefinedContentControlLists.xml.
            var dynamicData = (Evtenia.Management.Services.DynamicData.Service)fixture.Application.Services.GetService("DynamicDataService");
            foreach (string version in new[] { "9", "10" })
            {
                // For version 9 the appended condition is named "Version 9" with id 909 and regex
                // value v9; for 10 it is "Version 10", id 9010, v10. Both Replace calls need the
                // resource to contain the exact text version="1"> and the closing
                // predefinedContentConditions tag.
                string file = seed.Replace("version=\"1\">", "version=\"" + version + "\">").Replace(
                    "</predefinedContentConditions>",
                    "<predefinedContentCondition name=\"Version " + version + "\" id=\"90" + version + "\"><localisedNames>" +
                    "<localisedName languageCode=\"en\" name=\"Version " + version + "\"/></localisedNames><localisedDescriptions>" +
                    "<localisedDescription languageCode=\"en\" text=\"Version " + version + "\"/></localisedDescriptions><body>" +
                    "<regularExpression xmlns=\"\" value=\"v" + version + "\" count=\"1\" weight=\"1\"/></body>" +
                    "</predefinedContentCondition></predefinedContentConditions>");
                // Version 9 is loaded first, then 10; the content comes from a memory stream of
                // the UTF-8 bytes, and the FileInfo carries the file name.
                dynamicData.LoadPredefinedContentConditions(new FileInfo("PredefinedContentControlLists.xml"), new MemoryStream(Encoding.UTF8.GetBytes(file)));
            }

            // Compared as text, "10" sorts before "9", so seeing Version 10 here shows the
            // versions were compared as numbers.
            Assert.Contains("Version 10", NewService().ContentConditionService.GetContentConditions()
                .OfType<IPredefinedContentCondition>().Select(c => c.LocalisedName));
        }

        [Fact]
        public void AContentRuleAndAFileRuleAreSavedAndReadBack()
        {
            string contentRuleName = Unique("Card numbers out"), fileRuleName = Unique("Archives out"), conditionName = Unique("Papers");
            IDataControlService service = NewService();
            service.Session.BeginEdit();
            NewContentRule(service, contentRuleName, NewCondition(service, conditionName, "confidential"));
            IFileRule fileRule = NewFileRule(service, fileRuleName);
            service.Session.Save();

            IDataControlService reader = NewService();
            // The reader opens an edit before reading, since the rule it gets is changed and saved
            // further down.
            reader.Session.BeginEdit();
            var contentRule = (IContentRule)reader.RuleService.GetRule(contentRuleName);
            IPredefinedContentCondition creditCards = CreditCards(reader);
            int quantity;
            // TryGetQuantity gives back the quantity stored with the predefined condition: 7 as
            // NewContentRule set it, not the resource default of 5.
            Assert.True(contentRule.ContentConditions.TryGetQuantity(creditCards, out quantity));
            Assert.Equal(7, quantity);
            // The custom condition is fetched from the same reader service, so the rule's
            // collection must hold the object that service hands out for that name.
            Assert.True(contentRule.ContentConditions.Contains(reader.ContentConditionService.GetContentCondition(conditionName)));
            Assert.Equal(ActionType.Block, contentRule.Action);

            fileRule = (IFileRule)reader.RuleService.GetRule(fileRuleName);
            Assert.Equal(new[] { "archive" }, fileRule.FileTypeConditions.Cast<IFileType>().Select(t => t.Id));
            Assert.Equal(new[] { "Removable storage" }, fileRule.DestinationDeviceConditions.Cast<IDeviceTypeDefn>().Select(d => d.Name));

            // A change to the excluded file types alone is saved too.
            contentRule.ExcludedFileTypeConditions.Add(reader.RuleService.GetFileTypes().Cast<IFileType>().Single(t => t.Id == "document"));
            reader.Session.Save();
            // A third service reads the rule, so the excluded type is what the store now holds.
            contentRule = (IContentRule)NewService().RuleService.GetRule(contentRuleName);
            Assert.Equal(new[] { "document" }, contentRule.ExcludedFileTypeConditions.Cast<IFileType>().Select(t => t.Id));
        }

        [Fact]
        public void APolicyHoldingBothRulesIsSavedAuditedAndValid()
        {
            string policyName = Unique("Finance");
            IDataControlService service = AuditedService();
            IDataControlPolicy defaultPolicy = service.DataControlPolicyService.GetDefaultPolicy();
            // The audited client services and the plain Application services name the same default
            // policy.
            Assert.Equal(defaultPolicy.Name, NewService().DataControlPolicyService.GetDefaultPolicy().Name);
            service.Session.BeginEdit();
            IDataControlPolicy policy = service.DataControlPolicyService.CreatePolicy();
            policy.Name = policyName;
            policy.SetToFactoryConfiguration();
            policy.Rules.Add(NewContentRule(service, Unique("Card numbers out"), NewCondition(service, Unique("Papers"), "secret")));
            policy.Rules.Add(NewFileRule(service, Unique("Archives out")));
            // Before the save, only the newly created policy counts as affected by the pending
            // edits.
            Assert.Equal(new[] { policyName }, service.GetAffectedPolicyNames());
            service.Session.Save();

            IDataControlService reader = NewService();
            IDataControlPolicy read = reader.DataControlPolicyService.GetPolicy(policyName);
            // Both rules, the content rule and the file rule, come back with the stored policy.
            Assert.Equal(2, read.Rules.Count);
            Assert.Contains(policyName, reader.DataControlPolicyService.GetPolicyNames());
            Validate(read.ToXml());
            // Exactly one audit row is expected for the new policy's name: a successful
            // AddedAction.
            Assert.Equal(new[] { "AddedAction True" }, fixture.AuditRows(policyName));
            // The default policy's XML must pass the schemas as well, not only the new policy's.
            Validate(reader.DataControlPolicyService.GetDefaultPolicy().ToXml());
        }

        [Fact]
        public void TheFirstPolicySavedBeforeAnyDefaultIsSavedAndAudited()
        {
            // The stored data control default policy row is removed first, so the save below
            // happens while no default exists; the enum is passed as its integer value.
            fixture.Query("DELETE FROM dbo.DefaultPolicy WHERE PolicyType = @p0", (int)PolicyType.DataControl);
            string policyName = Unique("First");
            IDataControlService service = AuditedService();
            service.Session.BeginEdit();
            // The policy is given only a name, with no rules and no factory configuration.
            service.DataControlPolicyService.CreatePolicy().Name = policyName;
            service.Session.Save();

            Assert.Equal(new[] { "AddedAction True" }, fixture.AuditRows(policyName));
        }

        [Fact]
        public void ARuleExportedIsImportedIntoANewSessionAndOnlyOverwritesAsADuplicate()
        {
            string ruleName = Unique("Card numbers out"), conditionName = Unique("Papers");
            IDataControlService service = NewService();
            service.Session.BeginEdit();
            IContentRule rule = NewContentRule(service, ruleName, NewCondition(service, conditionName, "secret"));
            service.Session.Save();
            // The rule is exported after the save, and the XML is reused for every import below.
            string xml = service.ExportRule(rule);

            service = NewService();
            service.Session.BeginEdit();
            // The rule and its custom condition are deleted in a separate session, so the import
            // has to bring both back.
            service.RuleService.DeleteRule(ruleName);
            service.ContentConditionService.DeleteContentCondition(conditionName);
            service.Session.Save();

            IDataControlService target = NewService();
            target.Session.BeginEdit();
            IImportRuleResult imported = target.ImportRule(xml);
            // The imported rule exports again under the same name before anything is added to the
            // session.
            Assert.Contains(ruleName, target.ExportRule(imported.RuleCollection.ItemAt(0)));
            // The custom conditions go into the session before the rule that uses them.
            foreach (ICustomContentCondition condition in imported.ContentConditionCollection)
            {
                target.ImportContentConditionToSession(condition, ImportOption.DoNotOverwrite);
            }
            target.ImportRuleToSession(imported.RuleCollection.ItemAt(0), ImportOption.DoNotOverwrite);
            target.Session.Save();

            var read = (IContentRule)NewService().RuleService.GetRule(ruleName);
            // Two conditions: the predefined credit card numbers and the imported custom
            // condition.
            Assert.Equal(2, read.ContentConditions.Count);
            IDataControlService again = NewService();
            again.Session.BeginEdit();
            // With the rule now stored, DoNotOverwrite refuses the imported rule by name, while
            // Overwrite returns the very rule object the session already holds for that name.
            Assert.Throws<DuplicateNameException>(() => again.ImportRuleToSession(again.ImportRule(xml).RuleCollection.ItemAt(0), ImportOption.DoNotOverwrite));
            Assert.Same(again.RuleService.GetRule(ruleName), again.ImportRuleToSession(again.ImportRule(xml).RuleCollection.ItemAt(0), ImportOption.Overwrite));
            // Cancel drops the overwrite, so the stored rule is left as saved above.
            again.Session.Cancel();
        }

        /// <summary>The predefined condition that the seeding brings from the resource, with a quantity.</summary>
        private static IPredefinedContentCondition CreditCards(IDataControlService service)
        {
            // Matched by its localised name; Single fails the test unless exactly one predefined
            // condition carries it.
            return service.ContentConditionService.GetContentConditions().OfType<IPredefinedContentCondition>().Single(c => c.LocalisedName == "Credit card numbers");
        }

        /// <summary>A content rule that blocks the predefined credit card numbers (7 of them) with the given condition.</summary>
        private static IContentRule NewContentRule(IDataControlService service, string name, ICustomContentCondition condition)
        {
            IContentRule rule = service.RuleService.CreateContentRule();
            rule.Name = name;
            rule.Action = ActionType.Block;
            // The quantity 7 is the one AContentRuleAndAFileRuleAreSavedAndReadBack reads back
            // with TryGetQuantity.
            rule.ContentConditions.AddWithQuantity(CreditCards(service), 7);
            rule.ContentConditions.Add(condition);
            return rule;
        }

        /// <summary>A file rule for archives copied to removable storage, picked from the rule service's lists.</summary>
        private static IFileRule NewFileRule(IDataControlService service, string name)
        {
            IFileRule rule = service.RuleService.CreateFileRule();
            rule.Name = name;
            // Single fails unless the rule service lists exactly one file type with id "archive"
            // and, below, exactly one device type named "Removable storage".
            rule.FileTypeConditions.Add(service.RuleService.GetFileTypes().Cast<IFileType>().Single(t => t.Id == "archive"));
            rule.DestinationDeviceConditions.Add(service.RuleService.GetDeviceTypes().Cast<IDeviceTypeDefn>().Single(d => d.Name == "Removable storage"));
            return rule;
        }

        /// <summary>Validates <paramref name="xml"/> (the scribes' text, which starts with a byte order mark) against the compiled schemas, DataControl.xsd among them.</summary>
        private static void Validate(string xml)
        {
            XDocument document = XDocument.Parse(xml.TrimStart('\uFEFF'));
            // With addSchemaInfo true the validity is stored on each node and read from the root
            // on the next line; with a null handler a validation error throws instead of being
            // reported.
            document.Validate(XmlResources.Schemas.AllSchemas, null, true);
            Assert.Equal(XmlSchemaValidity.Valid, document.Root.GetSchemaInfo().Validity);
        }

        private IDataControlService NewService()
        {
            // Plain Application services with no user session, unlike AuditedService.
            return (IDataControlService)fixture.Application.Services.GetService("DataControlService");
        }

        /// <summary>The service of the client services with a user session, whose saves are audited.</summary>
        private IDataControlService AuditedService()
        {
            var clientServices = (ClientServicesCore)fixture.Application.ClientServices;
            // The user session is set on the shared ClientServicesCore before the service is
            // requested, with sub-estate 1 and a new random session id.
            clientServices.UserSession = new UserSession { ActiveSubEstate = 1, SessionId = Guid.NewGuid().ToString() };
            return (IDataControlService)clientServices.GetService("DataControlService");
        }

        private static string Unique(string name)
        {
            // The first eight hex digits of a GUID in "N" format, giving for example "Papers
            // 3f2a9c1b".
            return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static ICustomContentCondition NewCondition(IDataControlService service, string name, string expression)
        {
            ICustomContentCondition condition = service.ContentConditionService.CreateContentCondition();
            condition.Name = name;
            ISimpleExpression simple = service.ContentConditionService.CreateSimpleExpression();
            int offset;
            // SetExpression returns a check result and an offset; anything other than Ok fails the
            // calling test here.
            Assert.Equal(ExpressionCheckResult.Ok, simple.SetExpression(expression, out offset));
            condition.Expressions.Add(simple);
            return condition;
        }

        private object Scalar(string sql, string name)
        {
            // Runs the query on its own connection with the single @Name parameter and returns the
            // first column of the first row, or null when no row matches.
            using (var connection = new SqlConnection(fixture.ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@Name", name);
                return command.ExecuteScalar();
            }
        }
    }
}
