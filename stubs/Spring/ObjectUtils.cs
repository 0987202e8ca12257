// Stand-in for Spring.NET written for this project (Spring.NET is not served here).
// The project only names this class (Evtenia.Management.Services Patch/PatchService.cs: using ObjectHelper = Spring.Util.ObjectUtils;)
// and calls none of its members, so it has none.
namespace Spring.Util
{
    public static class ObjectUtils
    {
    }
}
