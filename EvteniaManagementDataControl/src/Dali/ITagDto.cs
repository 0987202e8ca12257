using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali
{
	/// <summary>
	/// The TagDto gathers up the categoryId and tagValueId to represent one tag.
	/// </summary>
	public interface ITagDto : IDto
	{
        /// <summary>
        /// Category id and tag value id together identify one tag.
        /// </summary>
        int CategoryID { get; set; }

        int TagID { get; set; }
    }
}
