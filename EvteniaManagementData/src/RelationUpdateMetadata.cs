/*
 * Adds to the relation command metadata the name of the column that carries the list of related
 * ids; the command and id column names go to the base class.
 */
namespace Evtenia.Management.Data
{
    public class RelationUpdateMetadata : RelationCommandMetadata
    {
        private string m_idListColumnName;

        public RelationUpdateMetadata(string commandName, string idColumnName, string idListColumnName)
            : base(commandName, idColumnName)
        {
            m_idListColumnName = idListColumnName;
        }

        public string IdListColumnName
        {
            get { return m_idListColumnName; }
            set { m_idListColumnName = value; }
        }
    }
}
