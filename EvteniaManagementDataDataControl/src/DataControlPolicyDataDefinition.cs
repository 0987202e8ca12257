using Evtenia.Management.Data.Common;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// Class used to store Crud command and member map information for the
    /// <c>DataControlPolicyDto</c> class and its interface <c>IDataControlPolicyDto</c> to
    /// SQL Server database documents.
    /// </summary>
    public sealed class DataControlPolicyDataDefinition : PolicyDataDefinition
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataControlPolicyDataDefinition() : base()
        {
            // Policy-to-rule links are saved in a single call that passes the policy ID and the
            // list of rule IDs.
            RelationUpdateCommands.Add(
                typeof(IDBRule), 
                new RelationUpdateMetadata(
                    "dbo.PolicyRuleMappingUpdate",
                    "@PolicyID",
                    "@RuleIDList"));
        }
    }
}
