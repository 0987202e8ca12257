/*
 * Finds, creates, copies and deletes content conditions, using the session registrar in front of
 * the content condition DAO. The constructor calls GetContentConditions once, which builds a
 * predefined or custom persistent wrapper for each database row not already in the session. It
 * then assembles its result from the session alone, so lookups by name search only the session.
 * Lookups try the predefined type before the custom type. New custom conditions and expressions
 * share this service's dynamic data, syntax checker, session and DAO.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using ExpressionCheckerLib;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Protocol.DataControl;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    class ContentConditionService : IContentConditionService
    {
        DynamicDataProxy m_dynamicData;
        ISyntaxChecker m_syntaxChecker;
        ISessionRegistrar m_session;
        IContentConditionDao m_contentConditionDao;

        public ContentConditionService(DynamicDataProxy dynamicData, ISyntaxChecker checker, ISessionRegistrar session, IContentConditionDao contentConditionDao)
        {
            m_dynamicData = dynamicData;
            m_syntaxChecker = checker;
            m_session = session;
            m_contentConditionDao = contentConditionDao;

            //load all content conditions - predefined and custom
            GetContentConditions();
        }

        /// <summary>
        /// Tries the predefined type first, so the predefined object wins if both types answer to
        /// the same name; returns null when neither is found.
        /// </summary>
        IContentCondition GetContentConditionFromSession(string name)
        {
            PersistentPredefinedContentCondition ppcc =
                    m_session.Get<PersistentPredefinedContentCondition>(name);

            if (ppcc != null)
                return ppcc;

            PersistentCustomContentCondition pcc =
                    m_session.Get<PersistentCustomContentCondition>(name);

            return pcc; // possibly null
        }

        /// <summary>
        /// Same order as the name lookup, keyed by database id instead.
        /// </summary>
        IContentCondition GetContentConditionFromSession(int id)
        {
            PersistentPredefinedContentCondition ppcc =
                    m_session.Get<PersistentPredefinedContentCondition>(id);

            if (ppcc != null)
                return ppcc;

            PersistentCustomContentCondition pcc =
                    m_session.Get<PersistentCustomContentCondition>(id);

            return pcc; // possibly null
        }

        /// <summary>
        /// An object already in the session wins over the row. Otherwise ReadOnly rows become
        /// predefined wrappers and all other rows become custom wrappers, which also receive the
        /// syntax checker and DAO.
        /// </summary>
        IContentCondition GetContentCondition(IDBContentCondition dbContentCondition)
        {
            IContentCondition contentCondition = GetContentConditionFromSession(dbContentCondition.Id);
            if (contentCondition != null)
                return contentCondition;

            if (dbContentCondition.ReadOnly)
                return new PersistentPredefinedContentCondition(m_dynamicData, m_session, dbContentCondition);

            return new PersistentCustomContentCondition(m_dynamicData, m_session, m_syntaxChecker, m_contentConditionDao, dbContentCondition);
        }

        #region IContentConditionService Members

        #region From IContentConditionService

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public ICustomContentCondition CopyContentCondition(string nameOfOriginalArg, string nameOfCopyArg)
        {
            m_log.DebugFormat("CopyContentCondition(\"{0}\", \"{1}\")", nameOfOriginalArg, nameOfCopyArg);

            // Throws UnknownNameException when no condition has the original name.
            IContentCondition cc = GetContentCondition(nameOfOriginalArg);

            ICustomContentCondition customCc = cc as ICustomContentCondition;
            // A predefined original fails the cast and is rejected with InvalidOperationException.
            if (customCc == null)
            {
                string msg2 = "cannot copy predefined content condition";
                m_log.Info(msg2);
                throw new InvalidOperationException(msg2);
            }

            // The clash check searches only the session, not the database.
            if (GetContentConditionFromSession(nameOfCopyArg) != null)
            {
                string msg2 = "content condition name \"" + nameOfCopyArg + "\" already in use";
                m_log.Info(msg2);
                throw new DuplicateNameException(msg2);
            }

            // The copy is produced by the original's own virtual Copy method.
            return customCc.Copy(nameOfCopyArg);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public ICustomContentCondition CreateContentCondition()
        {
            // A blank custom condition; no name is assigned here.
            return new PersistentCustomContentCondition(m_dynamicData, m_session, m_syntaxChecker, m_contentConditionDao);
        }

        /// <summary>
        /// Create a content condition containing the value from the given Xml.
        /// </summary>
        /// <param name="xmlArg">The XMl used to populate the content condition.</param>
        /// <returns>The newly created content condition</returns>
        public ICustomContentCondition CreateContentConditionFromXml(string xmlArg)
        {
            return new PersistentCustomContentCondition(m_dynamicData, m_session, m_syntaxChecker, m_contentConditionDao, xmlArg);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public ICustomContentCondition CreateContentConditionFromXmlBytes(byte[] xmlArg)
        {
            // Same as the string overload, but the XML arrives as bytes.
            return new PersistentCustomContentCondition(m_dynamicData, m_session, m_syntaxChecker, m_contentConditionDao, xmlArg);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public IExpression CreateRegexExpression()
        {
            return new RegexExpression(m_syntaxChecker);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public ISimpleExpression CreateSimpleExpression()
        {
            return new SimpleExpression(m_syntaxChecker);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public void DeleteContentCondition(string nameArg)
        {
            // Throws UnknownNameException before anything is deleted when the name is unknown.
            IContentCondition contentCondition = GetContentCondition(nameArg);
            // Predefined conditions are skipped without any error, unlike CopyContentCondition,
            // which throws.
            if (!(contentCondition is IPredefinedContentCondition))
            {
                contentCondition.Delete();
            }
        }
        #endregion

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public IContentCondition GetContentCondition(string nameArg)
        {
            // The log shows the name converted to its external form, while the lookup uses the
            // name as given.
            m_log.DebugFormat("GetContentCondition(\"{0}\")", Assembler.ConvertContentConditionNameToExternalName(nameArg));

            IContentCondition cc = GetContentConditionFromSession(nameArg);
            if (cc != null)
            {
                return cc;
            }
            string msg = "content condition name \"" + nameArg + "\" unknown";
            m_log.Info(msg);
            throw new UnknownNameException(msg);
        }

        /// <summary>
        /// <see cref="IContentConditionService"/>
        /// </summary>
        public IContentConditionCollection GetContentConditions()
        {
            //First, ensure that all content conditions are loaded in the session
            IList<IDBContentCondition> dbContentConditions = m_contentConditionDao.GetContentConditions();
            foreach (IDBContentCondition dbContentCondition in dbContentConditions)
                GetContentCondition(dbContentCondition);

            ContentConditionCollection contentConditions = new ContentConditionCollection();
            // Predefined conditions come first in the result, followed by custom ones.
            foreach (PersistentPredefinedContentCondition ppContentCondition in m_session.GetAll<PersistentPredefinedContentCondition>())
            {
                contentConditions.Add(ppContentCondition);
            }
            foreach (PersistentCustomContentCondition contentCondition in m_session.GetAll<PersistentCustomContentCondition>())
            {
                contentConditions.Add(contentCondition);
            }
            return contentConditions;
        }
        #endregion
        public ITagCategoryCollection AvailableTags
        {
            get { return m_dynamicData.TagCategories; }
        }

        /// <summary>
        /// The logger is named after the declaring type, found through reflection at type
        /// initialization.
        /// </summary>
        static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
