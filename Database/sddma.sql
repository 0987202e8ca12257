-- The update manager (Evtenia.Management.Data.Sddma, and Evtenia.Management.Data's ComputerBasedPolicy that Evtenia.Management.Services.Sddma keeps the server policies in): tables
-- and one function (schema dbo) per stored procedure that Evtenia.Management.Data.Sddma and Evtenia.Management.Data call for them. CRUD follows data.sql's
-- conventions (the new key in output ID; status 22 for a key that names no row). A server is the computer of its RMS
-- address (dbo.ComputerHost, messages.sql), whose name it reports. Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Policies of one computer (Evtenia.Management.Data ComputerBasedPolicyDataDefinition): the update manager's upstream (9), downstream
-- (10), general (11), subscription (12) and schedule (13) policies, named after the server's identity tag.
CREATE TABLE IF NOT EXISTS dbo.ComputerBasedPolicy (
    ID            serial PRIMARY KEY,
    ComputerID    integer,
    Type          integer NOT NULL,
    Name          varchar(128),
    CorrelationID varchar(128),
    PolicyXML     text,
    IdentityTag   varchar(128)
);

-- dbo.ComputerBasedPolicyAdd @ComputerID, @Type, @Name, @CorrelationID, @PolicyXML, @IdentityTag, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyAdd(
    computerid    integer DEFAULT NULL,
    type          integer DEFAULT NULL,
    name          varchar DEFAULT NULL,
    correlationid varchar DEFAULT NULL,
    policyxml     text    DEFAULT NULL,
    identitytag   varchar DEFAULT NULL,
    OUT id        integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.ComputerBasedPolicy (ComputerID, Type, Name, CorrelationID, PolicyXML, IdentityTag)
    VALUES ($1, $2, $3, $4, $5, $6) RETURNING ID
$$;

-- dbo.ComputerBasedPolicyGet @ID: the policy's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyGet(id integer)
RETURNS SETOF dbo.ComputerBasedPolicy LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.ComputerBasedPolicy p WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'computer-based policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ComputerBasedPolicyUpdate @ID, @ComputerID, @Type, @Name, @CorrelationID, @PolicyXML, @IdentityTag
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyUpdate(
    id            integer,
    computerid    integer DEFAULT NULL,
    type          integer DEFAULT NULL,
    name          varchar DEFAULT NULL,
    correlationid varchar DEFAULT NULL,
    policyxml     text    DEFAULT NULL,
    identitytag   varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.ComputerBasedPolicy p SET ComputerID = $2, Type = $3, Name = $4, CorrelationID = $5, PolicyXML = $6,
        IdentityTag = $7 WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'computer-based policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ComputerBasedPolicyDelete @ID
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.ComputerBasedPolicy p WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'computer-based policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ComputerBasedPolicyByTypeAndNameGet @Type, @Name: the policies of that type and name (the caller wants one).
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyByTypeAndNameGet(type integer, name varchar)
RETURNS SETOF dbo.ComputerBasedPolicy LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ComputerBasedPolicy p WHERE p.Type = $1 AND p.Name = $2 ORDER BY p.ID
$$;

-- dbo.ComputerBasedPolicyByIdentityTagGet @IdentityTag: the policies with that identity tag (the first is used).
CREATE OR REPLACE FUNCTION dbo.ComputerBasedPolicyByIdentityTagGet(identitytag varchar)
RETURNS SETOF dbo.ComputerBasedPolicy LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ComputerBasedPolicy p WHERE p.IdentityTag = $1 ORDER BY p.ID
$$;

-- Update manager servers (Evtenia.Management.Data.Sddma SddmServerDataDefinition), one per RMS address; the status XML is the last status.
CREATE TABLE IF NOT EXISTS dbo.SDDMServer (
    ID                  serial PRIMARY KEY,
    RmsAddress          varchar(256) NOT NULL CONSTRAINT sddmserver_rmsaddress_unique UNIQUE,
    ComputerID          integer NOT NULL,
    IdentityTag         varchar(128),
    ConfigurationStatus integer,
    StatusRefreshedAt   timestamp,
    LastBinaryUpdate    timestamp,
    LastDataUpdate      timestamp,
    LastName            varchar(128),
    SDDMVersion         varchar(128),
    StatusXML           text,
    MigrationData       text,
    MigrationReport     text,
    MigrationStatus     integer,
    MigrationResult     integer,
    ActivityIndicator   integer NOT NULL DEFAULT 0
);

-- The 16 columns that Evtenia.Management.Data.Sddma's ServerDto reads: the server with its computer's name.
CREATE OR REPLACE VIEW dbo.SDDMServerView AS
    SELECT s.ID, s.RmsAddress, s.ComputerID, c.Name AS ComputerName, s.IdentityTag, s.ConfigurationStatus,
           s.StatusRefreshedAt, s.LastBinaryUpdate, s.LastDataUpdate, s.LastName, s.SDDMVersion, s.StatusXML,
           s.MigrationData, s.MigrationReport, s.MigrationStatus, s.MigrationResult
    FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID;

-- dbo.SDDMStatusSet: Evtenia.Management.Data.Sddma's insert and update of a server (all 16 columns; @ID, @ComputerID, @ComputerName and
-- @LastName come back). A server takes the computer of its RMS address (an address with no computer fails), and its
-- name as the last name when it has none.
CREATE OR REPLACE FUNCTION dbo.SDDMStatusSet(
    INOUT id                  integer   DEFAULT NULL,
    rmsaddress                varchar   DEFAULT NULL,
    INOUT computerid          integer   DEFAULT NULL,
    INOUT computername        varchar   DEFAULT NULL,
    identitytag               varchar   DEFAULT NULL,
    configurationstatus       integer   DEFAULT NULL,
    statusrefreshedat         timestamp DEFAULT NULL,
    lastbinaryupdate          timestamp DEFAULT NULL,
    lastdataupdate            timestamp DEFAULT NULL,
    INOUT lastname            varchar   DEFAULT NULL,
    sddmversion               varchar   DEFAULT NULL,
    statusxml                 text      DEFAULT NULL,
    migrationdata             text      DEFAULT NULL,
    migrationreport           text      DEFAULT NULL,
    migrationstatus           integer   DEFAULT NULL,
    migrationresult           integer   DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE
    computer integer;
BEGIN
    SELECT c.ID INTO computer FROM dbo.ComputerHost c WHERE c.RmsAddress = $2;
    IF computer IS NULL THEN
        RAISE EXCEPTION 'no computer has the RMS address %', $2;
    END IF;
    IF $1 IS NULL THEN
        INSERT INTO dbo.SDDMServer (RmsAddress, ComputerID, IdentityTag, ConfigurationStatus, StatusRefreshedAt,
            LastBinaryUpdate, LastDataUpdate, LastName, SDDMVersion, StatusXML, MigrationData, MigrationReport,
            MigrationStatus, MigrationResult)
        VALUES ($2, computer, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16) RETURNING SDDMServer.ID INTO id;
    ELSE
        UPDATE dbo.SDDMServer s SET RmsAddress = $2, ComputerID = computer, IdentityTag = $5,
            ConfigurationStatus = $6, StatusRefreshedAt = $7, LastBinaryUpdate = $8, LastDataUpdate = $9,
            LastName = $10, SDDMVersion = $11, StatusXML = $12, MigrationData = $13, MigrationReport = $14,
            MigrationStatus = $15, MigrationResult = $16
        WHERE s.ID = $1;
        IF NOT FOUND THEN
            RAISE EXCEPTION 'update manager server % not found', $1 USING ERRCODE = 'R0022';
        END IF;
    END IF;
    computerid := computer;
    SELECT c.Name INTO computername FROM dbo.ComputerHost c WHERE c.ID = computer;
    -- A new server (no last name yet) takes its computer's name as its last name.
    IF coalesce($10, '') = '' THEN
        lastname := computername;
        UPDATE dbo.SDDMServer s SET LastName = computername WHERE s.ID = sddmstatusset.id;
    END IF;
END
$$;

-- dbo.SDDMServerGetByID @ID: the server's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SDDMServerGetByID(id integer)
RETURNS SETOF dbo.SDDMServerView LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMServerView s WHERE s.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'update manager server % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMServerDeleteById @ID
CREATE OR REPLACE FUNCTION dbo.SDDMServerDeleteById(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.SDDMServer s WHERE s.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'update manager server % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMServerGetAll @SubestateID: every server (servers are not divided by sub-estate here).
CREATE OR REPLACE FUNCTION dbo.SDDMServerGetAll(subestateid integer DEFAULT NULL)
RETURNS SETOF dbo.SDDMServerView LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.SDDMServerView s ORDER BY s.ID
$$;

-- dbo.SDDMServerGetByName @Name: the server of that computer name; status 22 when none.
CREATE OR REPLACE FUNCTION dbo.SDDMServerGetByName(name varchar)
RETURNS SETOF dbo.SDDMServerView LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMServerView s WHERE s.ComputerName = $1 ORDER BY s.ID LIMIT 1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no update manager server on %', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMServerGetByEndpointAddress @MessageSystemAddress: the server of that RMS address; status 22 when none.
CREATE OR REPLACE FUNCTION dbo.SDDMServerGetByEndpointAddress(messagesystemaddress varchar)
RETURNS SETOF dbo.SDDMServerView LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMServerView s WHERE s.RmsAddress = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no update manager server at %', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMServerGetByIdentityTag @IdentityTag: the server with that identity tag; status 22 when none.
CREATE OR REPLACE FUNCTION dbo.SDDMServerGetByIdentityTag(identitytag varchar)
RETURNS SETOF dbo.SDDMServerView LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMServerView s WHERE s.IdentityTag = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no update manager server %', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMServerActivityIndicatorValueSet @RmsAddress, @ActivityIndicatorValue
CREATE OR REPLACE FUNCTION dbo.SDDMServerActivityIndicatorValueSet(rmsaddress varchar, activityindicatorvalue integer)
RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.SDDMServer s SET ActivityIndicator = $2 WHERE s.RmsAddress = $1
$$;

-- dbo.SDDMServerActivityIndicatorValuesGet @IDList ("1,2,"): ID and ActivityIndicator of those servers.
CREATE OR REPLACE FUNCTION dbo.SDDMServerActivityIndicatorValuesGet(idlist varchar)
RETURNS TABLE (ID integer, ActivityIndicator integer) LANGUAGE sql STABLE AS $$
    SELECT s.ID, s.ActivityIndicator FROM dbo.SDDMServer s
    WHERE s.ID::text = ANY (string_to_array(trim(trailing ',' from $1), ','))
$$;

-- Update locations (Evtenia.Management.Data.Sddma SddmLocationDataDefinition). ProtocolType and LocationType are Evtenia.Management.Sddma's LocationProtocol and
-- LocationType; a location a server publishes to (its downstream target) carries the server's identity tag.
CREATE TABLE IF NOT EXISTS dbo.SDDMLocation (
    ID                   serial PRIMARY KEY,
    Address              varchar(128) NOT NULL,
    ProtocolType         integer,
    Name                 varchar(128),
    Description          varchar(128),
    LocationType         integer,
    PublisherIdentityTag text
);

-- dbo.SDDMLocationInsert @Address, @ProtocolType, @Name, @Description, @LocationType, @PublisherIdentityTag, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.SDDMLocationInsert(
    address              varchar,
    protocoltype         integer DEFAULT NULL,
    name                 varchar DEFAULT NULL,
    description          varchar DEFAULT NULL,
    locationtype         integer DEFAULT NULL,
    publisheridentitytag text    DEFAULT NULL,
    OUT id               integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.SDDMLocation (Address, ProtocolType, Name, Description, LocationType, PublisherIdentityTag)
    VALUES ($1, $2, $3, $4, $5, $6) RETURNING ID
$$;

-- dbo.SDDMLocationGetById @ID: the location's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SDDMLocationGetById(id integer)
RETURNS SETOF dbo.SDDMLocation LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMLocation l WHERE l.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'location % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMLocationUpdate @ID, @Address, @ProtocolType, @Name, @Description, @LocationType, @PublisherIdentityTag
CREATE OR REPLACE FUNCTION dbo.SDDMLocationUpdate(
    id                   integer,
    address              varchar,
    protocoltype         integer DEFAULT NULL,
    name                 varchar DEFAULT NULL,
    description          varchar DEFAULT NULL,
    locationtype         integer DEFAULT NULL,
    publisheridentitytag text    DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.SDDMLocation l SET Address = $2, ProtocolType = $3, Name = $4, Description = $5, LocationType = $6,
        PublisherIdentityTag = $7 WHERE l.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'location % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMLocationDeleteById @ID
CREATE OR REPLACE FUNCTION dbo.SDDMLocationDeleteById(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.SDDMLocation l WHERE l.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'location % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMLocationListDataGetAll: every location.
CREATE OR REPLACE FUNCTION dbo.SDDMLocationListDataGetAll()
RETURNS SETOF dbo.SDDMLocation LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.SDDMLocation l ORDER BY l.ID
$$;

-- dbo.SDDMLocationGetByAddress @Address: the location of that address (addresses compare without case); status 22
-- when there is none (Evtenia.Management.Services.Sddma's LocationPersister then inserts, its LocationRepository reports a GeneralException).
CREATE OR REPLACE FUNCTION dbo.SDDMLocationGetByAddress(address varchar)
RETURNS SETOF dbo.SDDMLocation LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SDDMLocation l WHERE lower(l.Address) = lower($1) ORDER BY l.ID LIMIT 1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no location at %', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMLocationGetByOwnership @Owned (1: published by a server, 0: by none), @IncludeLocal (1: shares and local
-- directories, 0: shares only).
CREATE OR REPLACE FUNCTION dbo.SDDMLocationGetByOwnership(owned integer, includelocal integer)
RETURNS SETOF dbo.SDDMLocation LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.SDDMLocation l
    WHERE (coalesce(l.PublisherIdentityTag, '') <> '') = ($1 = 1)
      AND (l.ProtocolType = 1 OR ($2 = 1 AND l.ProtocolType = 4))
    ORDER BY l.ID
$$;

-- dbo.SDDMLocationGetByPublisherIdentityTag @PublisherIdentityTag: the locations that server publishes to.
CREATE OR REPLACE FUNCTION dbo.SDDMLocationGetByPublisherIdentityTag(publisheridentitytag varchar)
RETURNS SETOF dbo.SDDMLocation LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.SDDMLocation l WHERE l.PublisherIdentityTag = $1 ORDER BY l.ID
$$;

-- Currency data reported by the authoritative update manager (Evtenia.Management.Data.Sddma SddmPackageDataDefinition), per computer.
CREATE TABLE IF NOT EXISTS dbo.SddmPackage (
    ID               serial PRIMARY KEY,
    ComputerID       integer,
    EngineVersion    varchar(128),
    IDEChecksum      varchar(32),
    NotificationTime timestamp,
    ProductID        varchar(38),
    SAVVersion       varchar(128),
    VirusDataVersion varchar(128),
    Expired          boolean NOT NULL DEFAULT false
);

-- dbo.SDDMPackageAdd @ComputerID, @EngineVersion, @IDEChecksum, @NotificationTime, @ProductID, @SAVVersion,
-- @VirusDataVersion, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.SDDMPackageAdd(
    computerid       integer   DEFAULT NULL,
    engineversion    varchar   DEFAULT NULL,
    idechecksum      varchar   DEFAULT NULL,
    notificationtime timestamp DEFAULT NULL,
    productid        varchar   DEFAULT NULL,
    savversion       varchar   DEFAULT NULL,
    virusdataversion varchar   DEFAULT NULL,
    OUT id           integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.SddmPackage (ComputerID, EngineVersion, IDEChecksum, NotificationTime, ProductID, SAVVersion,
        VirusDataVersion) VALUES ($1, $2, $3, $4, $5, $6, $7) RETURNING ID
$$;

-- The 8 columns that Evtenia.Management.Data.Sddma's SddmPackageDto reads.
CREATE OR REPLACE VIEW dbo.SddmPackageView AS
    SELECT p.ID, p.ComputerID, p.EngineVersion, p.IDEChecksum, p.NotificationTime, p.ProductID, p.SAVVersion,
           p.VirusDataVersion
    FROM dbo.SddmPackage p;

-- dbo.SDDMPackageGet @ID: the package's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SDDMPackageGet(id integer)
RETURNS SETOF dbo.SddmPackageView LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SddmPackageView p WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'package % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMPackageUpdate @ID and the columns of dbo.SDDMPackageAdd
CREATE OR REPLACE FUNCTION dbo.SDDMPackageUpdate(
    id               integer,
    computerid       integer   DEFAULT NULL,
    engineversion    varchar   DEFAULT NULL,
    idechecksum      varchar   DEFAULT NULL,
    notificationtime timestamp DEFAULT NULL,
    productid        varchar   DEFAULT NULL,
    savversion       varchar   DEFAULT NULL,
    virusdataversion varchar   DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.SddmPackage p SET ComputerID = $2, EngineVersion = $3, IDEChecksum = $4, NotificationTime = $5,
        ProductID = $6, SAVVersion = $7, VirusDataVersion = $8 WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'package % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMPackageDelete @ID
CREATE OR REPLACE FUNCTION dbo.SDDMPackageDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.SddmPackage p WHERE p.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'package % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SDDMPackagesExpire @ComputerID, @ExpiryTime: that computer's packages notified before the expiry time expire.
CREATE OR REPLACE FUNCTION dbo.SDDMPackagesExpire(computerid integer, expirytime timestamp)
RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.SddmPackage p SET Expired = true WHERE p.ComputerID = $1 AND p.NotificationTime < $2
$$;

-- The address of a policy's first source (upstream policy XML, as Evtenia.Management.Services.Sddma stores it: a byte order mark and a UTF-16
-- declaration, which are dropped, then the policy; its sourceSite of the lowest searchOrder).
CREATE OR REPLACE FUNCTION dbo.SDDMPrimarySourceAddress(policyxml text)
RETURNS varchar LANGUAGE sql IMMUTABLE AS $$
    SELECT (xpath('/*/*/@uri', site))[1]::text
    FROM unnest(xpath('//*[local-name()="sourceSite"]',
                      coalesce(nullif(regexp_replace(coalesce($1, ''), '^[\s\uFEFF]*(<\?xml[^>]*\?>)?', ''), ''), '<none/>')::xml)) AS site
    ORDER BY (xpath('/*/@searchOrder', site))[1]::text::integer NULLS LAST
    LIMIT 1
$$;

-- dbo.SDDMUpdateHierarchyGet: the update hierarchy (updatehierarchydata.xsd) from the servers' upstream policies
-- and the locations they publish to: a server updating from a location that another server publishes to is a link,
-- from any other location a root, with no source an orphan; a published location that no server updates from is a
-- leaf, and a location nobody publishes or updates from is unused.
CREATE OR REPLACE FUNCTION dbo.SDDMUpdateHierarchyGet()
RETURNS TABLE (UpdateHierarchyData text) LANGUAGE sql STABLE AS $$
    WITH consumers AS (
        SELECT s.IdentityTag AS consumer, c.Name AS consumerName,
               (SELECT dbo.SDDMPrimarySourceAddress(p.PolicyXML) FROM dbo.ComputerBasedPolicy p
                WHERE p.Type = 9 AND p.Name = s.IdentityTag ORDER BY p.ID LIMIT 1) AS address
        FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID),
    published AS (
        SELECT l.Address AS address, s.IdentityTag AS publisher, c.Name AS publisherName
        FROM dbo.SDDMLocation l JOIN dbo.SDDMServer s ON s.IdentityTag = l.PublisherIdentityTag
        JOIN dbo.ComputerHost c ON c.ID = s.ComputerID)
    SELECT xmlelement(name "UpdateHierarchyData",
               xmlattributes('http://www.evtenia.com/xml/msys/updatehierarchydata.xsd' AS xmlns),
               (SELECT xmlagg(xmlelement(name root, xmlattributes(k.consumer, k.consumerName AS "consumerName", k.address)))
                FROM consumers k WHERE k.address IS NOT NULL
                AND NOT EXISTS (SELECT 1 FROM published p WHERE lower(p.address) = lower(k.address))),
               (SELECT xmlagg(xmlelement(name orphan, xmlattributes(k.consumer, k.consumerName AS "consumerName")))
                FROM consumers k WHERE k.address IS NULL),
               (SELECT xmlagg(xmlelement(name link, xmlattributes(k.consumer, k.consumerName AS "consumerName",
                                         p.publisher, p.publisherName AS "publisherName", p.address)))
                FROM consumers k JOIN published p ON lower(p.address) = lower(k.address)),
               (SELECT xmlagg(xmlelement(name leaf, xmlattributes(p.publisher, p.publisherName AS "publisherName", p.address)))
                FROM published p WHERE NOT EXISTS (SELECT 1 FROM consumers k WHERE lower(k.address) = lower(p.address))),
               (SELECT xmlagg(xmlelement(name location, xmlattributes(l.Address AS address)))
                FROM dbo.SDDMLocation l WHERE coalesce(l.PublisherIdentityTag, '') = ''
                AND NOT EXISTS (SELECT 1 FROM consumers k WHERE lower(k.address) = lower(l.Address)))
           )::text
$$;

-- dbo.SDDMServerSummaryDataGet @SubestateID: one "s" element per server (serversummarydata.xsd) for the server table.
CREATE OR REPLACE FUNCTION dbo.SDDMServerSummaryDataGet(subestateid integer DEFAULT NULL)
RETURNS TABLE (ServerSummaryData text) LANGUAGE sql STABLE AS $$
    SELECT xmlelement(name "ServerSummaryData",
               xmlattributes('http://www.evtenia.com/xml/msys/serversummarydata.xsd' AS xmlns),
               (SELECT xmlagg(xmlelement(name s, xmlattributes(
                           s.ID AS id, s.ComputerID AS "eId", s.IdentityTag AS tag, c.Name AS n, s.RmsAddress AS "eAdr",
                           coalesce(s.SDDMVersion, '') AS v,
                           to_char(coalesce(s.LastDataUpdate, '1900-01-01'), 'YYYY-MM-DD"T"HH24:MI:SS') AS chk,
                           to_char(coalesce(s.LastBinaryUpdate, '1900-01-01'), 'YYYY-MM-DD"T"HH24:MI:SS') AS upd,
                           coalesce(s.ConfigurationStatus, 0) AS conf, s.ActivityIndicator AS act,
                           coalesce(s.MigrationStatus, 0) AS "mSt", coalesce(s.MigrationResult, 0) AS "mRes"))
                       ORDER BY s.ID)
                FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID)
           )::text
$$;

-- dbo.SDDMEnsureAllServersHaveDefaults: every server gets its default target location when it is missing, the
-- share \\<computer name>\EvteniaUpdate named "Default", published by the server (Evtenia.Management.Sddma's
-- Location.CreateDefaultTargetLocation: UNC protocol 1, predefined type 2); its policies are made by Evtenia.Management.Services.Sddma when read.
CREATE OR REPLACE FUNCTION dbo.SDDMEnsureAllServersHaveDefaults()
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.SDDMLocation (Address, ProtocolType, Name, Description, LocationType, PublisherIdentityTag)
    SELECT '\\' || c.Name || '\EvteniaUpdate', 1, 'Default', '', 2, s.IdentityTag
    FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID
    WHERE NOT EXISTS (SELECT 1 FROM dbo.SDDMLocation l WHERE lower(l.Address) = lower('\\' || c.Name || '\EvteniaUpdate'))
$$;

-- The default computer subscription policy (policy.sql, type 17), which Evtenia.Management.Services.Sddma reads as the recommended subscription
-- (SubscriptionPolicyRepository.GetDefault, e.g. when a status is scanned for update errors): short tag REC, no
-- releases yet, in the policy envelope that Evtenia.Management.Services.Sddma's SubscriptionPolicyAssembler writes.
DO $$
DECLARE
    policy integer;
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.DefaultPolicy d WHERE d.PolicyType = 17) THEN
        INSERT INTO dbo.Policy (Type, Name, CorrelationID, PolicyXML, IdentityTag)
        VALUES (17, 'Recommended', '{4E1F2A6C-5B3D-4C7E-9A8F-1D2E3F4A5B6C}',
                '<policy xmlns="http://www.evtenia.com/msys/sddm/common.xsd" type="SubscriptionPolicy">'
                || '<SubscriptionPolicy xmlns="http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd" shortTag="REC"/></policy>',
                '{0A5E7C3B-2F14-4D8B-B6A9-3C1E5D7F9B20}')
        RETURNING ID INTO policy;
        INSERT INTO dbo.DefaultPolicy (PolicyType, PolicyID) VALUES (17, policy);
    END IF;
END
$$;
