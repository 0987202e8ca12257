/*
 * Localised entity with a name fixed at construction. The id is set only through the two-argument
 * constructor and stays null otherwise.
 */
namespace Evtenia.Management.DynamicData
{
    public class NamedEntity : LocalisedEntity, INamedEntity
    {
        private string m_name;

        public NamedEntity()
        {
        }

        public NamedEntity(string name)
        {
            m_name = name;
        }

        public NamedEntity(string name, int id)
            : base(id)
        {
            m_name = name;
        }

        #region INamedEntity implementation

        public string Name
        {
            get { return m_name; }
        }

        #endregion
    }
}
