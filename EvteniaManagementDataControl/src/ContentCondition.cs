/*
 * Holds the state shared by content conditions: a name, a comment, a tag collection and the
 * DynamicDataProxy it was built with. Constructors fill the name and comment from a database
 * description or from given values, and Set copies name, comment and tags from another condition.
 * Policy and rule name lookups return null and Delete does nothing here; every member is virtual.
 */
using log4net;
using Evtenia.Management.DynamicData;
using ExpressionCheckerLib;
using Evtenia.Management.Common;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    class ContentCondition : IContentCondition
    {
        DynamicDataProxy m_dynamicData;
        string m_name = "";
        string m_comment = "";
        /// <summary>
        /// Starts empty so Tags is usable for a condition built from a database description, whose
        /// constructor sets only name and comment.
        /// </summary>
        TagValueCollection m_tags = new TagValueCollection();

        public ContentCondition(DynamicDataProxy dynamicData)
        {
            m_dynamicData = dynamicData;
        }
        public ContentCondition(DynamicDataProxy dynamicData, IDBContentConditionDescription dbDescription)
            : this(dynamicData)
        {
            m_name = dbDescription.Name;
            m_comment = dbDescription.Comment;
        }
        public ContentCondition(DynamicDataProxy dynamicData, string name, string comment, TagValueCollection tags)
            : this(dynamicData)
        {
            m_name = name;
            m_comment = comment;
            // Wraps the tags in a new collection object instead of keeping the caller's reference.
            m_tags = new TagValueCollection(tags);
        }

        public virtual DynamicDataProxy DynamicData
        {
            get { return m_dynamicData; }
        }

        /// <summary>
        /// Returns null, not an empty array, so callers must check for null before iterating.
        /// </summary>
        public virtual string[] GetPolicyNames()
        {
            return null;
        }
        public virtual string[] GetRuleNames()
        {
            return null;
        }

        public virtual string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public virtual string Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        public virtual ITagValueCollection Tags
        {
            get { return m_tags; }
        }

        /// <summary>
        /// Set all values using another ContentCondition.
        /// </summary>
        /// <param name="contentCondition">The content condition</param>
        public virtual void Set(IContentCondition contentCondition)
        {
            m_name = contentCondition.Name;
            m_comment = contentCondition.Comment;
            // Tags are replaced by a new collection built from the source, not merged into the
            // current one.
            m_tags = new TagValueCollection(contentCondition.Tags);
        }

        /// <summary>
        /// Deletes this content condition from the database.
        /// </summary>
        public virtual void Delete()
        {
            //empty
        }
    }
}
