/*
 * Holds an ordered list of member-name/column-name pairs for one table name, and uses it to
 * translate names in both directions and to hand out empty DataTables with one column per pair.
 * Add rejects a pair whose column name or member name is already present, so each lookup finds at
 * most one match. The column schema is built on the first CreateTable call and then cached, so
 * pairs added after that call do not appear in later tables. Dispose releases the cached schema
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;

using log4net;

namespace Evtenia.Management.Data
{
    public class MemberToColumnMap : IMemberToColumnMap, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        readonly string              tableName;
        DataTable                    theTable;
        readonly List<MemberToColumnMapEntry> list;

        public MemberToColumnMap(string tableName)
        {
            this.tableName = tableName;
            list = new List<MemberToColumnMapEntry>();
        }

        /// <summary>
        /// Builds the schema table once, from the entries present at the first access; later Add
        /// calls do not change it.
        /// </summary>
        private DataTable TheTable
        {
            get
            {
                if (theTable == null)
                {
                    theTable = new DataTable(TableName);

                    foreach (MemberToColumnMapEntry e in list)
                    {
                        theTable.Columns.Add(e.ColumnName, e.DataType);
                    }
                }
                return theTable;
            }
        }

        public string TableName
        {
            get { return tableName; }
        }

        public DataTable CreateTable()
        {
            // Clone copies the columns but no rows, so each caller gets a new empty table of its
            // own and the cached schema table is never handed out.
            return TheTable.Clone();
        }

        public void Add(MemberToColumnMapEntry newPair)
        {
            // A linear scan with ordinal string equality, so names that differ only in case count
            // as distinct.
            foreach (MemberToColumnMapEntry pair in list)
            {
                if (pair.ColumnName == newPair.ColumnName)
                {
                    const string errorMessage = "MemberToColumnMap: duplicate column name";
                    log.Error(errorMessage);
                    throw new ArgumentException(errorMessage);
                }
                if (pair.MemberName == newPair.MemberName)
                {
                    const string errorMessage = "MemberToColumnMap: duplicate property name";
                    log.Error(errorMessage);
                    throw new ArgumentException(errorMessage);
                }
            }
            list.Add(newPair);
        }

        /// <summary>
        /// Returns the column of the entry with this member name; an unknown name is logged and
        /// throws ArgumentException rather than returning null.
        /// </summary>
        public string FindColumnName(string memberName)
        {
            foreach (MemberToColumnMapEntry pair in list)
            {
                if (pair.MemberName == memberName)
                {
                    return pair.ColumnName;
                }
            }

            string errorMessage = "MemberToColumnMap: invalid property name: " + memberName;
            log.Error(errorMessage);
            throw new ArgumentException(errorMessage);
        }

        public string FindPropertyName(string columnName)
        {
            foreach (MemberToColumnMapEntry pair in list)
            {
                if (pair.ColumnName == columnName)
                {
                    return pair.MemberName;
                }
            }

            const string errorMessage = "MemberToColumnMap: invalid property name";
            log.Error(errorMessage);
            throw new ArgumentException(errorMessage);
        }

        public IEnumerable<MemberToColumnMapEntry> GetAll()
        {
            // Returns the internal list itself, in insertion order, not a copy.
            return list;
        }

        #region IDisposable Members
        private bool m_isDisposed = false;

        public void Dispose()
        {
            Dispose(true);  // dispose managed resources
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (theTable != null)
                    {
                        theTable.Dispose();
                    }
                }
            }
            // Set outside the check, so repeated Dispose calls and the finalizer do nothing
            // further.
            m_isDisposed = true;
        }

        ~MemberToColumnMap()
        {
            Dispose(false);    // dispose unmanaged resources
        }
        #endregion
    }

}
