/*
 * Declares a factory whose single method produces a DAO of the given type.
 */
namespace Evtenia.Management.Common.Dali
{
    public interface IDaoFactory<IDaoT>
    {
        IDaoT Create();
    }
}
