using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Content condition factory and session interface
    /// </summary>
    [ComVisible(true)]
    [Guid("75663449-7AF1-46a7-94F5-CADD417FE43D")]
    public interface IContentConditionService
    {
        /// <summary>
        /// Creates a copy of content condition from argument 1 called differently. This is a new instance.
        /// </summary>
        /// <param name="nameOfOriginalArg">Name of original content condition</param>
        /// <param name="nameOfCopyArg">Name of copy</param>
        /// <returns>New object which is a copy of original content condition</returns>
        ICustomContentCondition CopyContentCondition(string nameOfOriginalArg, string nameOfCopyArg);

        /// <summary>
        /// Creates empty content condition.
        /// </summary>
        /// <returns>Content condition</returns>
        ICustomContentCondition CreateContentCondition();

        /// <summary>
        /// Create new content condition from XML (this is a stand-alone object, not yet added to session).
        /// </summary>
        /// <param name="xmlArg">XML containing description of content condition.</param>
        /// <returns>New content condition instance.</returns>
        ICustomContentCondition CreateContentConditionFromXml(string xmlArg);

        /// <summary>
        /// Creates new content condition from XML
        /// This is a stand-alone object, not yet added to session.
        /// Supports exporting data to xml with UTF-16 encoding
        /// </summary>
        /// <param name="xmlArg">XML containing description of content condition.</param>
        /// <returns>New content condition instance.</returns>
        ICustomContentCondition CreateContentConditionFromXmlBytes(byte[] xmlArg);

        /// <summary>
        /// Get the object for the regex match kind of expression (custom content condition)
        /// Expression must be defined to use this object.
        /// </summary>
        /// <returns>Regex expression (stand-alone object, not tied to session object).</returns>
        IExpression CreateRegexExpression();

        /// <summary>
        /// Get the object for the simple kind of expression (custom content condition)
        /// Expression and distance must be defined to use this object.
        /// </summary>
        /// <returns>Simple expression (stand-alone object, not tied to session object).</returns>
        ISimpleExpression CreateSimpleExpression();

        /// <summary>
        /// Deletes object from session
        /// </summary>
        /// <param name="nameArg">Name of content condition to delete from session</param>
        void DeleteContentCondition(string nameArg);

        /// <summary>
        /// Get existing content condition from session - custom or predefined.
        /// </summary>
        /// <param name="nameArg">Name of content condition</param>
        /// <returns>Content condition (custom of predefined)</returns>
        IContentCondition GetContentCondition(string nameArg);

        /// <summary>
        /// Get collection of content conditions from session (memory) that have been created or pulled from Dali. 
        /// </summary>
        IContentConditionCollection GetContentConditions();

        /// <summary>
        /// List of categories and tags available to tag a content condition.
        /// </summary>
        ITagCategoryCollection AvailableTags { get; }
    }
}
