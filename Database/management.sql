-- The management database's tables that the PurgeDB tool purges, with the columns that the data layer (Evtenia.Management.Data) reads
-- and writes for the same entities. PostgreSQL, schema dbo; loaded by scripts/database.sh in name order.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Computers (Evtenia.Management.Data ComputerHostDataDefinition); LastSeen is when the computer last reported.
CREATE TABLE IF NOT EXISTS dbo.ComputerHost (
    ID              serial PRIMARY KEY,
    Name            varchar(31) NOT NULL,
    DomainName      varchar(128),
    DNSName         varchar(256),
    IPAddress       bigint,
    OperatingSystem integer,
    Description     varchar(512),
    ServicePack     varchar(128),
    LastSeen        timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- Alerts raised on computers; AlertType: 1 Virus, 2 PUA, 3 SuspFile, 4 SuspBehaviour.
CREATE TABLE IF NOT EXISTS dbo.Alert (
    ID          serial PRIMARY KEY,
    ComputerID  integer NOT NULL,
    AlertType   integer NOT NULL,
    Name        varchar(512),
    FilePath    varchar(512),
    UserName    varchar(256),
    AlertTime   timestamp NOT NULL,
    Outstanding boolean NOT NULL DEFAULT true
);
CREATE INDEX IF NOT EXISTS alert_alerttime ON dbo.Alert (AlertTime);

-- Events (Evtenia.Management.Data EventDataDefinition, table "EventEntry"); EventType as Evtenia.Management EventType.
CREATE TABLE IF NOT EXISTS dbo.EventEntry (
    ID                serial PRIMARY KEY,
    Action            integer,
    CommandLine       varchar(128),
    ComputerID        integer,
    Desktop           varchar(128),
    DestinationPath   varchar(512),
    DestinationType   integer,
    DestinationValue  varchar(256),
    DeviceDescription varchar(256),
    DeviceInstance    varchar(200),
    DeviceModel       varchar(200),
    DeviceTypeID      integer,
    Direction         integer,
    EventTime         timestamp NOT NULL,
    EventType         integer NOT NULL,
    FileChecksum      varchar(128),
    FileName          varchar(512),
    FilePath          varchar(512),
    FileVersion       varchar(128),
    GUID              varchar(38),
    LocalAddress      varchar(128),
    LocalPort         integer,
    Location          varchar(50),
    MessageId         varchar(128),
    MessageIdSource   varchar(64),
    Name              varchar(512),
    Protocol          integer,
    RemoteAddress     varchar(128),
    RemotePort        integer,
    Role              varchar(32),
    RuleGUIDs         text,
    RuleNames         text,
    ScanType          integer,
    Session           varchar(128),
    SourcePath        varchar(512),
    SubType           integer,
    Target            varchar(512),
    TargetType        integer,
    TrueFileType      varchar(32),
    FileSize          bigint,
    UserName          varchar(256)
);
CREATE INDEX IF NOT EXISTS evententry_eventtime ON dbo.EventEntry (EventTime);

-- Errors reported by computers (Evtenia.Management.Data ErrorDataDefinition, table "Error"); Source is the reporting component
-- (AutoUpdate, SAV, SCF, SUM, SUMAlert), Number its error code.
CREATE TABLE IF NOT EXISTS dbo.Error (
    ID          serial PRIMARY KEY,
    AlertTime   timestamp NOT NULL,
    ComputerID  integer,
    EntityInfo  varchar(256),
    Insert1     varchar(256),
    Insert2     varchar(256),
    Insert3     varchar(256),
    Insert4     varchar(256),
    Insert5     varchar(2256),
    MessageCode varchar(64),
    Number      integer,
    Outstanding boolean NOT NULL DEFAULT true,
    Source      varchar(32),
    UserName    varchar(256)
);
CREATE INDEX IF NOT EXISTS error_alerttime ON dbo.Error (AlertTime);
