using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// Provides access to Dali Daos
  /// </summary>
  public class TDaoFactory<IDaoT>: DaoObjectCreator, IDaoFactory<IDaoT> 
  {
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="persistSession">the Dali Persist Session to pass the daos</param>
    public TDaoFactory(IPersistSession persistSession) : base(persistSession)
    {
      // does nothing
    }

    #region IDaoFactory<IDaoT> Members

    /// <see cref="Evtenia.Management.Common.Dali.IDaoFactory&lt;IDaoT&gt;.Create"/>
    public IDaoT Create()
    {
      // The cast succeeds only if the base creator returns an object that implements IDaoT;
      // otherwise InvalidCastException is thrown at runtime.
      return (IDaoT)base.Create(typeof(IDaoT));
    }
    #endregion
  }
}
