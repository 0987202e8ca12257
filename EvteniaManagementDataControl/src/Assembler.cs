/*
 * Converts a data-control policy between the parser's DTO types (policy, configuration, rules,
 * contentRule, fileRule, contentCondition and related types) and the in-memory model, in both
 * directions. Import methods resolve DTO references to file types, devices, applications and tags
 * through a DynamicDataProxy, and drop any the proxy does not know with a warning. Export methods
 * build new DTO objects and arrays from the model interfaces. Predefined content condition names
 * carry a fixed suffix inside the model so they are kept apart from custom condition names, and
 * the suffix is removed again on export. Rule export gathers the content conditions of all content
 * rules into one name-keyed set, so each condition definition is written once, however many rules
 * refer to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Evtenia.Management.DynamicData;
using log4net;
using System.Reflection;
using System.Collections;
using ExpressionCheckerLib;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Stateless apart from the logger and the name suffix constant, so every method can be called
    /// in any order and from any caller. Each Create*Dto method has an import counterpart, and the
    /// two must stay symmetric for a policy to survive a round trip.
    /// </summary>
    internal static class Assembler
    {
        /// <summary>
        /// the logger
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Suffix that marks a content condition name as predefined inside the model. The three
        /// name helpers below all depend on it, and names already held internally only convert back
        /// while it stays unchanged.
        /// </summary>
        private const string PredefinedContentConditionNameSpaceIdentifier = "_e1GtPa63or87H4yv";

        /// <summary>
        /// Appends the suffix with no checks, so an external name "X" becomes "X" followed by the
        /// suffix. A null name yields just the suffix, because C# string concatenation treats null
        /// as empty.
        /// </summary>
        internal static string ConvertExternalPredefinedContentConditionNameToInternalName(string externalName)
        {
            return externalName + PredefinedContentConditionNameSpaceIdentifier;
        }

        internal static bool IsInternalPredefinedContentConditionName(string name)
        {
            // Null returns false instead of throwing. EndsWith(string) with no comparison argument
            // uses the current culture's rules.
            return (name != null) ? name.EndsWith(PredefinedContentConditionNameSpaceIdentifier) : false;
        }

        /// <summary>
        /// Inverse of ConvertExternalPredefinedContentConditionNameToInternalName. Custom names,
        /// and null, come back unchanged, so any condition name can be passed in safely.
        /// </summary>
        internal static string ConvertContentConditionNameToExternalName(string name)
        {
            if (IsInternalPredefinedContentConditionName(name))
            {
                // Removes exactly the suffix length from the end. For "X" plus the suffix this
                // leaves "X".
                return name.Substring(0, name.Length - PredefinedContentConditionNameSpaceIdentifier.Length);
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// translate from internal predefined content condition to external
        /// </summary>
        /// <param name="predefinedContentCondition"></param>
        /// <returns></returns>
        private static PolicyPredefinedContentCondition CreatePredefinedContentConditionDto(PredefinedContentCondition predefinedContentCondition)
        {
            // Only the external name and the body are exported. The id, localised names,
            // descriptions, tags and quantity information held by the model are not written into
            // this DTO.
            return new PolicyPredefinedContentCondition()
            {
                name = ConvertContentConditionNameToExternalName(predefinedContentCondition.Name),
                body = predefinedContentCondition.Body
            };
        }

        /// <summary>
        /// Replaces the file rule's four match lists with the contents of the DTO's untyped item
        /// array. Each item is sorted into a list by its runtime type, and objects of any other
        /// type are skipped without a warning. A null array leaves all four lists empty.
        /// </summary>
        private static void PopulateItems(DynamicDataProxy dynamicData, Object[] items, IFileRule fileRule)
        {
            // The lists are cleared first, so applying a DTO to a rule that already has conditions
            // replaces them rather than adding to them.
            fileRule.ExcludedFileTypeConditions.Clear();
            fileRule.FileTypeConditions.Clear();
            fileRule.FileNameConditions.Clear();
            fileRule.FileNameExclusions.Clear();

            if (items != null)
            {
                foreach (Object obj in items)
                {
                    // The as-casts with continue send each object to the first type it matches.
                    // Order matters only if a DTO type could match more than one cast.
                    TrueFileTypeCategoryExclusion trueFileTypeCategoryExclusion = obj as TrueFileTypeCategoryExclusion;

                    if (trueFileTypeCategoryExclusion != null)
                    {
                        // The type id is resolved through the dynamic data. An unknown id is
                        // logged and left out, so the rule loses that condition rather than
                        // failing the import.
                        PopulateFileTypeCondition(dynamicData, trueFileTypeCategoryExclusion.type, fileRule.ExcludedFileTypeConditions);
                        continue;
                    }

                    trueFileTypeCategory trueFileTypeCategory = obj as trueFileTypeCategory;
                    if (trueFileTypeCategory != null)
                    {
                        PopulateFileTypeCondition(dynamicData, trueFileTypeCategory.type, fileRule.FileTypeConditions);
                        continue;
                    }

                    filenameMatch filenameMatch = obj as filenameMatch;
                    if (filenameMatch != null)
                    {
                        // File name patterns are stored as the raw strings from the DTO, with no
                        // lookup or validation.
                        fileRule.FileNameConditions.Add(filenameMatch.name);
                        continue;
                    }

                    filenameExclusion filenameExclusion = obj as filenameExclusion;
                    if (filenameExclusion != null)
                    {
                        fileRule.FileNameExclusions.Add(filenameExclusion.name);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a full predefined condition from its DTO: the internal (suffixed) name, the
        /// optional id, localised names and descriptions, resolved tags and an optional quantity
        /// parameter. localisedNames and localisedDescriptions are enumerated without a null check,
        /// so the DTO must supply both arrays, even if they are empty.
        /// </summary>
        public static PredefinedContentCondition CreatePredefinedContentCondition(DynamicDataProxy dynamicData, Evtenia.Management.Protocol.Parser.PredefinedContentCondition contentCondition)
        {
            NamedEntity namedEntity;
            string internalName = ConvertExternalPredefinedContentConditionNameToInternalName(contentCondition.name);
            // idSpecified tells whether the id field carries a value. When it is false, the id
            // field is ignored and the entity is built from the name alone.
            if (contentCondition.idSpecified)
            {
                namedEntity = new NamedEntity(internalName, contentCondition.id);
            }
            else
            {
                namedEntity = new NamedEntity(internalName);
            }

            foreach (Evtenia.Management.Protocol.Parser.LocalisedName name in contentCondition.localisedNames)
            {
                namedEntity.AddLocalisedName(name.languageCode, name.name);
            }

            LocalisedEntity localisedEntity = new LocalisedEntity();
            foreach (Evtenia.Management.Protocol.Parser.LocalisedText description in contentCondition.localisedDescriptions)
            {
                localisedEntity.AddLocalisedName(description.languageCode, description.text);
            }

            // Tag references are resolved against every tag category of the dynamic data. Unknown
            // ids are only logged, so the condition can still be created with fewer tags.
            TagValueCollection tags = new TagValueCollection();
            PopulateReferencedTags(dynamicData.TagCategories, contentCondition.tag, tags);

            ContentConditionParameterInfo parameterInfo = null;
            // A null quantity element means the condition takes no parameter. parameterInfo then
            // stays null, and CreateContentRuleDto later reads that as "write no quantity for this
            // condition".
            if (contentCondition.quantity != null)
            {
                // A default is used only when defaultValueSpecified is set. For example,
                // defaultValue 5 with the flag true gives 5, while the same 5 with the flag false
                // gives null.
                int? defaultQuantity = contentCondition.quantity.defaultValueSpecified ? (int?)contentCondition.quantity.defaultValue : default(int?);
                LocalisedEntity quantityDescription = new LocalisedEntity();
                foreach (Evtenia.Management.Protocol.Parser.LocalisedText description in contentCondition.quantity.localisedDescriptions)
                {
                    quantityDescription.AddLocalisedName(description.languageCode, description.text);
                }
                // The quantity descriptions are kept apart from the condition's own descriptions
                // built above, so each localised text stays attached to its own element.
                parameterInfo = new ContentConditionParameterInfo(dynamicData, defaultQuantity, quantityDescription);
            }

            return new PredefinedContentCondition(dynamicData, contentCondition.body, namedEntity, localisedEntity, tags, parameterInfo);
        }

        /// <summary>
        /// For each referenced tag id, searches the categories in enumeration order and takes the
        /// tag value from the first category that has it. The value is added to referencedTags
        /// under its own Id. A null tags array does nothing. The cost grows with the number of
        /// references times the number of categories.
        /// </summary>
        private static void PopulateReferencedTags(ITagCategoryCollection availableTags, Tag[] tags, ITagValueCollection referencedTags)
        {
            if (tags != null)
            {
                foreach (Tag uniqueId in tags)
                {
                    ITagValue tagValue;
                    bool tagFound = false;
                    // The category collection is enumerated as DictionaryEntry pairs, so each
                    // Value has to be cast to ITagCategory.
                    foreach (DictionaryEntry tagCategoryEntry in availableTags)
                    {
                        // use tag Ids for global lookups
                        ITagCategory tagCategory = (ITagCategory)tagCategoryEntry.Value;
                        if (tagCategory.TagValues.TryGetTagValue(uniqueId.idRef, out tagValue))
                        {
                            // ignore duplicates since there seems to be quite a lot of
                            // these in the XML
                            if (!referencedTags.Contains(tagValue.Id))
                            {
                                referencedTags.Add(tagValue.Id, tagValue);
                            }
                            // The break stops the search at the first match. An id that exists in
                            // several categories therefore always resolves to the first category
                            // enumerated.
                            tagFound = true;
                            break;
                        }
                    }
                    // An unresolved reference produces a warning rather than an exception, so one
                    // stale tag id does not abort the import.
                    if (!tagFound)
                    {
                        m_log.WarnFormat("ignoring unknown tag reference {0}", uniqueId.idRef);
                    }
                }
            }
        }

        /// <summary>
        /// Fills an existing custom condition from its DTO. Expressions are appended to
        /// contentCondition.Expressions without clearing it first. Each expression is checked by
        /// the syntax checker, and the first one that fails throws InvalidExpressionException.
        /// Expressions added before the failing one remain on the target.
        /// </summary>
        public static void CreateContentCondition(DynamicDataProxy dynamicData, contentCondition contentConditionDto, ISyntaxChecker checker, ICustomContentCondition contentCondition)
        {
            if (contentConditionDto == null)
            {
                // Only the DTO is checked here. The target condition and the dynamic data are used
                // without a null check.
                throw new ArgumentNullException("contentConditionDto");
            }

            // Null name and comment become empty strings, so the model never holds null for
            // either.
            contentCondition.Name = (contentConditionDto.name != null) ? contentConditionDto.name : "";

            contentCondition.Comment = (contentConditionDto.comment != null) ? contentConditionDto.comment : "";

            contentCondition.TriggerWeight = contentConditionDto.triggerWeight;

            int errorPosition;
            // simpleExpressionSet and regularExpressionSet are enumerated without a null check, so
            // both must be arrays. CreateContentConditionDto always writes arrays, never null.
            foreach (simpleExpression simpleExpressionDto in contentConditionDto.simpleExpressionSet)
            {
                ISimpleExpression simpleExpression = new SimpleExpression(checker);
                // The DTO holds signed ints and the model holds uints. CreateContentConditionDto
                // casts back to int, so values round-trip unchanged in the range the two types
                // share, 0 to int.MaxValue.
                simpleExpression.NearDistance = (uint)simpleExpressionDto.nearDistance;
                simpleExpression.Count = (uint)simpleExpressionDto.count;
                simpleExpression.Weight = simpleExpressionDto.weight;
                // SetExpression reports a check result together with the position of the error.
                // Only ExpressionCheckResult.Ok lets the expression be added.
                ExpressionCheckResult result = simpleExpression.SetExpression(simpleExpressionDto.value, out errorPosition);
                if (result != ExpressionCheckResult.Ok)
                {
                    // The position is formatted with the invariant culture, so the message text
                    // does not depend on the machine's locale.
                    throw new InvalidExpressionException("Invalid expression in XML, returned error code "
                        + result + ", detected at location " + errorPosition.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    contentCondition.Expressions.Add(simpleExpression);
                }
            }

            // Regular expressions follow the same steps as simple ones, but have no near distance
            // because IExpression does not expose one.
            foreach (regularExpression regularExpressionDto in contentConditionDto.regularExpressionSet)
            {
                IExpression regexExpression = new RegexExpression(checker);
                regexExpression.Count = (uint)regularExpressionDto.count;
                regexExpression.Weight = regularExpressionDto.weight;
                ExpressionCheckResult result = regexExpression.SetExpression(regularExpressionDto.value, out errorPosition);

                if (result != ExpressionCheckResult.Ok)
                {
                    throw new InvalidExpressionException("Invalid expression in XML, returned error code "
                        + result + ", detected at location " + errorPosition.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    contentCondition.Expressions.Add(regexExpression);
                }
            }
            // Tags are resolved last, into the condition's own Tags collection. That collection is
            // not cleared here, so existing tags are kept.
            PopulateReferencedTags(dynamicData.TagCategories, contentConditionDto.tag, contentCondition.Tags);
        }

        /// <summary>
        /// Reverse of CreateContentCondition. It splits the condition's expressions into a simple
        /// set and a regular set, and writes tag ids only when tagReferencesExport is Include and
        /// the condition has at least one tag. Otherwise the tag field stays at its default.
        /// </summary>
        public static contentCondition CreateContentConditionDto(ICustomContentCondition contentCondition, TagsExport tagReferencesExport)
        {
            contentCondition contentConditionDto = new contentCondition();
            contentConditionDto.name = contentCondition.Name;
            contentConditionDto.comment = contentCondition.Comment;
            contentConditionDto.triggerWeight = contentCondition.TriggerWeight;

            List<simpleExpression> simpleExpressions = new List<simpleExpression>();
            List<regularExpression> regularExpressions = new List<regularExpression>();

            foreach (IExpression expression in contentCondition.Expressions)
            {
                // Anything that is not an ISimpleExpression is exported as a regular expression. A
                // new kind of IExpression would therefore land in regularExpressionSet unless this
                // check is extended.
                ISimpleExpression simpleExpression = expression as ISimpleExpression;
                if (simpleExpression != null)
                {
                    simpleExpression simpleExpressionDto = new simpleExpression();
                    simpleExpressionDto.count = (int)expression.Count;
                    simpleExpressionDto.value = expression.Expression;
                    simpleExpressionDto.weight = expression.Weight;
                    // Near distance exists only on simple expressions, which is why the two DTO
                    // types are filled differently.
                    simpleExpressionDto.nearDistance = (int)simpleExpression.NearDistance;
                    simpleExpressions.Add(simpleExpressionDto);
                }
                else
                {
                    regularExpression regularExpressionDto = new regularExpression();
                    regularExpressionDto.count = (int)expression.Count;
                    regularExpressionDto.value = expression.Expression;
                    regularExpressionDto.weight = expression.Weight;
                    regularExpressions.Add(regularExpressionDto);
                }
            }

            // ToArray yields empty arrays rather than null when there are no expressions. This
            // matches the unchecked loops in CreateContentCondition when the DTO is read back in.
            contentConditionDto.simpleExpressionSet = simpleExpressions.ToArray();
            contentConditionDto.regularExpressionSet = regularExpressions.ToArray();

            // Only tag ids are written, which is enough for PopulateReferencedTags to look them up
            // again on import.
            if ((tagReferencesExport == TagsExport.Include) && (contentCondition.Tags.Count > 0))
            {
                List<Tag> tagsDto = new List<Tag>();
                foreach (int tagId in contentCondition.Tags.Identities)
                {
                    Tag tagDto = new Tag();
                    tagDto.idRef = tagId;
                    tagsDto.Add(tagDto);
                }
                contentConditionDto.tag = tagsDto.ToArray();
            }

            return contentConditionDto;
        }

        /// <summary>
        /// Returns the first localised name whose language code equals the proxy's Language exactly
        /// and whose text is not null or empty. Otherwise it returns the DTO's plain name. For
        /// example, with Language "de" and entries ("en","Files") and ("de",""), the empty German
        /// entry is skipped and defaultName is returned.
        /// </summary>
        private static string GetRuleName(DynamicDataProxy dynamicData, string defaultName, LocalisedName[] localisedNames)
        {
            if (localisedNames != null)
            {
                foreach (LocalisedName entry in localisedNames)
                {
                    if (entry.languageCode == dynamicData.Language && !String.IsNullOrEmpty(entry.name))
                    {
                        return entry.name;
                    }
                }
            }

            return defaultName;
        }

        /// <summary>
        /// Works like GetRuleName, except that only a null text is skipped. An empty localised
        /// description for the current language therefore replaces the default comment.
        /// </summary>
        private static string GetRuleComment(DynamicDataProxy dynamicData, string defaultComment, LocalisedText[] localisedDescriptions)
        {
            if (localisedDescriptions != null)
            {
                foreach (LocalisedText entry in localisedDescriptions)
                {
                    if (entry.languageCode == dynamicData.Language && entry.text != null)
                    {
                        return entry.text;
                    }
                }
            }

            return defaultComment;
        }

        /// <summary>
        /// Fills an existing file rule: localised name and comment, action, match items and
        /// destinations. An unknown action throws after Name and Comment have already been set, but
        /// before the item and destination lists are changed.
        /// </summary>
        public static void CreateFileRule(DynamicDataProxy dynamicData, fileRule fileRuleDto, IFileRule fileRule)
        {
            if (fileRuleDto == null)
            {
                throw new ArgumentNullException("fileRuleDto");
            }

            fileRule.Name = GetRuleName(dynamicData, fileRuleDto.name, fileRuleDto.localisedNames);
            fileRule.Comment = GetRuleComment(dynamicData, fileRuleDto.comment, fileRuleDto.localisedDescriptions);
            // Only three DTO actions are supported. This mapping and the reverse switch in
            // CreateFileRuleDto must stay in step, or an exported rule cannot be read back in.
            switch (fileRuleDto.action)
            {
                case ruleAction.alertOnly:
                    fileRule.Action = ActionType.AlertOnly;
                    break;

                case ruleAction.block:
                    fileRule.Action = ActionType.Block;
                    break;

                case ruleAction.overridableBlock:
                    fileRule.Action = ActionType.OverridableBlock;
                    break;
                default:
                    throw new ArgumentException("unknown action type in content rule XML");
            }
            // Both helpers clear their lists before adding, so calling CreateFileRule again on the
            // same rule replaces its conditions.
            PopulateItems(dynamicData, fileRuleDto.Items, fileRule);
            PopulateDestinations(dynamicData, fileRuleDto.destination, fileRule);
        }

        /// <summary>
        /// Exports the rule's current Name and Comment rather than any localised variants, the Guid
        /// as the revision id, the action, the destinations, and the four match lists. The lists
        /// are written into one untyped item array.
        /// </summary>
        public static fileRule CreateFileRuleDto(IFileRule fileRule)
        {
            fileRule fileRuleDto = new fileRule();
            fileRuleDto.name = fileRule.Name;
            fileRuleDto.comment = fileRule.Comment;
            fileRuleDto.ruleRevisionId = fileRule.Guid;
            switch (fileRule.Action)
            {
                case ActionType.AlertOnly:
                    fileRuleDto.action = ruleAction.alertOnly;
                    break;

                case ActionType.Block:
                    fileRuleDto.action = ruleAction.block;
                    break;

                case ActionType.OverridableBlock:
                    fileRuleDto.action = ruleAction.overridableBlock;
                    break;

                default:
                    throw new ArgumentException("unknown action type in content rule");
            }
            fileRuleDto.destination = PopulateDtoDestinations(fileRule);

            // Items are written in a fixed order: exclusions, matches, type categories, then
            // excluded types. The order has no effect on import, because PopulateItems sorts items
            // by type.
            List<object> items = new List<object>();

            foreach (string s in fileRule.FileNameExclusions)
            {
                filenameExclusion filenameExclusion = new filenameExclusion();
                filenameExclusion.name = s;
                items.Add(filenameExclusion);
            }

            foreach (string s in fileRule.FileNameConditions)
            {
                filenameMatch filenameMatch = new filenameMatch();
                filenameMatch.name = s;
                items.Add(filenameMatch);
            }

            foreach (FileType fileType in fileRule.FileTypeConditions)
            {
                trueFileTypeCategory trueFileTypeCategory = new trueFileTypeCategory();
                // Only the file type Id is exported. On import, PopulateFileTypeCondition turns it
                // back into a FileType through the dynamic data.
                trueFileTypeCategory.type = fileType.Id;
                items.Add(trueFileTypeCategory);
            }
            foreach (FileType fileType in fileRule.ExcludedFileTypeConditions)
            {
                TrueFileTypeCategoryExclusion trueFileTypeCategoryExclusion = new TrueFileTypeCategoryExclusion();
                trueFileTypeCategoryExclusion.type = fileType.Id;
                items.Add(trueFileTypeCategoryExclusion);
            }

            fileRuleDto.Items = items.ToArray();

            return fileRuleDto;
        }

        /// <summary>
        /// Builds the untyped destination array shared by file and content rules: devices first,
        /// then application categories, then application identities. PopulateDestinations tells the
        /// two kinds of destinationUploadApp apart by checking value first and typeSpecified
        /// second.
        /// </summary>
        private static Object[] PopulateDtoDestinations(IRule rule)
        {
            List<Object> destinations = new List<Object>();
            foreach (DeviceTypeDefn deviceType in rule.DestinationDeviceConditions)
            {
                destinationDevice destinationdevice = new destinationDevice();
                destinationdevice.type = deviceType.Id;
                destinations.Add(destinationdevice);
            }

            foreach (ApplicationCategory applicationCategory in rule.DestinationApplicationCategoryConditions)
            {
                destinationUploadApp destinationuploadapp = new destinationUploadApp();
                destinationuploadapp.type = applicationCategory.Id;
                // typeSpecified marks the type as present. Without it, PopulateDestinations would
                // find neither a value nor a type and would drop the category.
                destinationuploadapp.typeSpecified = true;
                destinations.Add(destinationuploadapp);
            }

            foreach (ApplicationIdentity applicationIdentity in rule.DestinationApplicationIdentityConditions)
            {
                destinationUploadApp destinationuploadapp = new destinationUploadApp();
                // An identity travels in value with typeSpecified left false, so on import it is
                // taken as an application identity.
                destinationuploadapp.value = applicationIdentity.Id;
                destinations.Add(destinationuploadapp);
            }
            return destinations.ToArray();
        }

        /// <summary>
        /// Resolves one file type id and adds it to the given collection. An unknown id is logged
        /// and skipped, so DTOs that name file types missing from the current dynamic data still
        /// load.
        /// </summary>
        private static void PopulateFileTypeCondition(DynamicDataProxy dynamicData, string dtoFileTypeId, IFileTypeCollection conditions)
        {
            FileType fileType = dynamicData.GetFileType(dtoFileTypeId);
            if (fileType == null)
            {
                m_log.WarnFormat("ignoring unknown file type {0}", dtoFileTypeId);
            }
            else
            {
                conditions.Add(fileType);
            }
        }

        /// <summary>
        /// Replaces the rule's three destination lists with the resolved DTO destinations. Each
        /// lookup failure is logged and skipped, and objects of other types are ignored.
        /// </summary>
        private static void PopulateDestinations(DynamicDataProxy dynamicData, Object[] destinations, IRule rule)
        {
            rule.DestinationDeviceConditions.Clear();
            rule.DestinationApplicationCategoryConditions.Clear();
            rule.DestinationApplicationIdentityConditions.Clear();

            if (destinations != null)
            {
                foreach (Object destination in destinations)
                {
                    destinationDevice destinationDevice = destination as destinationDevice;
                    if (destinationDevice != null)
                    {
                        DeviceTypeDefn destinationDeviceType = dynamicData.GetDeviceType(destinationDevice.type);
                        if (destinationDeviceType == null)
                        {
                            m_log.WarnFormat("ignoring unknown device type {0}", destinationDevice.type);
                        }
                        else
                        {
                            rule.DestinationDeviceConditions.Add(destinationDeviceType);
                        }
                    }
                    else
                    {
                        destinationUploadApp destinationUploadApp = destination as destinationUploadApp;
                        if (destinationUploadApp != null)
                        {
                            // value is checked before typeSpecified. An entry that has both is
                            // therefore read only as an application identity, and its type is
                            // ignored.
                            if (!String.IsNullOrEmpty(destinationUploadApp.value))
                            {
                                ApplicationIdentity applicationIdentity = dynamicData.GetApplication(destinationUploadApp.value);
                                if (applicationIdentity == null)
                                {
                                    m_log.WarnFormat("ignoring unknown application {0}", destinationUploadApp.value);
                                }
                                else
                                {
                                    rule.DestinationApplicationIdentityConditions.Add(applicationIdentity);
                                }
                            }
                            else if (destinationUploadApp.typeSpecified)
                            {
                                ApplicationCategory applicationCategory = dynamicData.GetApplicationCategory(destinationUploadApp.type);
                                if (applicationCategory == null)
                                {
                                    m_log.WarnFormat("ignoring unknown application category {0}", destinationUploadApp.type);
                                }
                                else
                                {
                                    rule.DestinationApplicationCategoryConditions.Add(applicationCategory);
                                }
                            }
                            else
                            {
                                // no/invalid application destination has been specified
                                // this may be a future policy with potential future
                                // destination applications...
                            }
                            continue;
                        }
                        // no/invalid destination has been specified
                        // this may be a future policy with potential future
                        // destinations, such as network locations
                    }
                }
            }
        }

        /// <summary>
        /// Fills a content rule's name, comment, action, destinations, file name exclusions and
        /// excluded file types. The content conditions the rule refers to are not attached here;
        /// CreateRules adds them after this call.
        /// </summary>
        public static void CreateContentRule(DynamicDataProxy dynamicData, contentRule contentRuleDto, IContentRule contentRule)
        {
            if (contentRuleDto == null)
            {
                throw new ArgumentNullException("contentRuleDto");
            }

            contentRule.Name = GetRuleName(dynamicData, contentRuleDto.name, contentRuleDto.localisedNames);

            contentRule.Comment = GetRuleComment(dynamicData, contentRuleDto.comment, contentRuleDto.localisedDescriptions);

            switch (contentRuleDto.action)
            {
                case ruleAction.alertOnly:
                    contentRule.Action = ActionType.AlertOnly;
                    break;

                case ruleAction.block:
                    contentRule.Action = ActionType.Block;
                    break;

                case ruleAction.overridableBlock:
                    contentRule.Action = ActionType.OverridableBlock;
                    break;
                default:
                    throw new ArgumentException("unknown action type in content rule XML");
            }
            PopulateDestinations(dynamicData, contentRuleDto.destination, contentRule);

            // Both exclusion lists are cleared before they are filled, so reapplying a DTO
            // replaces the earlier values.
            contentRule.FileNameExclusions.Clear();
            if (contentRuleDto.excludeFile != null)
            {
                foreach (filenameExclusion filenameExclusion in contentRuleDto.excludeFile)
                {
                    contentRule.FileNameExclusions.Add(filenameExclusion.name);
                }
            }

            contentRule.ExcludedFileTypeConditions.Clear();
            if (contentRuleDto.excludeType != null)
            {
                foreach (TrueFileTypeCategoryExclusion trueFileTypeCategory in contentRuleDto.excludeType)
                {
                    // Excluded types go through the same lookup as file rules, so unknown ids are
                    // logged and dropped.
                    PopulateFileTypeCondition(dynamicData, trueFileTypeCategory.type, contentRule.ExcludedFileTypeConditions);
                }
            }
        }

        /// <summary>
        /// Exports a content rule, including references to its content conditions split into
        /// predefined and custom lists. Predefined names are written without the internal suffix. A
        /// quantity is written whenever the predefined condition takes a parameter.
        /// </summary>
        public static contentRule CreateContentRuleDto(IContentRule contentRule)
        {
            contentRule contentRuleDto = new contentRule();
            contentRuleDto.name = contentRule.Name;
            contentRuleDto.comment = contentRule.Comment;
            contentRuleDto.ruleRevisionId = contentRule.Guid;
            switch (contentRule.Action)
            {
                case ActionType.AlertOnly:
                    contentRuleDto.action = ruleAction.alertOnly;
                    break;

                case ActionType.Block:
                    contentRuleDto.action = ruleAction.block;
                    break;

                case ActionType.OverridableBlock:
                    contentRuleDto.action = ruleAction.overridableBlock;
                    break;

                default:
                    throw new ArgumentException("unknown action type in content rule");
            }
            contentRuleDto.destination = PopulateDtoDestinations(contentRule);

            List<filenameExclusion> fileNameExclusions = new List<filenameExclusion>();
            foreach (string fileName in contentRule.FileNameExclusions)
            {
                filenameExclusion fileNameExclusion = new filenameExclusion();
                fileNameExclusion.name = fileName;
                fileNameExclusions.Add(fileNameExclusion);
            }
            // The exclusion arrays are always set, and may be empty, matching the null-guarded
            // loops in CreateContentRule.
            contentRuleDto.excludeFile = fileNameExclusions.ToArray();

            List<TrueFileTypeCategoryExclusion> excludedFileTypeConditions = new List<TrueFileTypeCategoryExclusion>();
            foreach (FileType fileType in contentRule.ExcludedFileTypeConditions)
            {
                TrueFileTypeCategoryExclusion trueFileTypeCategoryExclusion = new TrueFileTypeCategoryExclusion();
                trueFileTypeCategoryExclusion.type = fileType.Id;
                excludedFileTypeConditions.Add(trueFileTypeCategoryExclusion);
            }
            contentRuleDto.excludeType = excludedFileTypeConditions.ToArray();


            List<PredefinedContentReferenceSetContent> predefinedContentRefs = new List<PredefinedContentReferenceSetContent>();
            List<contentReferenceSetContent> contentRefs = new List<contentReferenceSetContent>();

            // The rule's condition collection holds the condition objects and, separately, a
            // quantity per parameterised condition, which TryGetQuantity reads.
            foreach (IContentCondition cc in contentRule.ContentConditions.ContentConditions)
            {
                IPredefinedContentCondition pcc = cc as IPredefinedContentCondition;
                // Predefined conditions are matched by interface here. Everything else is written
                // as a custom reference under its raw name.
                if (pcc != null)
                {
                    PredefinedContentReferenceSetContent pcr = new PredefinedContentReferenceSetContent();
                    pcr.name = ConvertContentConditionNameToExternalName(cc.Name);
                    // A non-null ParameterInfo means the condition takes a quantity, so one is
                    // always written. If the rule holds no quantity for it, the default is used
                    // and a warning is logged. For example, with no stored quantity and a default
                    // of 3, quantity 3 is exported.
                    if (pcc.ParameterInfo != null)
                    {
                        int quantity;
                        if (contentRule.ContentConditions.TryGetQuantity(pcc, out quantity))
                        {
                            pcr.quantity = quantity;
                        }
                        else
                        {
                            pcr.quantity = pcc.ParameterInfo.DefaultQuantityValue;
                            string message = "CreateContentRuleDto: no quantity specified for parameterizable predefined content condition, default used";
                            m_log.Warn(message);
                        }
                        // Setting quantitySpecified makes CreateRules rebuild the parameter info
                        // and call AddWithQuantity when this DTO is read back in.
                        pcr.quantitySpecified = true;
                    }
                    predefinedContentRefs.Add(pcr);
                }
                else
                {
                    contentReferenceSetContent cr = new contentReferenceSetContent();
                    cr.name = cc.Name;
                    contentRefs.Add(cr);
                }
            }

            contentRuleDto.predefinedContentReferenceSet = predefinedContentRefs.ToArray();
            contentRuleDto.contentReferenceSet = contentRefs.ToArray();

            return contentRuleDto;
        }

        /// <summary>
        /// Splits a set of conditions into custom and predefined DTO arrays. The predefined check
        /// uses the concrete PredefinedContentCondition class and runs only when export is Include.
        /// A condition that is neither predefined nor ICustomContentCondition is left out of both
        /// arrays.
        /// </summary>
        public static void TransformToContentConditionListDto(ICollection<IContentCondition> contentConditions, TagsExport tagReferencesExport, PredefinedContentConditionsExport predefinedContentConditionsExport, out contentCondition[] customContentConditions, out PolicyPredefinedContentCondition[] predefinedContentConditions)
        {

            List<contentCondition> customList = new List<contentCondition>();
            List<PolicyPredefinedContentCondition> predefinedList = new List<PolicyPredefinedContentCondition>();

            foreach (IContentCondition contentCondition in contentConditions)
            {
                if (predefinedContentConditionsExport == PredefinedContentConditionsExport.Include)
                {
                    // When predefinedContentConditionsExport is Exclude, this branch is skipped,
                    // and a predefined condition can appear in the output only if it also casts to
                    // ICustomContentCondition.
                    PredefinedContentCondition predefinedContentCondition = contentCondition as PredefinedContentCondition;
                    if (predefinedContentCondition != null)
                    {
                        predefinedList.Add(CreatePredefinedContentConditionDto(predefinedContentCondition));
                        continue;
                    }
                }
                ICustomContentCondition customContentCondition = contentCondition as ICustomContentCondition;
                if (customContentCondition != null)
                {
                    customList.Add(CreateContentConditionDto(customContentCondition, tagReferencesExport));
                    continue;
                }
            }

            customContentConditions = customList.ToArray();
            predefinedContentConditions = predefinedList.ToArray();
        }

        /// <summary>
        /// Exports a content rule into slot index of rules and records each of its conditions by
        /// name. Rules that are not content rules leave the slot unchanged.
        /// </summary>
        private static void HandleContentRule(IRule r, Object[] rules, int index, Dictionary<string, IContentCondition> contentConditionList)
        {
            IContentRule contentRule = r as IContentRule;
            if (contentRule != null)
            {
                rules[index] = CreateContentRuleDto(contentRule);

                foreach (IContentCondition contentCondition in contentRule.ContentConditions.ContentConditions)
                {
                    // The first condition seen under a name is kept, and later ones are ignored.
                    // Predefined names are still in suffixed internal form here, so a custom and a
                    // predefined condition with the same external name do not collide.
                    if (!contentConditionList.ContainsKey(contentCondition.Name))
                    {
                        contentConditionList[contentCondition.Name] = contentCondition;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one DTO per rule into an array sized to policyRules.Count, in enumeration order.
        /// count advances for every rule, so each slot matches its rule's position. The content
        /// conditions collected from all content rules are then exported once through
        /// TransformToContentConditionListDto.
        /// </summary>
        public static void TransformToPolicyRulesConfiguration(IRuleCollection policyRules, TagsExport tagReferencesExport, PredefinedContentConditionsExport predefinedContentConditionsExport, out Object[] rules, out contentCondition[] customContentConditions, out PolicyPredefinedContentCondition[] predefinedContentConditions)
        {
            rules = new Object[policyRules.Count];
            Dictionary<string, IContentCondition> contentConditions = new Dictionary<string, IContentCondition>();
            int count = 0;
            foreach (IRule r in policyRules)
            {
                IFileRule fileRule = r as IFileRule;
                if (fileRule != null)
                {
                    rules[count] = CreateFileRuleDto(fileRule);
                }
                else
                {
                    HandleContentRule(r, rules, count, contentConditions);
                }
                count++;
            }

            TransformToContentConditionListDto(contentConditions.Values, tagReferencesExport, predefinedContentConditionsExport, out customContentConditions, out predefinedContentConditions);
        }

        /// <summary>
        /// Maps the policy's settings (scanning flag, SNMP and email flags with address list,
        /// desktop alert flag and two desktop messages) into a configuration DTO without any rules.
        /// CreateDataControlPolicyDto adds the rules afterwards.
        /// </summary>
        public static configuration TransformToPolicyOnlyConfigurationDto(IDataControlPolicy policy)
        {
            configuration configurationDto = new configuration();

            scanning scanningDto = new scanning();
            scanningDto.enabled = policy.ScanningEnabled;
            configurationDto.scanning = scanningDto;

            messaging messagingDto = new messaging();

            snmp snmpDto = new snmp();
            snmpDto.enabled = policy.SnmpAlert;

            smtp smtpDto = new smtp();
            smtpDto.enabled = policy.EmailAlert;

            messagingDto.smtp = smtpDto;
            messagingDto.snmp = snmpDto;
            configurationDto.messaging = messagingDto;

            // The array is sized from Count before the loop and filled through a running index.
            smtpEmail[] emailAddresses = new smtpEmail[policy.MessagingEmailAddresses.Count];
            int count = 0;
            foreach (string address in policy.MessagingEmailAddresses)
            {
                smtpEmail emailDto = new smtpEmail();
                emailDto.address = address;
                emailAddresses[count] = emailDto;
                count++;
            }

            configurationDto.messaging.smtp.emailSet = emailAddresses;

            desktop desktopDto = new desktop();
            desktopDto.enabled = policy.DesktopAlert;
            configurationDto.messaging.desktop = desktopDto;

            //ShowPopUpWhenBlock
            desktopMessage warningDto = new desktopMessage();
            warningDto.name = desktopMessageName.block;
            warningDto.Value = policy.DesktopAlertMessageForBlocked;
            warningDto.displayMatchedRules = policy.DisplayMatchedRulesInDesktopMessageBlocked;

            //ShowPopupWhenOverridable
            desktopMessage cautionDto = new desktopMessage();
            cautionDto.name = desktopMessageName.overridableBlock;
            cautionDto.Value = policy.DesktopAlertMessageForOverridable;
            cautionDto.displayMatchedRules = policy.DisplayMatchedRulesInDesktopMessageOverridable;

            // Both messages are always written, block first. CreateDataControlPolicy matches
            // messages by name, so their order in the array does not matter on import.
            configurationDto.messaging.desktop.message = new desktopMessage[] { warningDto, cautionDto };

            return configurationDto;
        }

        public static policy CreateDataControlPolicyDto(IDataControlPolicy policy)
        {
            policy policyDto = new policy();
            configuration configurationDto = TransformToPolicyOnlyConfigurationDto(policy);
            // Tag references are left out of exported custom conditions, while predefined
            // condition definitions are included.
            configurationDto.rules = CreateRulesDto(policy.Rules, TagsExport.Exclude, PredefinedContentConditionsExport.Include);
            // The configuration is the only item. CreateDataControlPolicy reads it back from
            // Items[0].
            policyDto.Items = new object[] { configurationDto };

            return policyDto;
        }

        /// <summary>
        /// Applies a policy DTO's settings to an existing policy; the rules are not read here. The
        /// nested scanning, messaging, smtp, snmp and desktop elements and their arrays are used
        /// without null checks, so the DTO must contain all of them.
        /// </summary>
        public static void CreateDataControlPolicy(policy rootNode, IDataControlPolicy policy)
        {
            // Both arguments are required. Reading Items[0] below also requires at least one item.
            Contract.Requires(rootNode != null && policy != null, "parameters to CreateDataControlPolicy must be valid");
            // The as-cast gives null when the first item is not a configuration. That case is
            // logged and then thrown as ArgumentException.
            configuration configurationDto = rootNode.Items[0] as configuration;
            if(configurationDto == null)
            {
                string message = "CreateDataControlPolicy: policy does not have configuration";
                m_log.Error(message);
                throw new ArgumentException(message);
            }

            policy.ScanningEnabled = configurationDto.scanning.enabled;
            policy.SnmpAlert = configurationDto.messaging.snmp.enabled;
            policy.EmailAlert = configurationDto.messaging.smtp.enabled;

            // Addresses are added to the policy's existing collection, which is not cleared first.
            foreach (smtpEmail email in configurationDto.messaging.smtp.emailSet)
            {
                policy.MessagingEmailAddresses.Add(email.address);
            }

            policy.DesktopAlert = configurationDto.messaging.desktop.enabled;

            // Messages are matched by name, and any other names are ignored. If a name appears
            // twice, the last one wins. If a name is missing, the policy keeps its current values
            // for that message.
            foreach (desktopMessage message in configurationDto.messaging.desktop.message)
            {
                if (message.name == desktopMessageName.block)
                {
                    policy.DesktopAlertMessageForBlocked = message.Value;
                    policy.DisplayMatchedRulesInDesktopMessageBlocked = message.displayMatchedRules;
                }
                else if (message.name == desktopMessageName.overridableBlock)
                {
                    policy.DesktopAlertMessageForOverridable = message.Value;
                    policy.DisplayMatchedRulesInDesktopMessageOverridable = message.displayMatchedRules;
                }
            }
        }

        /// <summary>
        /// Builds a new collection of custom conditions from the DTO array. A null array yields an
        /// empty collection. An invalid expression in any condition throws out of
        /// CreateContentCondition and stops the whole build.
        /// </summary>
        public static CustomContentConditionCollection CreateContentConditions(contentCondition[] contentConditionsGenerated, DynamicDataProxy dynamicData, ISyntaxChecker syntaxChecker)
        {
            CustomContentConditionCollection contentConditions = new CustomContentConditionCollection();

            if (contentConditionsGenerated != null)
            {
                foreach (contentCondition contentConditionDto in contentConditionsGenerated)
                {
                    ICustomContentCondition contentCondition = new CustomContentCondition(dynamicData, syntaxChecker);
                    CreateContentCondition(dynamicData, contentConditionDto, syntaxChecker, contentCondition);
                    contentConditions.Add(contentCondition);
                }
            }

            return contentConditions;
        }

        /// <summary>
        /// Rebuilds rules from the DTO's untyped item array. Content condition references become
        /// stub conditions that carry only a name, plus a quantity for predefined ones; their
        /// expressions and bodies are not filled here. rules itself is used without a null check.
        /// </summary>
        public static RuleCollection CreateRules(DynamicDataProxy dynamicData, rules rules, ISyntaxChecker syntaxChecker)
        {
            RuleCollection rulecollection = new RuleCollection();
            if (rules.Items != null)
            {
                foreach (Object obj in rules.Items)
                {
                    // grrrr, Dtos break exported namespaces...
                    contentRule contentRuleDto = obj as contentRule;
                    if (contentRuleDto != null)
                    {
                        IContentRule contentRule = new ContentRule(dynamicData);
                        CreateContentRule(dynamicData, contentRuleDto, contentRule);
                        if (contentRuleDto.contentReferenceSet != null)
                        {
                            foreach (contentReferenceSetContent contentReference in contentRuleDto.contentReferenceSet)
                            {
                                ICustomContentCondition contentCondition = new CustomContentCondition(dynamicData, syntaxChecker);
                                contentCondition.Name = contentReference.name;
                                contentRule.ContentConditions.Add(contentCondition);
                            }
                        }
                        if (contentRuleDto.predefinedContentReferenceSet != null)
                        {
                            foreach (PredefinedContentReferenceSetContent predefinedContentReference in contentRuleDto.predefinedContentReferenceSet)
                            {
                                // The external reference name is turned into the internal suffixed
                                // form, matching the names CreatePredefinedContentCondition gives
                                // full definitions.
                                NamedEntity ne = new NamedEntity(ConvertExternalPredefinedContentConditionNameToInternalName(predefinedContentReference.name));

                                // When quantitySpecified is set, the stub gets an empty
                                // ParameterInfo and is added with its quantity. This mirrors
                                // CreateContentRuleDto, which writes a quantity only for
                                // conditions that have ParameterInfo.
                                if (predefinedContentReference.quantitySpecified)
                                {
                                    ContentConditionParameterInfo parameterInfo = new ContentConditionParameterInfo(dynamicData, null, null);
                                    IPredefinedContentCondition predefinedContentCondition = new PredefinedContentCondition(dynamicData, null, ne, null, new TagValueCollection(), parameterInfo);
                                    contentRule.ContentConditions.AddWithQuantity(predefinedContentCondition, predefinedContentReference.quantity);
                                }
                                else
                                {
                                    IPredefinedContentCondition predefinedContentCondition = new PredefinedContentCondition(dynamicData, null, ne, null, new TagValueCollection(), null);
                                    contentRule.ContentConditions.Add(predefinedContentCondition);
                                }
                            }
                        }

                        rulecollection.Add(contentRule);
                    }

                    // This is checked separately rather than with else. A content rule DTO fails
                    // this cast, so each item is added to the collection once.
                    fileRule fileRuleDto = obj as fileRule;
                    if (fileRuleDto != null)
                    {
                        IFileRule fileRule = new FileRule(dynamicData);
                        CreateFileRule(dynamicData, fileRuleDto, fileRule);

                        rulecollection.Add(fileRule);
                    }
                }
            }
            return rulecollection;
        }

        /// <summary>
        /// Wraps the outputs of TransformToPolicyRulesConfiguration in a rules DTO. The
        /// contentConditions container is always created, even when both condition arrays are
        /// empty.
        /// </summary>
        public static rules CreateRulesDto(IRuleCollection rules, TagsExport tagReferencesExport, PredefinedContentConditionsExport predefinedContentConditionsExport)
        {
            rules rulesDto = new rules();

            object[] rulesList;
            contentCondition[] contentConditions;
            PolicyPredefinedContentCondition[] predefinedContentConditions;

            TransformToPolicyRulesConfiguration(rules, tagReferencesExport, predefinedContentConditionsExport, out rulesList, out contentConditions, out predefinedContentConditions);

            rulesDto.Items = rulesList;
            rulesDto.contentConditions = new contentConditions();
            rulesDto.contentConditions.contentCondition = contentConditions;
            rulesDto.contentConditions.predefinedContentCondition = predefinedContentConditions;

            return rulesDto;
        }
    }
}
