using System.Collections.Generic;


using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// Handles the persistence of Localisation object to/from the database.
  /// </summary>
  internal class LocalisationDao : ILocalisationDao
  {
    #region Construction

    /// <summary>
    /// Constructor for the LocalisationDao class.
    /// </summary>
    /// <param name="sqlConnectionContext">The Sql connection context.</param>
    public LocalisationDao(ISqlConnectionContext sqlConnectionContext)
    {
      // A null context is refused at construction, and the setter applies the same check again.
      Utils.AssertNullParameter(sqlConnectionContext, "LocalisationDao: sqlConnectionContext");
      SqlContext = sqlConnectionContext;
    }

    #endregion

    #region Member Variables

    /// <summary>
    /// Property to set/get the sql connection context reference
    /// </summary>
    public ISqlConnectionContext SqlContext
    {
      get
      {
        return m_sqlConnectionContext;
      }
      set
      {
        Utils.AssertNullParameter(value, "Dao: PersitSession property");
        m_sqlConnectionContext = value;
      }
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Retrieve all localised items of a type for a language
    /// </summary>
    /// <returns>A dictionary of keys and values</returns>
    public IDictionary<int, string> LocalisedItems(int localisationType, string language)
    {
      IDictionary<int, string> returnDictionary = new Dictionary<int, string>();

      LocalisationSql localisationSql = new LocalisationSql();
      localisationSql.SqlConnectionContext = SqlContext;

      System.Data.DataTable resultsTable = localisationSql.FetchLocalisation(localisationType, language);

      foreach (System.Data.DataRow row in resultsTable.Rows)
      {
        // The column names are fixed here rather than taken from a member-to-column map.
        int identifier = Utils.ObjToInt(row["Identifier"]);
        string value = Utils.ObjToString(row["Value"]);

        // Dictionary.Add throws ArgumentException if two rows share an Identifier, so duplicate
        // keys fail the whole fetch.
        returnDictionary.Add(identifier, value);
      }

      return returnDictionary;
    }

    #endregion

    #region Private Members

    private ISqlConnectionContext m_sqlConnectionContext;

    #endregion

  }
}
