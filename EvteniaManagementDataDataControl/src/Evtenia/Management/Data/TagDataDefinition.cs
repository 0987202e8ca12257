using System.Data;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data
{
	/// <summary>
	/// Class used to store Crud command and member map information for the
	/// <see cref="TagDto"/> class to SQL Server database documents.
	/// </summary>
	public sealed class TagDataDefinition : CrudCommandMetadata
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TagDataDefinition() : base ("Tag")
		{
			AddCommandName(CrudOperation.Insert, "dbo.TagAdd");
			AddCommandName(CrudOperation.Delete, "dbo.TagDelete");
			AddCommandName(CrudOperation.Select, "dbo.TagGet");
			AddCommandName(CrudOperation.Update, "dbo.TagUpdate");

			// The order of entries differs from other definitions. Lookups go by member name, so
			// the order is not relied on here.
			AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
				"m_categoryID",
				"CategoryID",
				System.Type.GetType("System.Int32"),
				SqlDbType.Int));

			AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
				"m_id",
				"ID",
				System.Type.GetType("System.Int32"),
				SqlDbType.Int));

			AddMemberToColumnMapEntry(new MemberToColumnMapEntry(
				"m_tagID",
				"TagID",
				System.Type.GetType("System.Int32"),
				SqlDbType.Int));
    
			// Tags are fetched and updated relative to a content control list ID, not a tag ID.
			RelationFetchCommands.Add(
				typeof(ITagDto),
				new RelationCommandMetadata(
					"dbo.ContentControlListTagMappingsGet", "@ContentControlListID"));

			// The update takes the list ID and the full list of tag IDs for that list.
			RelationUpdateCommands.Add(
				typeof(ITagDto),
				new RelationUpdateMetadata(
					"dbo.ContentControlListTagMappingUpdate",
					"@ContentControlListID",
					"@TagIDList"));

			// NOTE: The raw relation ID uses actual foreign keys to link up leaf records together,
			//       unlike the metadata information provided in this file.  For more information on
			//       raw relation ID's, please see comments and example code for the
			//       RelationUpdateMetadata class.
		}
	}
}
