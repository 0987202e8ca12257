using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{
	/// <summary>
	/// DAO for the tags (category id and tag value id) of data control.
	/// </summary>
	public interface ITagDao : IDao<ITagDto> 
	{
	}
}
