/*
 * Describes how event entries, under the base name "EventEntry", map to the database. The
 * constructor registers four stored procedures, one per CRUD operation, then a member-to-column
 * mapping for each event field. Most fields are Int32 to Int, or String to NVarChar with a
 * per-column maximum length. EventTime is the only DateTime and FileSize the only Int64 to BigInt.
 * Everything is set in the constructor, so the metadata is fixed once an instance exists.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    public sealed class EventDataDefinition : CrudCommandMetadata
    {
        public EventDataDefinition()
            : base("EventEntry")
        {
            AddCommandName(CrudOperation.Insert, "dbo.EventAdd");
            AddCommandName(CrudOperation.Select, "dbo.EventGet");
            AddCommandName(CrudOperation.Update, "dbo.EventUpdate");
            AddCommandName(CrudOperation.Delete, "dbo.EventDelete");

            // ID's member name carries the m_ prefix while every other member name below is bare
            // camel case, so the strings follow no single pattern and have to be read entry by
            // entry.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id",                 "ID",                 typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("action",        "Action",        typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("commandLine",   "CommandLine",   typeof(String),   SqlDbType.NVarChar,    128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("computerId",    "ComputerID",    typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("desktop",       "Desktop",       typeof(String),   SqlDbType.NVarChar,    128));
            // The path-like columns DestinationPath, FileName, FilePath, Name, SourcePath and
            // Target allow 512 characters, the widest fixed size in this map.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("destinationPath", "DestinationPath", typeof(String), SqlDbType.NVarChar,   512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("destinationType", "DestinationType", typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("destinationValue", "DestinationValue", typeof(String), SqlDbType.NVarChar,   256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("deviceDescription", "DeviceDescription", typeof(String), SqlDbType.NVarChar, 256));
            // DeviceInstance and DeviceModel are capped at 200 characters rather than the 128 or
            // 256 used elsewhere.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("deviceInstance", "DeviceInstance", typeof(String), SqlDbType.NVarChar,   200));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("deviceModel", "DeviceModel", typeof(String), SqlDbType.NVarChar, 200));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("deviceTypeId", "DeviceTypeID", typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("direction",     "Direction",     typeof(Int32),    SqlDbType.Int));
            // EventTime is the only DateTime column in this map.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("eventTime",     "EventTime",     typeof(DateTime), SqlDbType.DateTime));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("eventType",     "EventType",     typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("fileChecksum",  "FileChecksum",  typeof(String),   SqlDbType.NVarChar,    128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("fileName", "FileName", typeof(String), SqlDbType.NVarChar, 512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("filePath", "FilePath", typeof(String), SqlDbType.NVarChar,  512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("fileVersion", "FileVersion", typeof(String), SqlDbType.NVarChar, 128));
            // 38 characters is exactly the braced text form of a GUID: 32 hex digits, 4 hyphens
            // and 2 braces.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("guid",          "GUID",          typeof(String),   SqlDbType.NVarChar, 38));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("localAddress",  "LocalAddress",  typeof(String),   SqlDbType.NVarChar, 128));
            // Both ports, local here and remote below, are stored as Int32 to Int, not as text
            // like the addresses.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("localPort",  "LocalPort",  typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("location", "Location", typeof(String), SqlDbType.NVarChar, 50));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("messageId", "MessageId", typeof(String), SqlDbType.NVarChar, 128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("messageIdSource", "MessageIdSource", typeof(String), SqlDbType.NVarChar, 64));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("name", "Name", typeof(String), SqlDbType.NVarChar, 512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("protocol",      "Protocol",      typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("remoteAddress", "RemoteAddress", typeof(String),   SqlDbType.NVarChar,    128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("remotePort",    "RemotePort",    typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("role",          "Role",          typeof(String),   SqlDbType.NVarChar,    32));
            // 1073741823 is 2^30 − 1, the largest character count SQL Server allows for
            // nvarchar(max), so RuleGUIDs and RuleNames below are effectively unbounded text
            // rather than fixed-width columns.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("ruleGuids", "RuleGUIDs", typeof(String), SqlDbType.NVarChar, 1073741823));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("ruleNames", "RuleNames", typeof(String), SqlDbType.NVarChar, 1073741823));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("scanType",      "ScanType",      typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("session", "Session",  typeof(String),   SqlDbType.NVarChar, 128));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("sourcePath", "SourcePath", typeof(String), SqlDbType.NVarChar, 512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("subType", "SubType", typeof(Int32), SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("target", "Target", typeof(String), SqlDbType.NVarChar, 512));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("targetType",    "TargetType",    typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("trueFileType", "TrueFileType", typeof(String), SqlDbType.NVarChar, 32));
            // FileSize is the only 64-bit field, mapped Int64 to BigInt, so sizes above
            // Int32.MaxValue (2,147,483,647) still fit.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("fileSize",       "FileSize",   typeof(Int64),   SqlDbType.BigInt));
            // UserName allows 256 characters, the same width the Error definition gives its
            // UserName column.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("userName",           "UserName",   typeof(String),   SqlDbType.NVarChar,    256));
        }
    }
}
