/*
 * Concrete application entity that has a name and localised names but no id, because its
 * constructor sets only the name.
 */
namespace Evtenia.Management.DynamicData
{
    public class Application : NamedEntity, IApplication
    {
        public Application(string name)
            : base(name)
        {
        }
    }
}
