/*
 * Describes how "Error" records reach the database. The constructor registers one stored procedure
 * for each CRUD operation. It then adds one member-to-column mapping per field, giving the field
 * name, column name, CLR type, SQL type and, for text columns, a maximum length. All setup happens
 * in the constructor, so an instance is complete as soon as it is built.
 */
using System;
using System.Data;

namespace Evtenia.Management.Data.Common
{
    public sealed class ErrorDataDefinition : CrudCommandMetadata
    {
        public ErrorDataDefinition()
            : base("Error")
        {
            // Each CrudOperation gets one procedure name here, and all four operations are
            // covered.
            AddCommandName(CrudOperation.Insert, "dbo.ErrorAdd");
            AddCommandName(CrudOperation.Delete, "dbo.ErrorDelete");
            AddCommandName(CrudOperation.Select, "dbo.ErrorGet");
            AddCommandName(CrudOperation.Update, "dbo.ErrorUpdate");

            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_alertTime",       "AlertTime",     typeof(DateTime), SqlDbType.DateTime));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_computerId",      "ComputerID",    typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_entityInfo",      "EntityInfo",    typeof(String),   SqlDbType.NVarChar, 256));
            // ID maps Int32 to Int with no length; only the NVarChar entries pass a fifth, size
            // argument.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_id",              "ID",            typeof(Int32),    SqlDbType.Int));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_insert1",         "Insert1",       typeof(String),   SqlDbType.NVarChar, 256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_insert2",         "Insert2",       typeof(String),   SqlDbType.NVarChar, 256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_insert3",         "Insert3",       typeof(String),   SqlDbType.NVarChar, 256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_insert4",         "Insert4",       typeof(String),   SqlDbType.NVarChar, 256));
            // Insert5 allows 2256 characters while Insert1 to Insert4 allow 256, so longer text
            // fits only in this column.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_insert5",         "Insert5",       typeof(String),   SqlDbType.NVarChar, 2256));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_messageCode",     "MessageCode",   typeof(String),   SqlDbType.NVarChar, 64));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_number",          "Number",        typeof(Int32),    SqlDbType.Int));
            // Outstanding is the only Boolean field and maps to Bit.
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_outstanding",     "Outstanding",   typeof(Boolean),  SqlDbType.Bit));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_source",          "Source",        typeof(String),   SqlDbType.NVarChar, 32));
            AddMemberToColumnMapEntry(new MemberToColumnMapEntry("m_userName",        "UserName",      typeof(String),   SqlDbType.NVarChar, 256));
        }
    }
}
