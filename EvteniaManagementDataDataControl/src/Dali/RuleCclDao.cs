using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// This class implements IRuleCCLDao for use when interfacing with the database.
    /// </summary>
    public class RuleCclDao : TDaoEx<IRuleCCLDto, RuleCclDto, RuleCclSql, RuleCclDataDefinition>, IRuleCCLDao
    {
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public RuleCclDao() : base()
        {
        }

        /// <summary>
        /// ISqlConnectionContext Constructor
        /// </summary>
        /// <param name="scc">A reference to an ISqlConnectionContext interface</param>
        public RuleCclDao(ISqlConnectionContext scc) : base(scc)
        {
        }

        #region IRuleCCLDao Members

        /// <summary>
        /// Creates and returns a new IRuleCCLDto
        /// </summary>
        /// <param name="contentControlListDto">the content condition the new relation refers to</param>
        public IRuleCCLDto CreateNew(IDBContentCondition contentControlListDto)
        {
            // Non-null test
            Utils.AssertNullParameter(contentControlListDto, "ContentControlListDto");
            // The new link holds the given content condition; the null check runs first, so a link
            // is never made without one.
            RuleCclDto dto = (RuleCclDto)CreateNew();
            dto._ContentControlList = contentControlListDto;
            return dto;
        }

        #endregion
    }
}
