/*
 * Converts between policy objects and string content: it creates a named policy, updates an
 * existing one, or generates content.
 */
namespace Evtenia.Management
{
    public interface IPolicySerializer<T>
        where T : IPolicy
    {
        T CreatePolicyFromContent(string content, string name);
        void UpdatePolicyFromContent(string content, T policy);
        string GenerateContentFromPolicy(T policy);
    }
}
