using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Provides server data as text formatted for a given culture.
    /// </summary>
    [ComVisible(true)]
    [Guid("bbdbca09-a083-4415-b045-403540484c14")]
    public interface IServerDataProvider
    {
        /// <summary>
        /// Provides data as a string.
        /// </summary>
        /// <param name="cultureNameArg">given culture name</param>
        /// <returns>the data as a live string</returns>
        string GetData(string cultureNameArg);
    }
}
