/*
 * Holds the version string literal "reset" as a shared named constant.
 */
namespace Evtenia.Management.DynamicData
{
    public class Versioning
    {
        public const string Reset = "reset";
    }
}
