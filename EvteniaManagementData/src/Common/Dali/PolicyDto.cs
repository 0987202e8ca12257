using System;
using System.Data;

using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// data transfer object for policy
  /// </summary>
  public class PolicyDto: UnitOfWorkObject, IPolicyDto
  {
    #region Construction

    /// <summary>
    /// .ctor
    /// </summary>
    public PolicyDto()
    {

    }

    #endregion

    #region IPolicyDto interface members

    /// <summary>
    /// The type of the polciy see PolicyTypes for a complete list
    /// </summary>
    public Int32 Type
    {
      get { return this.m_type; }
      set { this.m_type = value; }
    }

    /// <summary>
    /// the name of the policy will only be unique per policy type
    /// </summary>
    public string Name
    {
      get { return this.m_name; }
      set { this.m_name = value; }
    }

    /// <summary>
    /// This is the unique key that identifies the policy. The client must make sure this is globally
    /// unqiue for identity tag.
    /// </summary>
    public string IdentityTag
    {
      get { return this.m_identityTag; }
      set { this.m_identityTag = value; }
    }

    /// <summary>
    /// The ID used by the Message Bus
    /// </summary>
    public string CorrelationId
    {
      get { return this.m_correlationId; }
      set { this.m_correlationId = value; }
    }

    /// <summary>
    /// gets or sets the contents of the policy. The client must ensure that this is valid xml
    /// according to which version of the schema they are using;
    /// </summary>
    public string ContentXml
    {
      get { return this.m_contentXml; }
      set { this.m_contentXml = value; }
    }

    #endregion

    #region FileObject interface members

    /// <summary>
    /// See base class <see cref="UnitOfWorkObject.IDtoType" />
    /// </summary>
    public override Type IDtoType
    {
      get { return typeof(IPolicyDto); }
    }

    #endregion

    #region FileObject Methods

    /// <summary>
    /// See base class <see cref="FileObject.SaveToDataRow" />
    /// </summary>
    public override void SaveToDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      base.SaveToDataRow(dr, nameMap);
      // Column keys are the private field names and must match the PolicyDataDefinition map.
      dr[nameMap.FindColumnName("m_type")] = this.m_type;
      dr[nameMap.FindColumnName("m_name")] = this.m_name;
      dr[nameMap.FindColumnName("m_correlationId")] = this.m_correlationId;
      dr[nameMap.FindColumnName("m_contentXml")] = this.m_contentXml;
      dr[nameMap.FindColumnName("m_identityTag")] = this.m_identityTag;
    }

    /// <summary>
    /// <see cref="FileObject.ReadFromDataRow"/>
    /// </summary>
    public override void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      base.ReadFromDataRow(dr, nameMap);

      this.m_type = Utils.ObjToInt(dr[nameMap.FindColumnName("m_type")]);
      this.m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
      this.m_correlationId = Utils.ObjToString(dr[nameMap.FindColumnName("m_correlationId")]);
      this.m_contentXml = Utils.ObjToString(dr[nameMap.FindColumnName("m_contentXml")]);
      this.m_identityTag = Utils.ObjToString(dr[nameMap.FindColumnName("m_identityTag")]);
    }
    #endregion

    #region Object overrides

    /// <see cref="Object.Equals" />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      PolicyDto other = obj as PolicyDto;
      if (other == null)
      {
        return false;
      }

      // All five members take part, including the full ContentXml text, so any formatting
      // difference makes policies unequal.
      return other.Name == this.Name &&
             other.Type == this.Type &&
             other.CorrelationId == this.CorrelationId &&
             other.IdentityTag == this.IdentityTag &&
             other.ContentXml == this.ContentXml;
    }

    /// <see cref="Object.GetHashCode" />
    public override int GetHashCode()
    {
      // Each string field must be non-null here, or GetHashCode throws; the setters do not prevent
      // null.
      return Name.GetHashCode() ^
             Type.GetHashCode() ^
             CorrelationId.GetHashCode() ^
             IdentityTag.GetHashCode() ^
             ContentXml.GetHashCode();
    }

    #endregion

    private Int32 m_type;
    private string m_name = "";
    private string m_identityTag = "";
    private string m_correlationId = "";
    private string m_contentXml = "";

  }
}
