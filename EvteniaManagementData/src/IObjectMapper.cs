/*
 * Gives string-keyed read and write access to mapped values, along with the mapped class's name
 * and namespace.
 */
namespace Evtenia.Management.Data
{
    public interface IObjectMapper
    {
        object this[string key]
        {
            get;set;
        }

        string MappedClassName
        {
            get;
        }
        string MappedClassNameSpace
        {
            get;
        }
    }
}
