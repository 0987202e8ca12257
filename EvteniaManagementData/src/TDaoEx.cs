/*
 * Supplies the persister registration that the generic DAO base requests, tying each DTO interface
 * to a persister factory built from a SQL helper type and a column-definition type.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    public class TDaoEx<IT,T,TSql,TDataMap> : TDao<IT,T>
        where IT : IDto
        where T : Dto, IUnitOfWorkObject, IT, new()
        where TSql : IPersister, new()
        where TDataMap : ICrudCommandMetadata,new() 
    
        {
            protected TDaoEx() {}
            protected TDaoEx(ISqlConnectionContext sqlConnectionContext) :
                base(sqlConnectionContext) { }

        #region Public Methods
        /// <summary>
        /// Runs from the SqlContext setter of the base and registers only when the map has no entry
        /// for the interface. The first DAO for a type therefore fixes its factory for that
        /// context, and later DAOs reuse it.
        /// </summary>
        public override void RegisterPersister()
        {
            if (SqlContext.PersisterFactoryMap[DtoInterfaceType] == null)
                {
                    IPersisterFactory persisterFactory = new TPersisterFactory<TSql,TDataMap>();
                    SqlContext.PersisterFactoryMap.Add(DtoInterfaceType, persisterFactory);
                }
        }
        #endregion        
    }
}
