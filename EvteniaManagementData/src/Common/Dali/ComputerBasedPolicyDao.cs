/*
 * Looks up single computer-based policy records, either by type and name or by identity tag, on
 * top of the generic CRUD base. The base is parameterized here with this record's dto, SQL helper
 * and column-definition types. Each lookup builds a fresh SQL helper bound to the DAO's connection
 * context and reads a DataTable. An empty result is logged and rejected with
 * ObjectNotFoundException. Otherwise a row becomes a dto through the base class, which passes it
 * through the unit-of-work cache when one exists.
 */
using System;
using System.Data;
using System.Reflection;
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
         "Microsoft.Globalization",
         "CA1303:Do not pass literals as localized parameters")]
    internal class ComputerBasedPolicyDao : TDaoEx<IComputerBasedPolicyDto, ComputerBasedPolicyDto,
        ComputerBasedPolicySql, ComputerBasedPolicyDataDefinition>,
        IComputerBasedPolicyDao
    {
        #region Constructor
        /// <summary>
        /// Passing the context to the base sets SqlContext, whose setter registers the persister
        /// factory for IComputerBasedPolicyDto before any fetch can run.
        /// </summary>
        internal ComputerBasedPolicyDao(ISqlConnectionContext scc)
            : base(scc)
        {
        }

        #endregion

        #region Public Methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
             "Microsoft.Globalization",
             "CA1305:SpecifyIFormatProvider",
             MessageId="System.Int32.ToString")]
        public IComputerBasedPolicyDto FetchByTypeAndName(int type, string name)
        {
            ComputerBasedPolicySql cbpSql = new ComputerBasedPolicySql();
            // The helper needs this DAO's context before the query so that it runs on the same
            // connection context.
            cbpSql.SqlConnectionContext = SqlContext;
            DataTable tab = cbpSql.FetchByTypeAndName(type, name);
            int count = tab.Rows.Count;
            if (count == 0)
            {
                string message = "ComputerBasedPolicy by type '"
                                 + type + "' and name '"
                                 + name + "' not found";
                m_log.Error(message);
                throw new ObjectNotFoundException(message);
            }
            // Exactly one row is required: with type 2 and name "A" stored twice, this throws
            // DuplicateDataException instead of picking one.
            if (count > 1)
            {
                string message = "Duplicate ComputerBasedPolicies of type '"
                                 + type + "' and name '"
                                 + name + "' found";
                m_log.Error(message);
                throw new DuplicateDataException(message);
            }
            // The returned object may be the instance the unit-of-work cache hands back, not the
            // dto created for this row.
            return ObjectFromDataRow(tab.Rows[0]);
        }

        public IComputerBasedPolicyDto FetchByIdentityTag(string identityTag)
        {
            ComputerBasedPolicySql aSql = new ComputerBasedPolicySql();
            aSql.SqlConnectionContext = SqlContext;
            DataTable tab = aSql.FetchByIdentityTag(identityTag);
            int count = tab.Rows.Count;
            if (count == 0)
            {
                string message = "ComputerBasedPolicy with identity tag '"
                    + identityTag + "' not found";
                m_log.Error(message);
                throw new ObjectNotFoundException(message);
            }
            // This method has no row-count check beyond zero, so when several rows share the tag,
            // the first row in table order is returned.
            return ObjectFromDataRow(tab.Rows[0]);
        }
        #endregion

        #region Private Members
        private static readonly ILog m_log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
