-- What endpoints report through the message receivers of Evtenia.Management.Services (Sav, Scf, WebControl, AutoUpdate, Nac, Patch,
-- Encryption) and the key-backup sessions of Evtenia.Management.Services's KeyBackupService, with one function (schema dbo) per stored
-- procedure that they and Evtenia.Management.Data's Encryption and ComputerHost SQL call. PostgreSQL; loaded after management.sql, whose
-- ComputerHost, EventEntry and Error tables it extends. Conventions as data.sql: the new key of a CRUD insert in output
-- ID; status 22 (SQLSTATE R0022, ObjectNotFoundException) for an endpoint address that names no computer. Values are
-- parameters only. Parameter names are the callers' without the '@', lower-cased.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Computers are found by the address of their endpoint in the messaging system (the RMS address).
ALTER TABLE dbo.ComputerHost ADD COLUMN IF NOT EXISTS RmsAddress varchar(256) CONSTRAINT computerhost_rmsaddress_unique UNIQUE;

-- The computer with that RMS address; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ComputerIdByRmsAddress(rmsaddress varchar) RETURNS integer
LANGUAGE plpgsql STABLE AS $$
DECLARE
    computer integer;
BEGIN
    SELECT c.ID INTO computer FROM dbo.ComputerHost c WHERE c.RmsAddress = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no computer with RMS address %', $1 USING ERRCODE = 'R0022';
    END IF;
    RETURN computer;
END
$$;

-- dbo.ComputerHostByRmsAddressGet @RmsAddress: the computer of that address, or no row.
CREATE OR REPLACE FUNCTION dbo.ComputerHostByRmsAddressGet(rmsaddress varchar)
RETURNS SETOF dbo.ComputerHost LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ComputerHost c WHERE c.RmsAddress = $1
$$;

-- dbo.EventAdd (Evtenia.Management.Data EventDataDefinition's insert): one parameter per column of dbo.EventEntry, the new key in ID.
CREATE OR REPLACE FUNCTION dbo.EventAdd(
    eventtime         timestamp,
    eventtype         integer,
    action            integer DEFAULT NULL,
    commandline       varchar DEFAULT NULL,
    computerid        integer DEFAULT NULL,
    desktop           varchar DEFAULT NULL,
    destinationpath   varchar DEFAULT NULL,
    destinationtype   integer DEFAULT NULL,
    destinationvalue  varchar DEFAULT NULL,
    devicedescription varchar DEFAULT NULL,
    deviceinstance    varchar DEFAULT NULL,
    devicemodel       varchar DEFAULT NULL,
    devicetypeid      integer DEFAULT NULL,
    direction         integer DEFAULT NULL,
    filechecksum      varchar DEFAULT NULL,
    filename          varchar DEFAULT NULL,
    filepath          varchar DEFAULT NULL,
    fileversion       varchar DEFAULT NULL,
    guid              varchar DEFAULT NULL,
    localaddress      varchar DEFAULT NULL,
    localport         integer DEFAULT NULL,
    location          varchar DEFAULT NULL,
    messageid         varchar DEFAULT NULL,
    messageidsource   varchar DEFAULT NULL,
    name              varchar DEFAULT NULL,
    protocol          integer DEFAULT NULL,
    remoteaddress     varchar DEFAULT NULL,
    remoteport        integer DEFAULT NULL,
    role              varchar DEFAULT NULL,
    ruleguids         text    DEFAULT NULL,
    rulenames         text    DEFAULT NULL,
    scantype          integer DEFAULT NULL,
    session           varchar DEFAULT NULL,
    sourcepath        varchar DEFAULT NULL,
    subtype           integer DEFAULT NULL,
    target            varchar DEFAULT NULL,
    targettype        integer DEFAULT NULL,
    truefiletype      varchar DEFAULT NULL,
    filesize          bigint  DEFAULT NULL,
    username          varchar DEFAULT NULL,
    OUT id            integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.EventEntry (EventTime, EventType, Action, CommandLine, ComputerID, Desktop, DestinationPath,
        DestinationType, DestinationValue, DeviceDescription, DeviceInstance, DeviceModel, DeviceTypeID, Direction,
        FileChecksum, FileName, FilePath, FileVersion, GUID, LocalAddress, LocalPort, Location, MessageId,
        MessageIdSource, Name, Protocol, RemoteAddress, RemotePort, Role, RuleGUIDs, RuleNames, ScanType, Session,
        SourcePath, SubType, Target, TargetType, TrueFileType, FileSize, UserName)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23,
        $24, $25, $26, $27, $28, $29, $30, $31, $32, $33, $34, $35, $36, $37, $38, $39, $40)
    RETURNING ID
$$;

-- Web-control events (the WebControl receiver, and web events that reach the Sav and Scf receivers).
CREATE TABLE IF NOT EXISTS dbo.EventWebControl (
    ID           serial PRIMARY KEY,
    ComputerID   integer NOT NULL REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    EventTime    timestamp NOT NULL,
    UserName     varchar(256),
    Name         varchar(512),
    Action       integer,
    SubType      integer,
    RuleID       varchar(128),
    ReferringURL varchar(2048),
    Reason       integer,
    Category     integer,
    BlockedSite  varchar(2048)
);
CREATE INDEX IF NOT EXISTS eventwebcontrol_eventtime ON dbo.EventWebControl (EventTime);

-- dbo.EventWebControlAdd @RmsAddress, @EventTime, @UserName, @Name, @Action, @SubType, @RuleID, @ReferringURL,
-- @Reason, @Category, @BlockedSite; status 22 for an unknown address.
CREATE OR REPLACE FUNCTION dbo.EventWebControlAdd(
    rmsaddress   varchar,
    eventtime    timestamp,
    username     varchar DEFAULT '',
    name         varchar DEFAULT '',
    action       integer DEFAULT 0,
    subtype      integer DEFAULT 0,
    ruleid       varchar DEFAULT '',
    referringurl varchar DEFAULT '',
    reason       integer DEFAULT 0,
    category     integer DEFAULT 0,
    blockedsite  varchar DEFAULT '')
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.EventWebControl (ComputerID, EventTime, UserName, Name, Action, SubType, RuleID, ReferringURL,
        Reason, Category, BlockedSite)
    VALUES (dbo.ComputerIdByRmsAddress($1), $2, $3, $4, $5, $6, $7, $8, $9, $10, $11)
$$;

-- The latest status of each kind that each computer reported, one row per computer; LastUpdated is when it arrived.
CREATE TABLE IF NOT EXISTS dbo.StatusWebControl (
    ComputerID      integer PRIMARY KEY REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    SoftwareVersion varchar(128),
    AgentVersion    varchar(128),
    Enabled         boolean,
    LastChangedOnEP timestamp,
    LastUpdated     timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- dbo.StatusWebControlUpdate @RmsAddress, @SoftwareVersion, @AgentVersion, @Enabled, @LastChangedOnEP
CREATE OR REPLACE FUNCTION dbo.StatusWebControlUpdate(
    rmsaddress      varchar,
    softwareversion varchar DEFAULT '',
    agentversion    varchar DEFAULT '',
    enabled         boolean DEFAULT false,
    lastchangedonep timestamp DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.StatusWebControl AS s (ComputerID, SoftwareVersion, AgentVersion, Enabled, LastChangedOnEP)
    VALUES (dbo.ComputerIdByRmsAddress($1), $2, $3, $4, $5)
    ON CONFLICT ON CONSTRAINT statuswebcontrol_pkey DO UPDATE SET SoftwareVersion = EXCLUDED.SoftwareVersion,
        AgentVersion = EXCLUDED.AgentVersion, Enabled = EXCLUDED.Enabled, LastChangedOnEP = EXCLUDED.LastChangedOnEP,
        LastUpdated = now() AT TIME ZONE 'utc'
$$;

-- Auto-update: the version the endpoint runs and its own identity tag.
CREATE TABLE IF NOT EXISTS dbo.StatusSau (
    ComputerID          integer PRIMARY KEY REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    SauVersion          varchar(128),
    EndpointIdentityTag varchar(128),
    LastUpdated         timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- dbo.StatusSauUpdate @RmsAddress, @SauVersion, @EndpointIdentityTag
CREATE OR REPLACE FUNCTION dbo.StatusSauUpdate(rmsaddress varchar, sauversion varchar DEFAULT '', endpointidentitytag varchar DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.StatusSau (ComputerID, SauVersion, EndpointIdentityTag)
    VALUES (dbo.ComputerIdByRmsAddress($1), $2, $3)
    ON CONFLICT ON CONSTRAINT statussau_pkey DO UPDATE SET SauVersion = EXCLUDED.SauVersion,
        EndpointIdentityTag = EXCLUDED.EndpointIdentityTag, LastUpdated = now() AT TIME ZONE 'utc'
$$;

-- Network access control: whether the agent is installed, its version and its assessment result (Evtenia.Management Nac
-- AssessmentResult).
CREATE TABLE IF NOT EXISTS dbo.StatusNac (
    ComputerID          integer PRIMARY KEY REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    Installed           boolean NOT NULL,
    NacVersion          varchar(128),
    NacAssessmentResult integer,
    LastUpdated         timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- dbo.ComputerNacStatusSet @ComputerID, @InstalledFlag, @NacAssessmentResult, @NacVersion (Evtenia.Management.Data NacStatusDataAccess)
CREATE OR REPLACE FUNCTION dbo.ComputerNacStatusSet(computerid integer, installedflag boolean, nacassessmentresult integer, nacversion varchar DEFAULT '')
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.StatusNac (ComputerID, Installed, NacAssessmentResult, NacVersion) VALUES ($1, $2, $3, $4)
    ON CONFLICT ON CONSTRAINT statusnac_pkey DO UPDATE SET Installed = EXCLUDED.Installed,
        NacAssessmentResult = EXCLUDED.NacAssessmentResult, NacVersion = EXCLUDED.NacVersion,
        LastUpdated = now() AT TIME ZONE 'utc'
$$;

-- dbo.StatusNacUpdate @RmsAddress, @NacVersion, @NacAssessmentResult: a status from the agent, so it is installed.
CREATE OR REPLACE FUNCTION dbo.StatusNacUpdate(rmsaddress varchar, nacversion varchar DEFAULT '', nacassessmentresult integer DEFAULT 0)
RETURNS void LANGUAGE sql AS $$
    SELECT dbo.ComputerNacStatusSet(dbo.ComputerIdByRmsAddress($1), true, $3, $2)
$$;

-- Patch agent: its settings and the Windows Update agent's state (WUAStatus 0 unknown, 1 not installed, 2 installed
-- but out of date, 3 installed and up to date).
CREATE TABLE IF NOT EXISTS dbo.StatusPma (
    ComputerID         integer PRIMARY KEY REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    LastChangedOnEP    timestamp,
    AgentVersion       varchar(128),
    AssessmentEnabled  boolean,
    ServiceRunning     boolean,
    WUAVersion         varchar(128),
    WUARequiredVersion varchar(128),
    WUAStatus          integer,
    LastUpdated        timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- dbo.StatusPmaUpdate @RmsAddress, @LastChangedOnEP, @AgentVersion, @AssessmentEnabled, @ServiceRunning, @WUAVersion,
-- @WUARequiredVersion, @WUAStatus, @ErrorChanged OUTPUT: ErrorChanged is true when the computer's first patch status
-- arrives or when what makes its patch errors (assessment off, service stopped, the update agent's state) changes.
CREATE OR REPLACE FUNCTION dbo.StatusPmaUpdate(
    rmsaddress         varchar,
    lastchangedonep    timestamp DEFAULT NULL,
    agentversion       varchar   DEFAULT NULL,
    assessmentenabled  boolean   DEFAULT false,
    servicerunning     boolean   DEFAULT false,
    wuaversion         varchar   DEFAULT NULL,
    wuarequiredversion varchar   DEFAULT NULL,
    wuastatus          integer   DEFAULT 0,
    OUT errorchanged   boolean)
LANGUAGE plpgsql AS $$
DECLARE
    computer integer := dbo.ComputerIdByRmsAddress($1);
    previous dbo.StatusPma;
BEGIN
    SELECT * INTO previous FROM dbo.StatusPma s WHERE s.ComputerID = computer;
    errorchanged := previous.ComputerID IS NULL OR previous.AssessmentEnabled IS DISTINCT FROM $4
        OR previous.ServiceRunning IS DISTINCT FROM $5 OR previous.WUAStatus IS DISTINCT FROM $8;
    INSERT INTO dbo.StatusPma (ComputerID, LastChangedOnEP, AgentVersion, AssessmentEnabled, ServiceRunning,
        WUAVersion, WUARequiredVersion, WUAStatus)
    VALUES (computer, $2, $3, $4, $5, $6, $7, $8)
    ON CONFLICT ON CONSTRAINT statuspma_pkey DO UPDATE SET LastChangedOnEP = EXCLUDED.LastChangedOnEP,
        AgentVersion = EXCLUDED.AgentVersion, AssessmentEnabled = EXCLUDED.AssessmentEnabled,
        ServiceRunning = EXCLUDED.ServiceRunning, WUAVersion = EXCLUDED.WUAVersion,
        WUARequiredVersion = EXCLUDED.WUARequiredVersion, WUAStatus = EXCLUDED.WUAStatus,
        LastUpdated = now() AT TIME ZONE 'utc';
END
$$;

-- Encryption: the agent's state (Evtenia.Management EncryptionState), its volumes and its user-machine assignments (XML).
CREATE TABLE IF NOT EXISTS dbo.StatusEncryption (
    ComputerID         integer PRIMARY KEY REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    SoftwareVersion    varchar(128),
    "Timestamp"        timestamp,
    AgentVersion       varchar(128),
    Ready              boolean,
    POAEnabled         boolean,
    HardwareEncryption boolean,
    WOLEnabled         boolean,
    EncryptionState    integer,
    EncryptedVolumes   varchar(1024),
    UnencryptedVolumes varchar(1024),
    UMAs               text,
    LastUpdated        timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- dbo.StatusEncryptionUpdate @RmsAddress, @SoftwareVersion, @Timestamp, @AgentVersion, @Ready, @POAEnabled,
-- @HardwareEncryption, @WOLEnabled, @EncryptionState, @EncryptedVolumes, @UnencryptedVolumes, @UMAs
CREATE OR REPLACE FUNCTION dbo.StatusEncryptionUpdate(
    rmsaddress         varchar,
    softwareversion    varchar   DEFAULT NULL,
    "timestamp"        timestamp DEFAULT NULL,
    agentversion       varchar   DEFAULT '',
    ready              boolean   DEFAULT false,
    poaenabled         boolean   DEFAULT false,
    hardwareencryption boolean   DEFAULT false,
    wolenabled         boolean   DEFAULT false,
    encryptionstate    integer   DEFAULT 0,
    encryptedvolumes   varchar   DEFAULT NULL,
    unencryptedvolumes varchar   DEFAULT NULL,
    umas               text      DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.StatusEncryption (ComputerID, SoftwareVersion, "Timestamp", AgentVersion, Ready, POAEnabled,
        HardwareEncryption, WOLEnabled, EncryptionState, EncryptedVolumes, UnencryptedVolumes, UMAs)
    VALUES (dbo.ComputerIdByRmsAddress($1), $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12)
    ON CONFLICT ON CONSTRAINT statusencryption_pkey DO UPDATE SET SoftwareVersion = EXCLUDED.SoftwareVersion,
        "Timestamp" = EXCLUDED."Timestamp", AgentVersion = EXCLUDED.AgentVersion, Ready = EXCLUDED.Ready,
        POAEnabled = EXCLUDED.POAEnabled, HardwareEncryption = EXCLUDED.HardwareEncryption,
        WOLEnabled = EXCLUDED.WOLEnabled, EncryptionState = EXCLUDED.EncryptionState,
        EncryptedVolumes = EXCLUDED.EncryptedVolumes, UnencryptedVolumes = EXCLUDED.UnencryptedVolumes,
        UMAs = EXCLUDED.UMAs, LastUpdated = now() AT TIME ZONE 'utc'
$$;

-- Encryption events (the agent's entity events): Name is the event's id, MessageId its message code, Level Evtenia.Management
-- EncryptionEventMessageLevel.
CREATE TABLE IF NOT EXISTS dbo.EncryptionEvent (
    ID         serial PRIMARY KEY,
    ComputerID integer NOT NULL REFERENCES dbo.ComputerHost (ID) ON DELETE CASCADE,
    EventTime  timestamp NOT NULL,
    Name       varchar(128),
    UserName   varchar(256),
    MessageId  varchar(128),
    Level      integer,
    Message    text
);
CREATE INDEX IF NOT EXISTS encryptionevent_eventtime ON dbo.EncryptionEvent (EventTime);

-- dbo.EncryptionEventAdd @RmsAddress, @EventTime, @Name, @UserName, @MessageId, @Level, @Message
CREATE OR REPLACE FUNCTION dbo.EncryptionEventAdd(
    rmsaddress varchar,
    eventtime  timestamp,
    name       varchar DEFAULT NULL,
    username   varchar DEFAULT NULL,
    messageid  varchar DEFAULT NULL,
    level      integer DEFAULT 0,
    message    text    DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.EncryptionEvent (ComputerID, EventTime, Name, UserName, MessageId, Level, Message)
    VALUES (dbo.ComputerIdByRmsAddress($1), $2, $3, $4, $5, $6, $7)
$$;

-- Key-backup sessions between the server and an endpoint, one per session GUID, in a state of Evtenia.Management
-- KeyBackupSessionState: 5 RequestSent (the server asked for the backup), 1 BackupReceived, 2 AcknowledgeSent,
-- 4 Completed, 3 Failed. KeyBackupData is the endpoint's key backup.
CREATE TABLE IF NOT EXISTS dbo.EncryptionKeyBackupSession (
    ID                   serial PRIMARY KEY,
    SessionGUID          varchar(38) NOT NULL CONSTRAINT encryptionkeybackupsession_guid_unique UNIQUE,
    MessageSystemAddress varchar(256) NOT NULL,
    State                integer NOT NULL,
    KeyBackupData        text,
    Created              timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
    LastUpdated          timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);
CREATE INDEX IF NOT EXISTS encryptionkeybackupsession_address ON dbo.EncryptionKeyBackupSession (MessageSystemAddress);

-- The messages of each session (Evtenia.Management KeyBackupMessageType) with the time the sender gave them.
CREATE TABLE IF NOT EXISTS dbo.EncryptionKeyBackupMessage (
    ID          serial PRIMARY KEY,
    SessionID   integer NOT NULL REFERENCES dbo.EncryptionKeyBackupSession (ID) ON DELETE CASCADE,
    MessageType integer NOT NULL,
    "Timestamp" timestamp NOT NULL
);

-- dbo.EncryptionKeyBackupSessionSave @SessionGUID, @MessageSystemAddress, @State, @KeyBackupData, @SessionID OUTPUT:
-- moves the endpoint's session to State (keeping its backup unless new data comes) and gives its key. A session that
-- does not exist yet is opened only by a request sent (5) or a failure (3); for any other state SessionID is -1
-- (e.g. a backup or completion the server never asked for).
CREATE OR REPLACE FUNCTION dbo.EncryptionKeyBackupSessionSave(
    sessionguid          varchar,
    messagesystemaddress varchar,
    state                integer,
    keybackupdata        text DEFAULT '',
    OUT sessionid        integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.EncryptionKeyBackupSession s
       SET State = $3, KeyBackupData = coalesce(nullif($4, ''), s.KeyBackupData), LastUpdated = now() AT TIME ZONE 'utc'
     WHERE s.SessionGUID = $1 AND s.MessageSystemAddress = $2
    RETURNING s.ID INTO sessionid;
    IF NOT FOUND THEN
        IF $3 IN (3, 5) AND NOT EXISTS (SELECT 1 FROM dbo.EncryptionKeyBackupSession s WHERE s.SessionGUID = $1) THEN
            INSERT INTO dbo.EncryptionKeyBackupSession (SessionGUID, MessageSystemAddress, State, KeyBackupData)
            VALUES ($1, $2, $3, nullif($4, '')) RETURNING ID INTO sessionid;
        ELSE
            sessionid := -1;
        END IF;
    END IF;
END
$$;

-- dbo.EncryptionKeyBackupMessageAdd @SessionID, @MessageType, @Timestamp
CREATE OR REPLACE FUNCTION dbo.EncryptionKeyBackupMessageAdd(sessionid integer, messagetype integer, "timestamp" timestamp)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.EncryptionKeyBackupMessage (SessionID, MessageType, "Timestamp") VALUES ($1, $2, $3)
$$;

-- dbo.EncryptionKeyBackupSessionsGetByState @State: for each endpoint whose latest session is in that state, that
-- session's MessageSystemAddress and SessionGUID, and in Total (int) the number of the endpoint's sessions in that
-- state since its last completed one (for Failed: the sessions that failed one after another).
CREATE OR REPLACE FUNCTION dbo.EncryptionKeyBackupSessionsGetByState(state integer)
RETURNS TABLE (MessageSystemAddress varchar, SessionGUID varchar, Total integer) LANGUAGE sql STABLE AS $$
    SELECT latest.MessageSystemAddress, latest.SessionGUID,
           (SELECT count(*) FROM dbo.EncryptionKeyBackupSession f
             WHERE f.MessageSystemAddress = latest.MessageSystemAddress AND f.State = $1
               AND f.ID > coalesce((SELECT max(c.ID) FROM dbo.EncryptionKeyBackupSession c
                                     WHERE c.MessageSystemAddress = latest.MessageSystemAddress AND c.State = 4), 0))::integer
      FROM (SELECT DISTINCT ON (s.MessageSystemAddress) s.*
              FROM dbo.EncryptionKeyBackupSession s
             ORDER BY s.MessageSystemAddress, s.ID DESC) latest
     WHERE latest.State = $1
$$;

-- dbo.EncryptionKeyBackupSessionsAutoComplete: completes (4) the sessions whose backup is saved and acknowledged (2),
-- and returns their MessageSystemAddress and SessionGUID.
CREATE OR REPLACE FUNCTION dbo.EncryptionKeyBackupSessionsAutoComplete()
RETURNS TABLE (MessageSystemAddress varchar, SessionGUID varchar) LANGUAGE sql AS $$
    UPDATE dbo.EncryptionKeyBackupSession s SET State = 4, LastUpdated = now() AT TIME ZONE 'utc'
     WHERE s.State = 2
    RETURNING s.MessageSystemAddress, s.SessionGUID
$$;

-- dbo.EncryptionKeyBackupSessionsAutoFail @LastSessionUpdated: fails (3) the sessions still waiting for the endpoint's
-- backup (5) that have not changed since that time, and returns their MessageSystemAddress and SessionGUID.
CREATE OR REPLACE FUNCTION dbo.EncryptionKeyBackupSessionsAutoFail(lastsessionupdated timestamp)
RETURNS TABLE (MessageSystemAddress varchar, SessionGUID varchar) LANGUAGE sql AS $$
    UPDATE dbo.EncryptionKeyBackupSession s SET State = 3, LastUpdated = now() AT TIME ZONE 'utc'
     WHERE s.State = 5 AND s.LastUpdated < $1
    RETURNING s.MessageSystemAddress, s.SessionGUID
$$;

-- dbo.EncryptionErrorAdd @MessageSystemAddress, @AlertTime, @UserName, @EntityInfo, @Number, @MessageCode,
-- @Insert1..@Insert5: raises the key-backup error Number against the endpoint's computer (dbo.Error, source
-- "Encryption"), or refreshes it while it is still outstanding. Status 22 for an unknown address. The inserts come as
-- "name=value" (or empty) and are stored as the notifications' ErrorRepository reads them: the message group in Insert1
-- and the inserts as a serialised StringDictionary in Insert5.
CREATE OR REPLACE FUNCTION dbo.EncryptionErrorAdd(
    messagesystemaddress varchar,
    alerttime            timestamp,
    username             varchar DEFAULT NULL,
    entityinfo           varchar DEFAULT NULL,
    number               integer DEFAULT 0,
    messagecode          varchar DEFAULT NULL,
    insert1              varchar DEFAULT NULL,
    insert2              varchar DEFAULT NULL,
    insert3              varchar DEFAULT NULL,
    insert4              varchar DEFAULT NULL,
    insert5              varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    computer integer := dbo.ComputerIdByRmsAddress($1);
    inserts  varchar := (SELECT xmlelement(name "serialisedDictionary",
                                    xmlattributes('http://www.evtenia.com/msys/internal/SerialisedDictionary.xsd' AS xmlns),
                                    xmlagg(xmlelement(name entry, xmlattributes(split_part(i, '=', 1) AS key,
                                                                                substr(i, strpos(i, '=') + 1) AS value))))
                           FROM unnest(ARRAY[$7, $8, $9, $10, $11]) i WHERE i <> '');
BEGIN
    UPDATE dbo.Error e SET AlertTime = $2, UserName = $3, EntityInfo = $4, MessageCode = $6, Insert1 = 'Encryption',
           Insert2 = NULL, Insert3 = NULL, Insert4 = NULL, Insert5 = inserts
     WHERE e.ComputerID = computer AND e.Source = 'Encryption' AND e.Number = $5 AND e.Outstanding;
    IF NOT FOUND THEN
        INSERT INTO dbo.Error (AlertTime, ComputerID, EntityInfo, Insert1, Insert5, MessageCode, Number, Outstanding,
            Source, UserName)
        VALUES ($2, computer, $4, 'Encryption', inserts, $6, $5, true, 'Encryption', $3);
    END IF;
END
$$;

-- dbo.EncryptionErrorClear @MessageSystemAddress, @ErrorCodeList ("a,b,"): the endpoint's outstanding key-backup
-- errors with those numbers are no longer outstanding. Status 22 for an unknown address.
CREATE OR REPLACE FUNCTION dbo.EncryptionErrorClear(messagesystemaddress varchar, errorcodelist varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.Error e SET Outstanding = false
     WHERE e.ComputerID = dbo.ComputerIdByRmsAddress($1) AND e.Source = 'Encryption' AND e.Outstanding
       AND e.Number = ANY (SELECT code::integer FROM unnest(string_to_array($2, ',')) code WHERE code <> '')
$$;
