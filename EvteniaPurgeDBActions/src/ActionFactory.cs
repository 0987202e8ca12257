/*
 * Finds the mapping entry for the requested category and action and builds the action object it
 * names. Create loads the schema and the mapping document from resource streams and validates the
 * document, so any schema problem aborts with a PurgeDBException. It then walks the categories to
 * the first name matching config.Category, gathers that category's Type values and validations,
 * and walks its actions to the first one matching config.Action. From that action it reads the
 * implementing class, the stored procedure and its parameter names, and passes everything to the
 * class's six-argument constructor through reflection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Linq;
using System.Xml.Schema;
using Evtenia.Management.Utils;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Evtenia.PurgeDB.Actions
{
    /// <summary>
    /// Builds the Action class containing the action required by the command line parameters.
    /// </summary>
    public class ActionFactory : IActionFactory
    {
        /// <summary>
        /// XML namespace that every mapping element is looked up in; elements outside it are not
        /// found by the tag searches below.
        /// </summary>
        private const string NameSpace = "http://tempuri.org/ActionMapping.xsd";

        /// <summary>
        /// Create the action containing stored procedure and parameters.
        /// </summary>
        /// <param name="config">The configuration containing values from the command line.</param>
        /// <returns>The action object.</returns>
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "PurgeDB", Justification = "Valid mixed-case names require manual CA2204 suppression.")]
        public IAction Create(Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            Action action = null;
            const string XmlSchemaFileName = "ActionMapping.xsd";
            const string XmlFileName = "ActionMapping.xml";

            XmlDocument xmlDocument = new XmlDocument();
            XmlReader xmlReader = XmlReader.Create(Helpers.ResourceToStream(XmlSchemaFileName));
            // The schema is added before the document is validated, so that Validate checks the
            // mapping against it.
            xmlDocument.Schemas.Add(null, xmlReader);
            XmlReader xmlReader2 = XmlReader.Create(Helpers.ResourceToStream(XmlFileName));
            xmlDocument.Load(xmlReader2);
            // The handler throws on every validation event it receives, so the walk below only
            // runs over a document that passed.
            xmlDocument.Validate(xmlSchema_ValidationEventHandler);
            var isCategoryPresent = false;
            // read until it finds the appropriate category
            foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
            {
                var element = (XmlElement)node;
                // Both names are upper-cased before comparison, so the match is case-insensitive;
                // only the first matching category is used.
                if (element.GetElementsByTagName("CategoryName", NameSpace)[0].InnerText.ToUpperInvariant() == config.Category.ToUpperInvariant())
                {
                    isCategoryPresent = true;
                    var isActionPresent = false;
                    var types = new Dictionary<string, string>();
                    var types2 = element.GetElementsByTagName("Types", NameSpace);
                    // A category without a Types element keeps the string data type and an empty
                    // types map.
                    var datatypeOfType = "string";
                    if (types2.Count > 0)
                    {
                        datatypeOfType = types2[0].Attributes["datatype"].InnerText;
                        foreach (XmlNode node2 in ((XmlElement)types2[0]).GetElementsByTagName("Type", NameSpace))
                        {
                            // Maps each Type's name to its value text; a repeated name makes
                            // Dictionary.Add throw.
                            types.Add(node2.Attributes["name"].InnerText, node2.Attributes["value"].InnerText);
                        }
                    }

                    var validations = new Dictionary<string, string>();
                    var validations2 = element.GetElementsByTagName("Validations", NameSpace);
                    if (validations2.Count > 0)
                    {
                        foreach (XmlNode node3 in ((XmlElement)validations2[0]).GetElementsByTagName("Validation", NameSpace))
                        {
                            // A Validation without a value attribute is stored with an empty
                            // value, because Action reads a value only for TypeSetForAction.
                            var value = ((XmlElement)node3).HasAttribute("value") ? node3.Attributes["value"].InnerText : "";

                            validations.Add(node3.Attributes["type"].InnerText, value);
                        }
                    }

                    // read until it finds the appropriate action
                    foreach (XmlNode node3 in element.GetElementsByTagName("Action", NameSpace))
                    {
                        var action4 = (XmlElement)node3;
                        // Action names are matched case-insensitively, in the same way as
                        // categories.
                        if (node3.Attributes["Name"].InnerText.ToUpperInvariant() == config.Action.ToUpperInvariant())
                        {
                            isActionPresent = true;
                            var implClass = action4.GetElementsByTagName("ImplClass", NameSpace)[0].InnerText;
                            var nameOfSp = action4.GetElementsByTagName("StoredProcedure", NameSpace)[0].Attributes["name"].InnerText;
                            // Note
                            // The pattern of the regular expression only allows the following characters in upper or lower case a-z A-Z and underscore _ in sp names
                            var isMatch = Regex.IsMatch(nameOfSp, @"^(dbo|Operations)\.[a-zA-Z_]+$");
                            // The pattern requires the schema prefix dbo or Operations, a dot, and
                            // then only letters or underscores: "dbo.Purge_Events" passes, while
                            // "dbo.Purge2" or "sales.Purge" is rejected.
                            if (!isMatch)
                            {
                                throw new PurgeDBException((int)ErrorCode.InvalidStoredProcedureName, "The name of stored procedure '" + nameOfSp + "' is not in a valid format. The correct format is 'dbo.<sp name>'");
                            }

                            var spParams = new List<string>();
                            // Parameter names come from the first StoredProcedure element's
                            // Parameter children, in document order.
                            var parameters2 = ((XmlElement)action4.GetElementsByTagName("StoredProcedure", NameSpace)[0]).GetElementsByTagName("Parameter", NameSpace);
                            foreach (XmlNode node4 in parameters2)
                            {
                                spParams.Add(node4.Attributes["name"].InnerText);
                            }

                            try
                            {
                                // Reflection calls the constructor with these six arguments in
                                // this order; if Type.GetType cannot resolve implClass, the class
                                // has no matching constructor, or the instance is not an Action,
                                // the call fails and is wrapped below.
                                action = (Action)Activator.CreateInstance(
                                    Type.GetType(implClass),
                                    config,
                                    nameOfSp,
                                    types,
                                    datatypeOfType,
                                    validations,
                                    spParams);
                            }
                            catch (Exception exp)
                            {
                                // Activator wraps exceptions thrown inside the constructor, so an
                                // Action validation error is unwrapped and rethrown as the
                                // original PurgeDBException.
                                if (exp.InnerException is PurgeDBException)
                                {
                                    throw exp.InnerException;
                                }

                                throw new PurgeDBException((int)ErrorCode.FailedToInvokeActionClass, "Failed to create the specified action class " + implClass + ".", exp);
                            }

                            break;
                        }
                    }

                    if (!isActionPresent)
                    {
                        throw new PurgeDBException((int)ErrorCode.ActionNotSupported, "Action " + config.Action + " is not supported by category " + config.Category + ".");
                    }

                    // Once the category is found the search stops here, whether or not an action
                    // was built.
                    break;
                }
            }

            if (!isCategoryPresent)
            {
                throw new PurgeDBException((int)ErrorCode.ActionCategoryDoesNotExist, "Category " + config.Category + " is not supported by the PurgeDB tool.");
            }

            // Non-null whenever no exception was thrown, since a missing category and a missing
            // action both throw.
            return action;
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ActionMapping", Justification = "Valid mixed-case names require manual CA2204 suppression.")]
        private static void xmlSchema_ValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // Every event becomes an exception carrying the parser's message, which ends Create at
            // the Validate call.
            throw new PurgeDBException((int)ErrorCode.ActionMappingValidationFailure, "Validation of the xml file against schema 'ActionMapping.xsd' failed: " + args.Message);
        }
    }
}
