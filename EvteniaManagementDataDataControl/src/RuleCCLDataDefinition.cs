using System.Data;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>RuleCclDto</c> class and its interface <c>IRuleCCLDto</c> to
    /// SQL Server database documents.
    /// </summary>
    public sealed class RuleCclDataDefinition : CrudCommandMetadata
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RuleCclDataDefinition() : base ("RuleContentCondition")
        {
            AddCommandName(CrudOperation.Insert, "dbo.RuleContentControlListAdd");
            AddCommandName(CrudOperation.Select, "dbo.RuleContentControlListGet");
            AddCommandName(CrudOperation.Update, "dbo.RuleContentControlListUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.RuleContentControlListDelete");

            // Only ID and quantity are stored as columns. The content condition list is reached
            // through the relation commands below.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_id",
                "ID",
                System.Type.GetType("System.Int32"),
                SqlDbType.Int));

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
                "m_quantity",
                "Quantity",
                System.Type.GetType("System.Int32"),
                SqlDbType.Int));
    
            // Fetching by link ID returns the content condition lists that RuleCclDto loads
            // lazily.
            RelationFetchCommands.Add(
                typeof(IDBContentCondition),
                new RelationCommandMetadata(
                    "dbo.RuleCCLCCLGet", "@RuleContentControlListID"));

            // The link's list mapping is replaced through an ID list, keyed by the link ID.
            RelationUpdateCommands.Add(
                typeof(IDBContentCondition),
                new RelationUpdateMetadata(
                    "dbo.RuleCCLCCLListMappingUpdate",
                    "@RuleContentControlListID",
                    "@ContentControlListIDList"));

            // NOTE: The raw relation ID uses actual foreign keys to link up leaf records together,
            //       unlike the metadata information provided in this file.  For more information on
            //       raw relation ID's, please see comments and example code for the
            //       RelationUpdateMetadata class.
        }
    }
}
