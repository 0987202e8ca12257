/*
 * Looks up and stores policies through PolicySql, mapping result rows into policy DTOs with the
 * inherited ObjectFromDataRow and ObjectListFromTable. Each method builds a fresh PolicySql and
 * binds it to this DAO's SqlContext before querying. The type-and-name lookup demands exactly one
 * row, and the identity tag lookup demands at least one. Failures are logged before the exception
 * is thrown, and the default policy id calls pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;



namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// Handles Database persistence of policy objects. 
  /// </summary>
  internal class PolicyDao : TDaoEx<IPolicyDto, PolicyDto, PolicySql, PolicyDataDefinition>, IPolicyDao
  {

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="scc"></param>
    internal PolicyDao(ISqlConnectionContext scc):base(scc)
    {
      // does nothing
    }

    #region IPolicyDao Members

    /// <see cref="Evtenia.Management.Common.Dali.IPolicyDao.FetchByTypeAndName"/>
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
    public IPolicyDto FetchByTypeAndName(int type, string name)
    {
      // The Sql object is created per call and must be given this DAO's connection context before
      // FetchByTypeAndName runs.
      PolicySql policySql = new PolicySql();
      policySql.SqlConnectionContext = this.SqlContext;

      // fetch the policy from the data tables
      DataTable resultsTable = policySql.FetchByTypeAndName(type, name);

      // convert the results to our dto
      int rowCount = resultsTable.Rows.Count;
      // With no match, the error is logged and then thrown; for type 3 and name "Base" the message
      // reads Policy by type '3' and name 'Base' not found.
      if (rowCount == 0)
      {
        string errorMessage = "Policy by type '" + type.ToString() + "' and name '" + name + "' not found";
        m_log.Error(errorMessage);
        throw new ObjectNotFoundException(errorMessage);
      }

      // More than one row means the type and name pair is not unique in the data, so the method
      // refuses to pick one and throws DuplicateDataException.
      if (rowCount > 1)
      {
        string errorMessage = "Duplicate Policies of type '" + type.ToString() + "' and name '" + name + "' found";
        m_log.Error(errorMessage);
        throw new DuplicateDataException(errorMessage);
      }
      return ObjectFromDataRow(resultsTable.Rows[0]);
    }

    /// <see cref="Evtenia.Management.Common.Dali.IPolicyDao.FetchByIdentityTag"/>
    public IPolicyDto FetchByIdentityTag(string identityTag)
    {
      PolicySql policySql = new PolicySql();
      policySql.SqlConnectionContext = this.SqlContext;

      // fetch the policy from the data tables
      DataTable resultsTable = policySql.FetchByIdentityTag(identityTag);

      // convert the results to our dto
      int rowCount = resultsTable.Rows.Count;
      // Only the empty case is checked here; unlike the type-and-name lookup, several matching
      // rows do not raise an error.
      if (rowCount == 0)
      {
        string errorMessage = "Policy with identity tag '" + identityTag.ToString() + "' not found";
        m_log.Error(errorMessage);
        throw new ObjectNotFoundException(errorMessage);
      }
      // When several rows match, the first in the table's order is returned.
      return ObjectFromDataRow(resultsTable.Rows[0]);
    }

    /// <see cref="Evtenia.Management.Common.Dali.IPolicyDao.FetchAllByType"/>
    public List<IPolicyDto> FetchAllByType(int type)
    {
      PolicySql policySql = new PolicySql();
      policySql.SqlConnectionContext = this.SqlContext;
      // fetch the data from the database
      DataTable resultsTable = policySql.FetchAllByType(type);

      // convert the data to our O-R objects
      return ObjectListFromTable(resultsTable);
    }

    /// <see cref="Evtenia.Management.Common.Dali.IPolicyDao.GetDefaultPolicyId"/>
    public int GetDefaultPolicyId(int policyType)
    {
      PolicySql policySql = new PolicySql();
      policySql.SqlConnectionContext = this.SqlContext;
      // The id comes back from PolicySql unchanged.
      return policySql.GetDefaultPolicyId(policyType);
    }

    /// <see cref="Evtenia.Management.Common.Dali.IPolicyDao.SetDefaultPolicyId"/>
    public void SetDefaultPolicyId(int policyType, int policyId)
    {
      PolicySql policySql = new PolicySql();
      policySql.SqlConnectionContext = this.SqlContext;
      // Writes the given policy id as the default for that policy type through PolicySql.
      policySql.SetDefaultPolicyId(policyType, policyId);

    }

    #endregion
    /// <summary>
    /// the logger.
    /// </summary>
    private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

  }
}
