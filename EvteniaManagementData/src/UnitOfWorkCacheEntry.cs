using System.Data;

using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    class UnitOfWorkCacheEntry : IUnitOfWorkCacheEntry
    {
        private IUnitOfWorkObject m_uowObject;
        private DataRow m_dataRow;

        internal UnitOfWorkCacheEntry(IUnitOfWorkObject uowObject)
        {
            Utils.AssertNullParameter(uowObject, "UnitOfWorkCacheEntry");
            m_uowObject = uowObject;
        }

        public IUnitOfWorkObject TheObject
        {
            get { return m_uowObject; }
        }

        // Note: we DO NOT have that the DataRow property is complex (i.e., it has methods bound with it)
        // - we simply want to act as a container for the given DataRow instance
        public DataRow TheDataRow
        {
            get { return m_dataRow; }
            set { m_dataRow = value; }
        }
    }
}
