/*
 * Creates an updating policy from a name alone.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("9F00844B-38E1-47b1-B27F-E36A233E2C61")]
    [ComVisible(true)]
    public interface IUpdatingPolicyFactory
    {
        IUpdatingPolicy CreateUpdatingPolicy(string nameArg);
    }
}
