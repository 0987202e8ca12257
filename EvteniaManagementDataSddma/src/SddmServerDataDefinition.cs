/*
 * Builds the persistence metadata for a server record. The base gets "SDDMServer", the four CRUD
 * operations get command names, and sixteen member-to-column entries are added. Unlike the other
 * definitions, several entries set a parameter direction, so the ID, computer ID, computer name
 * and last name can flow back from the command into the object. Insert and Update share one
 * command, so the same call serves both writes.
 */
using System;
using System.Data;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Sddma;

namespace Evtenia.Management.Data.Sddma
{
    /// <summary>
    /// This object contains all the mappings that are
    /// required to persist an object of SDDMServer to RMD
    /// </summary>
    public sealed class SddmServerDataDefinition : CrudCommandMetadata
    {

        public SddmServerDataDefinition()
            :
            base("SDDMServer")
        {
            // Insert and Update map to the same command name, so either operation runs the same
            // database command with the same parameters.
            AddCommandName(CrudOperation.Insert, "dbo.SDDMStatusSet");
            AddCommandName(CrudOperation.Select, "dbo.SDDMServerGetByID");
            AddCommandName(CrudOperation.Update, "dbo.SDDMStatusSet");
            AddCommandName(CrudOperation.Delete, "dbo.SDDMServerDeleteById");

            // Each entry is built in a local first so its Direction can be set before
            // AddMemberToColumnMapEntry is called; entries that never set Direction keep the entry
            // type's default.
            MemberToColumnMapEntry IdEntry = new MemberToColumnMapEntry("m_id",
                "ID", System.Type.GetType("System.Int32"), SqlDbType.Int);
            // InputOutput sends the current ID and takes back the value the command sets, so a
            // newly written server can receive its ID.
            IdEntry.Direction = ParameterDirection.InputOutput;
            AddMemberToColumnMapEntry(IdEntry);
            
            // The member externalKey is stored in the RmsAddress column with up to 256 characters,
            // the widest bounded size here apart from the very large text columns.
            MemberToColumnMapEntry rmsAddressEntry = new MemberToColumnMapEntry("externalKey",
                "RmsAddress", System.Type.GetType("System.String"), SqlDbType.NVarChar, 256);
            AddMemberToColumnMapEntry(rmsAddressEntry);

            MemberToColumnMapEntry endpointIdEntry = new MemberToColumnMapEntry("endpointId",
                "ComputerID", System.Type.GetType("System.Int32"), SqlDbType.Int);
            // Output only: the computer ID is read back from the command, and no value is sent for
            // it.
            endpointIdEntry.Direction = ParameterDirection.Output;
            AddMemberToColumnMapEntry(endpointIdEntry);

            MemberToColumnMapEntry nameEntry = new MemberToColumnMapEntry("name",
                "ComputerName", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128);
            // The computer name is likewise read back rather than sent.
            nameEntry.Direction = ParameterDirection.Output;
            AddMemberToColumnMapEntry(nameEntry);

            MemberToColumnMapEntry identityTagEntry = new MemberToColumnMapEntry("identityTag",
                "IdentityTag", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128);
            AddMemberToColumnMapEntry(identityTagEntry);
            
            MemberToColumnMapEntry configurationStatusEntry = new MemberToColumnMapEntry("matchesConfiguration",
                "ConfigurationStatus", System.Type.GetType("System.Int32"), SqlDbType.Int);
            AddMemberToColumnMapEntry(configurationStatusEntry);
            
            MemberToColumnMapEntry statusRefreshEntry 
                = new MemberToColumnMapEntry("lastStatusRefreshDateTime",
                "StatusRefreshedAt", System.Type.GetType("System.DateTime"), SqlDbType.DateTime, 128);
            AddMemberToColumnMapEntry(statusRefreshEntry);

            MemberToColumnMapEntry lastBinaryUpdateEntry 
                = new MemberToColumnMapEntry("lastBinaryUpdateDateTime",
                "LastBinaryUpdate", System.Type.GetType("System.DateTime"), SqlDbType.DateTime, 128);
            AddMemberToColumnMapEntry(lastBinaryUpdateEntry);
            
            MemberToColumnMapEntry lastDataUpdateEntry
                = new MemberToColumnMapEntry("lastDataUpdateDateTime",
                "LastDataUpdate", System.Type.GetType("System.DateTime"), SqlDbType.DateTime);
            AddMemberToColumnMapEntry(lastDataUpdateEntry);

            MemberToColumnMapEntry lastNameEntry = new MemberToColumnMapEntry("lastName",
                "LastName", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128);
            // LastName is sent, then overwritten with the value the command returns.
            lastNameEntry.Direction = ParameterDirection.InputOutput;
            AddMemberToColumnMapEntry(lastNameEntry);

            MemberToColumnMapEntry softwareVersionEntry = new MemberToColumnMapEntry("softwareVersion",
                "SDDMVersion", System.Type.GetType("System.String"), SqlDbType.NVarChar, 128);
            AddMemberToColumnMapEntry(softwareVersionEntry);

            // 1073741823 is 2^30 - 1 characters, used for the status XML and both migration text
            // columns in place of the 128 used by the shorter text columns.
            MemberToColumnMapEntry statusXmlEntry = new MemberToColumnMapEntry("statusXml",
                "StatusXML", System.Type.GetType("System.String"), SqlDbType.NVarChar, 1073741823);
            AddMemberToColumnMapEntry(statusXmlEntry);

            MemberToColumnMapEntry migrationDataEntry = new MemberToColumnMapEntry("migrationData",
                "MigrationData", System.Type.GetType("System.String"), SqlDbType.NVarChar, 1073741823);
            AddMemberToColumnMapEntry(migrationDataEntry);

            MemberToColumnMapEntry migrationReportEntry = new MemberToColumnMapEntry("migrationReport",
                "MigrationReport", System.Type.GetType("System.String"), SqlDbType.NVarChar, 1073741823);
            AddMemberToColumnMapEntry(migrationReportEntry);

            // MigrationStatus and MigrationResult are held as plain integers, with no size.
            MemberToColumnMapEntry migrationStatusEntry = new MemberToColumnMapEntry("migrationStatus",
                "MigrationStatus", System.Type.GetType("System.Int32"), SqlDbType.Int);
            AddMemberToColumnMapEntry(migrationStatusEntry);

            MemberToColumnMapEntry migrationResultEntry = new MemberToColumnMapEntry("migrationResult",
                "MigrationResult", System.Type.GetType("System.Int32"), SqlDbType.Int);
            AddMemberToColumnMapEntry(migrationResultEntry);
        }
    }
}
