/*
 * Holds one computer host record (names, address, description, operating system and patch level)
 * and copies it to and from a DataRow. The copy goes through a member-to-column map keyed by the
 * private field names. The base class handles the id column before these fields in both
 * directions. Equality and hashing use the seven host fields and ignore the id and state flags, so
 * two dtos with identical values compare equal whatever their ids.
 */
using System;
using System.Data;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Base class for the ComputerHost data object.
    /// </summary>
    public class ComputerHostDto : UnitOfWorkObject, IComputerHostDto
        {
            #region IComputerHostDto Members

            private string m_name = "";

            public string Name
            {
                get
                {
                    return m_name;
                }
                set
                {
                    m_name = value;
                }
            }


            private string m_domainName = "";

            public string DomainName
            {
                get
                {
                    return m_domainName;
                }
                set
                {
                    m_domainName = value;
                }
            }


            private string m_dnsName = "";

            public string DnsName
            {
                get
                {
                    return m_dnsName;
                }
                set
                {
                    m_dnsName = value;
                }
            }

            /// <summary>
            /// Handled as a 64-bit value throughout: ReadFromDataRow converts it with
            /// Utils.ObjToLong, and SaveToDataRow writes the long back unchanged.
            /// </summary>
            private long m_ipAddress = 0;

            public long IpAddress
            {
                get
                {
                    return m_ipAddress;
                }
                set
                {
                    m_ipAddress = value;
                }
            }


            private string m_description = "";

            public string Description
            {
                get
                {
                    return m_description;
                }
                set
                {
                    m_description = value;
                }
            }

            private int m_operatingSystem = 0;

            public int OperatingSystem
            {
                get
                {
                    return m_operatingSystem;
                }
                set
                {
                    m_operatingSystem = value;
                }
            }


            private string m_patchLevel = "";

            public string PatchLevel
            {
                get
                {
                    return m_patchLevel;
                }
                set
                {
                    m_patchLevel = value;
                }
            }

            public override Type IDtoType
            {
                get
                {
                    return typeof(IComputerHostDto);
                }
            }

            /// <summary>
            /// The base id column is written first, then each field. The field-name strings passed
            /// to FindColumnName must stay in step with the keys of the column map, or the lookup
            /// no longer finds the column.
            /// </summary>
            public override void SaveToDataRow(DataRow dr,
                IMemberToColumnMap nameMap)
            {
                base.SaveToDataRow(dr, nameMap);
                dr[nameMap.FindColumnName("m_name")] = m_name;
                dr[nameMap.FindColumnName("m_domainName")] = m_domainName;
                dr[nameMap.FindColumnName("m_dnsName")] = m_dnsName;
                dr[nameMap.FindColumnName("m_ipAddress")] = m_ipAddress;
                dr[nameMap.FindColumnName("m_description")] = m_description;
                dr[nameMap.FindColumnName("m_operatingSystem")] = m_operatingSystem;
                dr[nameMap.FindColumnName("m_patchLevel")] = m_patchLevel;
            }

            /// <summary>
            /// Reads the same columns SaveToDataRow writes. The address goes through ObjToLong, the
            /// operating system through ObjToInt and the rest through ObjToString. Every field is
            /// overwritten, so a dto reused for a second row keeps nothing from the first.
            /// </summary>
            public override void ReadFromDataRow(DataRow dr,
                IMemberToColumnMap nameMap)
            {
                base.ReadFromDataRow(dr, nameMap);
                m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
                m_domainName = Utils.ObjToString(
                    dr[nameMap.FindColumnName("m_domainName")]);
                m_dnsName = Utils.ObjToString(dr[nameMap.FindColumnName("m_dnsName")]);

                m_ipAddress = Utils.ObjToLong(dr[nameMap.FindColumnName("m_ipAddress")]);
                m_description = Utils.ObjToString(dr[nameMap.FindColumnName("m_description")]);
                m_operatingSystem = Utils.ObjToInt(
                    dr[nameMap.FindColumnName("m_operatingSystem")]);
                m_patchLevel = Utils.ObjToString(
                    dr[nameMap.FindColumnName("m_patchLevel")]);
            }

            /// <summary>
            /// Compares the backing fields directly rather than through the properties. Two dtos
            /// that differ only in id or flags are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                ComputerHostDto rhs = obj as ComputerHostDto;
                if (rhs == null)
                {
                    return false;
                }
                return rhs.m_name == m_name && rhs.m_domainName == m_domainName
                    && rhs.m_dnsName == m_dnsName && rhs.m_ipAddress == m_ipAddress
                    && rhs.m_description == m_description
                    && rhs.m_operatingSystem == m_operatingSystem
                    && rhs.m_patchLevel == m_patchLevel;

            }

            /// <summary>
            /// XOR of the seven fields Equals uses, so equal dtos hash equal. The long's
            /// GetHashCode folds its upper and lower 32 bits together, so 4294967297 (2^32 + 1)
            /// hashes to 1 ^ 1 = 0.
            /// </summary>
            public override int GetHashCode()
            {
                return m_name.GetHashCode() ^ m_domainName.GetHashCode()
                    ^ m_dnsName.GetHashCode() ^ m_ipAddress.GetHashCode()
                    ^ m_description.GetHashCode()
                    ^ m_operatingSystem.GetHashCode()
                    ^ m_patchLevel.GetHashCode();
            }
            #endregion
        }
    }
