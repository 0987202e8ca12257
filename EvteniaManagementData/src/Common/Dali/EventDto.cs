using System;
using System.Diagnostics.CodeAnalysis;

using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// Data Transfer Object for Events
  /// </summary>
  public class EventDto : UnitOfWorkObject, IEventDto, Evtenia.Management.IHashableObject, IEquatable<IEventDto>
  {
    #region Construction

    /// <summary>
    /// constructor
    /// </summary>
    public EventDto()
    {
    }

    #endregion

    #region IEventDto Members

    /// <summary>
    /// A value equating to an enumeration of actions taken on an Event
    /// </summary>
    public int Action
    {
      get { return action; }
      set { action = value; }
    }
    private int action;

    /// <summary>
    /// The CommandLine that was executed to cause the reported Event on the endpoint
    /// </summary>
    public string CommandLine
    {
      get { return commandLine; }
      set { commandLine = value; }
    }
    /// <summary>
    /// String members start as empty rather than null, so the hash and column writes see a defined
    /// value on a fresh object.
    /// </summary>
    private string commandLine = "";

    /// <summary>
    /// The Computer ID this Event is for
    /// </summary>
    public int ComputerID
    {
      get { return computerId; }
      set { computerId = value; }
    }
    private int computerId;

    /// <summary>
    /// Name of the desktop on the endpoint that the Event occurred on
    /// </summary>
    public string Desktop
    {
      get { return desktop; }
      set { desktop = value; }
    }
    private string desktop = "";

    /// <summary>
    /// The destination path of the Event (if applicable)
    /// </summary>
    public string DestinationPath
    {
      get { return destinationPath; }
      set { destinationPath = value; }
    }
    private string destinationPath = "";

    /// <summary>
    /// The type of the destination object as an enumeration 
    /// </summary>
    public int DestinationType
    {
      get { return destinationType; }
      set { destinationType = value; }
    }
    private int destinationType;

    /// <summary>
    /// The destination value of the Event (if applicable)
    /// </summary>
    public string DestinationValue
    {
      get { return destinationValue; }
      set { destinationValue = value; }
    }
    private string destinationValue = "";

    /// <summary>
    /// The description of the device that the event was reported on
    /// </summary>
    public string DeviceDescription
    {
      get { return deviceDescription; }
      set { deviceDescription = value; }
    }
    private string deviceDescription = "";

    /// <summary>
    /// The instance of the device that the event was reported on
    /// </summary>
    public string DeviceInstance
    {
      get { return deviceInstance; }
      set { deviceInstance = value; }
    }
    private string deviceInstance = "";

    /// <summary>
    /// The model of the device that the event was reported on
    /// </summary>
    public string DeviceModel
    {
      get { return deviceModel; }
      set { deviceModel = value; }
    }
    private string deviceModel = "";

    /// <summary>
    /// The type of the device that the event was reported on as an enumeration
    /// </summary>
    public int DeviceTypeID
    {
      get { return deviceTypeId; }
      set { deviceTypeId = value; }
    }
    private int deviceTypeId;

    /// <summary>
    /// The direction the file snapshot transfer was made based on values in the message bus
    /// </summary>
    public int Direction
    {
      get { return direction; }
      set { direction = value; }
    }
    private int direction;

    /// <summary>
    /// The date/time that the Event was reported on the endpoint
    /// </summary>
    public DateTime EventTime
    {
      get { return eventTime; }
      set { eventTime = value; }
    }
    /// <summary>
    /// Defaults to the OLE Automation base date rather than DateTime.MinValue, so an unset time
    /// still has a defined, non-minimum value.
    /// </summary>
    private DateTime eventTime = DateTime.FromOADate(0);

    /// <summary>
    /// The type of the Event as an enumeration
    /// </summary>
    public int EventType
    {
      get { return eventType; }
      set { eventType = value; }
    }
    private int eventType;

    /// <summary>
    /// Of the associated file (or ZIP archived file) for an Event
    /// </summary>
    public string FileChecksum
    {
      get { return fileChecksum; }
      set { fileChecksum = value; }
    }
    private string fileChecksum = "";

    /// <summary>
    /// The name of of the file that the Event was reported on
    /// </summary>
    public string FileName
    {
      get { return fileName; }
      set { fileName = value; }
    }
    private string fileName = "";

    /// <summary>
    /// The path of the file that the Event was reported on
    /// </summary>
    public string FilePath
    {
      get { return filePath; }
      set { filePath = value; }
    }
    private string filePath = "";

    /// <summary>
    /// The version of the file that the event was reported on
    /// </summary>
    public string FileVersion
    {
      get { return fileVersion; }
      set { fileVersion = value; }
    }
    private string fileVersion = "";

    /// <summary>
    /// The unique identifier of the Event
    /// </summary>
    public string GUID
    {
      get { return guid; }
      set { guid = value; }
    }
    private string guid = "";

    /// <summary>
    /// The local address on the endpoint that the Event was reported on
    /// </summary>
    public string LocalAddress
    {
      get { return localAddress; }
      set { localAddress = value; }
    }
    private string localAddress = "";

    /// <summary>
    /// The local port on the endpoint that the Event was reported on
    /// </summary>
    public int LocalPort
    {
      get { return localPort; }
      set { localPort = value; }
    }
    private int localPort;

    /// <summary>
    /// The URL location that is associated with the Event (if applicable)
    /// </summary>
    public string Location    
    {
      get { return location; }
      set { location = value; }
    }
    private string location = "";

    /// <summary>
    /// Identifier of the message this event came from, stored as given and read back through
    /// Utils.ObjToString.
    /// </summary>
    public string MessageId
    {
      get { return messageId; }
      set { messageId = value; }
    }
    private string messageId = "";

    /// <summary>
    /// Source of MessageId, kept as a separate string column and included in the object hash.
    /// </summary>
    public string MessageIdSource
    {
      get { return messageIdSource; }
      set { messageIdSource = value; }
    }
    private string messageIdSource = "";

    /// <summary>
    /// The name of the object associated with the Event
    /// </summary>
    public string Name
    {
      get { return name; }
      set { name = value; }
    }
    private string name = "";

    /// <summary>
    /// The protocol the Event is associated with if it was a network event
    /// </summary>
    public int Protocol
    {
      get { return protocol; }
      set { protocol = value; }
    }
    private int protocol;

    /// <summary>
    /// The remote address on the endpoint that the Event was reported on
    /// </summary>
    public string RemoteAddress
    {
      get { return remoteAddress; }
      set { remoteAddress = value; }
    }
    private string remoteAddress = "";

    /// <summary>
    /// The remote port on the endpoint that the Event was reported on
    /// </summary>
    public int RemotePort
    {
      get { return remotePort; }
      set { remotePort = value; }
    }
    private int remotePort;

    /// <summary>
    /// Free-text role string, defaulting to empty rather than null like the other string members.
    /// </summary>
    public string Role
    {
      get { return role; }
      set { role = value; }
    }
    private string role = "";

    /// <summary>
    /// A list of Rule GUIDs please see <see cref="IEventDto.RuleGUIDs" />
    /// </summary>
    public string RuleGUIDs
    {
      get { return ruleGuids; }
      set { ruleGuids = value; }
    }
    private string ruleGuids = "";

    /// <summary>
    /// A list of Rule names please see <see cref="IEventDto.RuleNames" />
    /// </summary>
    public string RuleNames
    {
      get { return ruleNames; }
      set { ruleNames = value; }
    }
    private string ruleNames = "";

    /// <summary>
    /// Enumerated scan type held as a plain int; zero is the default when no value is set.
    /// </summary>
    public int ScanType
    {
      get { return scanType; }
      set { scanType = value; }
    }
    private int scanType;

    /// <summary>
    /// Session identifier string saved and read under the "session" column key.
    /// </summary>
    public string Session
    {
      get { return session; }
      set { session = value; }
    }
    private string session = "";

    /// <summary>
    /// Source path of the event; unlike DestinationPath there is no matching source type or value
    /// member.
    /// </summary>
    public string SourcePath
    {
      get { return sourcePath; }
      set { sourcePath = value; }
    }
    private string sourcePath = "";

    /// <summary>
    /// Secondary classification under EventType, stored as an int and defaulting to zero.
    /// </summary>
    public int SubType
    {
      get { return subType; }
      set { subType = value; }
    }
    private int subType;

    /// <summary>
    /// The object that is the target of certain events
    /// </summary>
    public string Target
    {
      get { return target; }
      set { target = value; }
    }
    private string target = "";

    /// <summary>
    /// And enumerated version of the target
    /// </summary>
    public int TargetType
    {
      get { return targetType; }
      set { targetType = value; }
    }
    private int targetType;

    /// <summary>
    /// File type string as reported for the event, kept apart from FileName so it need not match
    /// the extension.
    /// </summary>
    public string TrueFileType
    {
      get { return trueFileType; }
      set { trueFileType = value; }
    }
    private string trueFileType = "";

    /// <summary>
    /// The only 64-bit member, so it is read with Utils.ObjToLong; reading it as int would cut off
    /// sizes above Int32.MaxValue.
    /// </summary>
    public long FileSize
    {
      get { return fileSize; }
      set { fileSize = value; }
    }
    private long fileSize;

    /// <summary>
    /// User name string stored under the "userName" column key.
    /// </summary>
    public string UserName
    {
      get { return userName; }
      set { userName = value; }
    }
    private string userName = "";

    #endregion

    #region UnitOfWorkObject Methods

    /// <summary>
    /// See base class <see cref="UnitOfWorkObject.IDtoType" />
    /// </summary>
    public override Type IDtoType
    {
      get { return typeof(IEventDto); }
    }

    #endregion

    #region FileObject Methods

    /// <summary>
    /// See base class <see cref="FileObject.SaveToDataRow" />
    /// </summary>
    public override void SaveToDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      // The base class writes its own columns first; every key passed to FindColumnName must match
      // a name known to the member-to-column map.
      base.SaveToDataRow(dr, nameMap);

      // Map keys are the private field names, not the property names, so renaming a field means
      // updating the map as well.
      dr[nameMap.FindColumnName("action")] =                 action;
      dr[nameMap.FindColumnName("commandLine")] =            commandLine;
      dr[nameMap.FindColumnName("computerId")] =             computerId;
      dr[nameMap.FindColumnName("desktop")] =                desktop;
      dr[nameMap.FindColumnName("destinationPath")] =        destinationPath;
      dr[nameMap.FindColumnName("destinationType")] =        destinationType;
      dr[nameMap.FindColumnName("destinationValue")] =       destinationValue;
      dr[nameMap.FindColumnName("deviceDescription")] =      deviceDescription;
      dr[nameMap.FindColumnName("deviceInstance")] =         deviceInstance;
      dr[nameMap.FindColumnName("deviceModel")] =            deviceModel;
      dr[nameMap.FindColumnName("deviceTypeId")] =           deviceTypeId;
      dr[nameMap.FindColumnName("direction")] =              direction;
      dr[nameMap.FindColumnName("eventTime")] =              eventTime;
      dr[nameMap.FindColumnName("eventType")] =              eventType;
      dr[nameMap.FindColumnName("fileChecksum")] =           fileChecksum;
      dr[nameMap.FindColumnName("fileName")] =               fileName;
      dr[nameMap.FindColumnName("filePath")] =               filePath;
      dr[nameMap.FindColumnName("fileVersion")] =            fileVersion;
      dr[nameMap.FindColumnName("guid")] =                   guid;
      dr[nameMap.FindColumnName("localAddress")] =           localAddress;
      dr[nameMap.FindColumnName("localPort")] =              localPort;
      dr[nameMap.FindColumnName("location")] =               location;
      dr[nameMap.FindColumnName("messageId")] =              messageId;
      dr[nameMap.FindColumnName("messageIdSource")] =        messageIdSource;
      dr[nameMap.FindColumnName("name")] =                   name;
      dr[nameMap.FindColumnName("protocol")] =               protocol;
      dr[nameMap.FindColumnName("remoteAddress")] =          remoteAddress;
      dr[nameMap.FindColumnName("remotePort")] =             remotePort;
      dr[nameMap.FindColumnName("role")] =                   role;
      dr[nameMap.FindColumnName("ruleGuids")] =              ruleGuids;
      dr[nameMap.FindColumnName("ruleNames")] =              ruleNames;
      dr[nameMap.FindColumnName("scanType")] =               scanType;
      dr[nameMap.FindColumnName("session")] =                session;
      dr[nameMap.FindColumnName("sourcePath")] =             sourcePath;
      dr[nameMap.FindColumnName("subType")] =                subType;
      dr[nameMap.FindColumnName("target")] =                 target;
      dr[nameMap.FindColumnName("targetType")] =             targetType;
      dr[nameMap.FindColumnName("trueFileType")] =           trueFileType;
      dr[nameMap.FindColumnName("fileSize")] =               fileSize;
      dr[nameMap.FindColumnName("userName")] =               userName;
    }

    /// <summary>
    /// <see cref="FileObject.ReadFromDataRow"/>
    /// </summary>
    public override void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      // The base class fills its members first. Each Utils.ObjTo* call turns the raw cell value
      // into the field's type.
      base.ReadFromDataRow(dr, nameMap);

      action =           Utils.ObjToInt(    dr[nameMap.FindColumnName("action")]);
      commandLine =      Utils.ObjToString( dr[nameMap.FindColumnName("commandLine")]);
      computerId =       Utils.ObjToInt(    dr[nameMap.FindColumnName("computerId")]);
      desktop =          Utils.ObjToString( dr[nameMap.FindColumnName("desktop")]);
      destinationPath =  Utils.ObjToString( dr[nameMap.FindColumnName("destinationPath")]);
      destinationType =  Utils.ObjToInt(    dr[nameMap.FindColumnName("destinationType")]);
      destinationValue = Utils.ObjToString( dr[nameMap.FindColumnName("destinationValue")]);
      deviceDescription= Utils.ObjToString( dr[nameMap.FindColumnName("deviceDescription")]);
      deviceInstance =   Utils.ObjToString( dr[nameMap.FindColumnName("deviceInstance")]);
      deviceModel =      Utils.ObjToString( dr[nameMap.FindColumnName("deviceModel")]);
      deviceTypeId =     Utils.ObjToInt   ( dr[nameMap.FindColumnName("deviceTypeId")]);
      direction =        Utils.ObjToInt   ( dr[nameMap.FindColumnName("direction")]);
      // This is the only date member; a missing value comes back in whatever form
      // Utils.ObjToDateTime returns.
      eventTime =        Utils.ObjToDateTime(dr[nameMap.FindColumnName("eventTime")]);
      eventType =        Utils.ObjToInt(    dr[nameMap.FindColumnName("eventType")]);
      fileChecksum =     Utils.ObjToString( dr[nameMap.FindColumnName("fileChecksum")]);
      fileName =         Utils.ObjToString( dr[nameMap.FindColumnName("fileName")]);
      filePath =         Utils.ObjToString( dr[nameMap.FindColumnName("filePath")]);
      fileVersion =      Utils.ObjToString( dr[nameMap.FindColumnName("fileVersion")]);
      guid =             Utils.ObjToString( dr[nameMap.FindColumnName("guid")]);
      localAddress =     Utils.ObjToString( dr[nameMap.FindColumnName("localAddress")]);
      localPort =        Utils.ObjToInt(    dr[nameMap.FindColumnName("localPort")]);
      location =         Utils.ObjToString( dr[nameMap.FindColumnName("location")]);
      messageId =        Utils.ObjToString( dr[nameMap.FindColumnName("messageId")]);
      messageIdSource =  Utils.ObjToString( dr[nameMap.FindColumnName("messageIdSource")]);
      name =             Utils.ObjToString( dr[nameMap.FindColumnName("name")]);
      protocol =         Utils.ObjToInt(    dr[nameMap.FindColumnName("protocol")]);
      remoteAddress =    Utils.ObjToString( dr[nameMap.FindColumnName("remoteAddress")]);
      remotePort =       Utils.ObjToInt(    dr[nameMap.FindColumnName("remotePort")]);
      role =             Utils.ObjToString( dr[nameMap.FindColumnName("role")]);
      ruleGuids =        Utils.ObjToString( dr[nameMap.FindColumnName("ruleGuids")]);
      ruleNames =        Utils.ObjToString( dr[nameMap.FindColumnName("ruleNames")]);
      scanType =         Utils.ObjToInt(    dr[nameMap.FindColumnName("scanType")]);
      session =          Utils.ObjToString( dr[nameMap.FindColumnName("session")]);
      sourcePath =       Utils.ObjToString( dr[nameMap.FindColumnName("sourcePath")]);
      subType =          Utils.ObjToInt(    dr[nameMap.FindColumnName("subType")]);
      target =           Utils.ObjToString( dr[nameMap.FindColumnName("target")]);
      targetType =       Utils.ObjToInt(    dr[nameMap.FindColumnName("targetType")]);
      trueFileType =     Utils.ObjToString( dr[nameMap.FindColumnName("trueFileType")]);
      fileSize =         Utils.ObjToLong(   dr[nameMap.FindColumnName("fileSize")]);
      userName =         Utils.ObjToString( dr[nameMap.FindColumnName("userName")]);
    }
    #endregion

    #region IHashableObject Members

    /// <see cref="Evtenia.Management.IHashableObject.GetObjectHash" />
    public Evtenia.Management.Hash GetObjectHash()
    {
      // The member order here is part of the hash, so reordering or adding a With call changes
      // every digest already computed.
      return Evtenia.Management.Hasher.Create()
        .With(Action)
        .With(CommandLine)
        .With(ComputerID)
        .With(Desktop)
        .With(DestinationPath)
        .With(DestinationType)
        .With(DestinationValue)
        .With(DeviceDescription)
        .With(DeviceInstance)
        .With(DeviceModel)
        .With(DeviceTypeID)
        .With(Direction)
        .With(EventTime.ToString())
        .With(EventType)
        .With(FileChecksum)
        .With(FileName)
        .With(FilePath)
        .With(FileVersion)
        .With(GUID)
        .With(LocalAddress)
        .With(LocalPort)
        .With(Location)
        .With(MessageId)
        .With(MessageIdSource)
        .With(Name)
        .With(Protocol)
        .With(RemoteAddress)
        .With(RemotePort)
        .With(Role)
        .With(RuleGUIDs)
        .With(RuleNames)
        .With(ScanType)
        .With(Session)
        .With(SourcePath)
        .With(SubType)
        .With(Target)
        .With(TargetType)
        .With(TrueFileType)
        .With(FileSize)
        .With(UserName)
        .Digest();
    }

    #endregion //IHashableObject Members

    #region IEquatable<IEventDto> Members

    /// <see cref="System.IEquatable.Equals" />
    public bool Equals(IEventDto other)
    {
      // Equality is a comparison of content digests. The cast means other must also implement
      // IHashableObject, and a null other would fail instead of returning false.
      return this.GetObjectHash() == ((Evtenia.Management.IHashableObject)other).GetObjectHash();
    }

    #endregion
  }
}
