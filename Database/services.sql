-- What the management services of Evtenia.Management.Services read and write besides policies (policy.sql): the dashboard's event thresholds
-- (Evtenia.Management.Data EventTypeConfiguration and DashboardDefaultEventThresholds), the errors (Evtenia.Management.Data Error) and events (Evtenia.Management.Data Event)
-- with the event viewer's queries, and the policy types the endpoints can take. One function (schema dbo) per stored
-- procedure; CRUD follows data.sql's conventions (the new key in output ID; status 22 for a key that names no row).
-- Values are parameters only. The tables Error, EventEntry and ComputerHost are in management.sql.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Default dashboard threshold of each event type (as Evtenia.Management EventType), the values a sub-estate starts with.
CREATE TABLE IF NOT EXISTS dbo.DashboardDefaultEventThresholds (
    ID        serial PRIMARY KEY,
    EventType integer NOT NULL UNIQUE,
    Threshold integer NOT NULL
);
INSERT INTO dbo.DashboardDefaultEventThresholds (EventType, Threshold)
VALUES (1, 10), (2, 10), (3, 10), (4, 10), (5, 10), (6, 10)
ON CONFLICT (EventType) DO NOTHING;

-- Dashboard threshold of each event type in each sub-estate.
CREATE TABLE IF NOT EXISTS dbo.EventTypeConfiguration (
    ID          serial PRIMARY KEY,
    SubestateID integer NOT NULL,
    EventType   integer NOT NULL,
    Threshold   integer NOT NULL,
    UNIQUE (SubestateID, EventType)
);

-- dbo.DashboardDefaultEventThresholdAdd @EventType, @Threshold, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdAdd(eventtype integer, threshold integer, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.DashboardDefaultEventThresholds (EventType, Threshold) VALUES ($1, $2) RETURNING ID
$$;

-- dbo.DashboardDefaultEventThresholdGet @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdGet(id integer)
RETURNS SETOF dbo.DashboardDefaultEventThresholds LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.DashboardDefaultEventThresholds t WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'default threshold % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardDefaultEventThresholdUpdate @ID, @EventType, @Threshold; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdUpdate(id integer, eventtype integer, threshold integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.DashboardDefaultEventThresholds t SET EventType = $2, Threshold = $3 WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'default threshold % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardDefaultEventThresholdDelete @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.DashboardDefaultEventThresholds t WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'default threshold % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardDefaultEventThresholdGetByEventType @EventType: the default of that event type.
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdGetByEventType(eventtype integer)
RETURNS SETOF dbo.DashboardDefaultEventThresholds LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.DashboardDefaultEventThresholds t WHERE t.EventType = $1
$$;

-- dbo.DashboardDefaultEventThresholdGetAll: every default, by event type.
CREATE OR REPLACE FUNCTION dbo.DashboardDefaultEventThresholdGetAll()
RETURNS SETOF dbo.DashboardDefaultEventThresholds LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.DashboardDefaultEventThresholds t ORDER BY t.EventType
$$;

-- dbo.DashboardConfigurationEventsAdd @SubestateID, @EventType, @Threshold, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.DashboardConfigurationEventsAdd(
    subestateid integer, eventtype integer, threshold integer, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.EventTypeConfiguration (SubestateID, EventType, Threshold) VALUES ($1, $2, $3) RETURNING ID
$$;

-- dbo.DashboardConfigurationEventsGet @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardConfigurationEventsGet(id integer)
RETURNS SETOF dbo.EventTypeConfiguration LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.EventTypeConfiguration c WHERE c.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event type configuration % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardConfigurationEventsUpdate @ID, @SubestateID, @EventType, @Threshold; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardConfigurationEventsUpdate(
    id integer, subestateid integer, eventtype integer, threshold integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.EventTypeConfiguration c SET SubestateID = $2, EventType = $3, Threshold = $4 WHERE c.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event type configuration % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardConfigurationEventsDelete @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DashboardConfigurationEventsDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.EventTypeConfiguration c WHERE c.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event type configuration % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DashboardConfigurationEventsGetAll @SubestateID: the sub-estate's thresholds, by event type. A sub-estate
-- that has none yet starts with a copy of the defaults.
CREATE OR REPLACE FUNCTION dbo.DashboardConfigurationEventsGetAll(subestateid integer)
RETURNS SETOF dbo.EventTypeConfiguration LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.EventTypeConfiguration c WHERE c.SubestateID = $1) THEN
        INSERT INTO dbo.EventTypeConfiguration (SubestateID, EventType, Threshold)
        SELECT $1, d.EventType, d.Threshold FROM dbo.DashboardDefaultEventThresholds d;
    END IF;
    RETURN QUERY SELECT * FROM dbo.EventTypeConfiguration c WHERE c.SubestateID = $1 ORDER BY c.EventType;
END
$$;

-- dbo.DashboardEventsDataGet @SubestateID: for each of the sub-estate's thresholds, how many endpoints have stored
-- more events of that type than the threshold.
CREATE OR REPLACE FUNCTION dbo.DashboardEventsDataGet(subestateid integer)
RETURNS TABLE (EventType integer, NumberOfEndpointsOver integer, Threshold integer) LANGUAGE sql AS $$
    SELECT c.EventType,
           (SELECT count(*)::integer FROM (
                SELECT e.ComputerID FROM dbo.EventEntry e WHERE e.EventType = c.EventType
                GROUP BY e.ComputerID HAVING count(*) > c.Threshold) o),
           c.Threshold
    FROM dbo.DashboardConfigurationEventsGetAll($1) c ORDER BY c.EventType
$$;

-- dbo.ErrorAdd: one parameter per column of Evtenia.Management.Data's ErrorDataDefinition, the new key in @ID OUTPUT.
CREATE OR REPLACE FUNCTION dbo.ErrorAdd(
    alerttime   timestamp,
    computerid  integer DEFAULT NULL,
    entityinfo  varchar DEFAULT NULL,
    insert1     varchar DEFAULT NULL,
    insert2     varchar DEFAULT NULL,
    insert3     varchar DEFAULT NULL,
    insert4     varchar DEFAULT NULL,
    insert5     varchar DEFAULT NULL,
    messagecode varchar DEFAULT NULL,
    number      integer DEFAULT NULL,
    outstanding boolean DEFAULT true,
    source      varchar DEFAULT NULL,
    username    varchar DEFAULT NULL,
    OUT id      integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.Error (AlertTime, ComputerID, EntityInfo, Insert1, Insert2, Insert3, Insert4, Insert5,
                           MessageCode, Number, Outstanding, Source, UserName)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, coalesce($11, true), $12, $13) RETURNING ID
$$;

-- dbo.ErrorGet @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ErrorGet(id integer)
RETURNS SETOF dbo.Error LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Error e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'error % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ErrorUpdate: @ID and one parameter per column; status 22 when there is no such error.
CREATE OR REPLACE FUNCTION dbo.ErrorUpdate(
    id          integer,
    alerttime   timestamp,
    computerid  integer DEFAULT NULL,
    entityinfo  varchar DEFAULT NULL,
    insert1     varchar DEFAULT NULL,
    insert2     varchar DEFAULT NULL,
    insert3     varchar DEFAULT NULL,
    insert4     varchar DEFAULT NULL,
    insert5     varchar DEFAULT NULL,
    messagecode varchar DEFAULT NULL,
    number      integer DEFAULT NULL,
    outstanding boolean DEFAULT true,
    source      varchar DEFAULT NULL,
    username    varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Error e SET AlertTime = $2, ComputerID = $3, EntityInfo = $4, Insert1 = $5, Insert2 = $6,
        Insert3 = $7, Insert4 = $8, Insert5 = $9, MessageCode = $10, Number = $11, Outstanding = coalesce($12, true),
        Source = $13, UserName = $14
    WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'error % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ErrorDelete @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ErrorDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.Error e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'error % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ErrorAcknowledgeAllForComputerAndSource @ComputerID, @Source, @EntityInfo: clears the computer's outstanding
-- errors from that source; an empty @EntityInfo means those with no entity info, else those with that entity info.
-- Sources and entity infos compare without regard to case.
CREATE OR REPLACE FUNCTION dbo.ErrorAcknowledgeAllForComputerAndSource(computerid integer, source varchar, entityinfo varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.Error e SET Outstanding = false
    WHERE e.ComputerID = $1 AND e.Outstanding AND lower(e.Source) = lower($2)
      AND lower(coalesce(e.EntityInfo, '')) = lower(coalesce($3, ''))
$$;

-- dbo.ErrorLatestForComputerIDListGet @ComputerIDList ("3,7,"), @Source: the outstanding errors of those computers
-- from that source (any case), each computer's latest first. Errors carry no severity, so the latest outstanding
-- error is the worst.
CREATE OR REPLACE FUNCTION dbo.ErrorLatestForComputerIDListGet(computeridlist varchar, source varchar)
RETURNS SETOF dbo.Error LANGUAGE sql STABLE AS $$
    SELECT e.* FROM dbo.Error e
    WHERE e.Outstanding AND lower(e.Source) = lower($2)
      AND e.ComputerID IN (SELECT s::integer FROM unnest(string_to_array($1, ',')) s WHERE s <> '')
    ORDER BY e.ComputerID, e.AlertTime DESC, e.ID DESC
$$;

-- dbo.EventGet @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.EventGet(id integer)
RETURNS SETOF dbo.EventEntry LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.EventEntry e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.EventUpdate: @ID and one parameter per column; status 22 when there is no such event.
CREATE OR REPLACE FUNCTION dbo.EventUpdate(
    id integer, eventtime timestamp, eventtype integer,
    action integer DEFAULT NULL, commandline varchar DEFAULT NULL, computerid integer DEFAULT NULL,
    desktop varchar DEFAULT NULL, destinationpath varchar DEFAULT NULL, destinationtype integer DEFAULT NULL,
    destinationvalue varchar DEFAULT NULL, devicedescription varchar DEFAULT NULL,
    deviceinstance varchar DEFAULT NULL, devicemodel varchar DEFAULT NULL, devicetypeid integer DEFAULT NULL,
    direction integer DEFAULT NULL, filechecksum varchar DEFAULT NULL, filename varchar DEFAULT NULL,
    filepath varchar DEFAULT NULL, fileversion varchar DEFAULT NULL, guid varchar DEFAULT NULL,
    localaddress varchar DEFAULT NULL, localport integer DEFAULT NULL, location varchar DEFAULT NULL,
    messageid varchar DEFAULT NULL, messageidsource varchar DEFAULT NULL, name varchar DEFAULT NULL,
    protocol integer DEFAULT NULL, remoteaddress varchar DEFAULT NULL, remoteport integer DEFAULT NULL,
    role varchar DEFAULT NULL, ruleguids text DEFAULT NULL, rulenames text DEFAULT NULL,
    scantype integer DEFAULT NULL, session varchar DEFAULT NULL, sourcepath varchar DEFAULT NULL,
    subtype integer DEFAULT NULL, target varchar DEFAULT NULL, targettype integer DEFAULT NULL,
    truefiletype varchar DEFAULT NULL, filesize bigint DEFAULT NULL, username varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.EventEntry e SET EventTime = $2, EventType = $3, Action = $4, CommandLine = $5, ComputerID = $6,
        Desktop = $7, DestinationPath = $8, DestinationType = $9, DestinationValue = $10, DeviceDescription = $11,
        DeviceInstance = $12, DeviceModel = $13, DeviceTypeID = $14, Direction = $15, FileChecksum = $16,
        FileName = $17, FilePath = $18, FileVersion = $19, GUID = $20, LocalAddress = $21, LocalPort = $22,
        Location = $23, MessageId = $24, MessageIdSource = $25, Name = $26, Protocol = $27, RemoteAddress = $28,
        RemotePort = $29, Role = $30, RuleGUIDs = $31, RuleNames = $32, ScanType = $33, Session = $34,
        SourcePath = $35, SubType = $36, Target = $37, TargetType = $38, TrueFileType = $39, FileSize = $40,
        UserName = $41
    WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.EventDelete @ID; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.EventDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.EventEntry e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'event % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- The event viewer. Its text filters are LIKE patterns with '/' as the escape character (Evtenia.Management.Services EventViewer turns
-- '*' and '?' into '%' and '_'); an empty pattern matches everything, and matching ignores case. An event whose
-- computer is no longer stored counts as deleted and is listed only when @IncludeDeleted is set. @SortColumn is the
-- value of Evtenia.Management.Services's EventField: User (2), Computer (3), Name (13), FileName (15) or Subtype (16) sort by that field,
-- anything else by date; the newest come first within the same sort value. The sub-estate is taken but not
-- applied: this schema does not store which computers belong to which sub-estate. In these SQL functions a name that
-- is both a column in scope and a parameter means the column, so such parameters are qualified by the function's name.
CREATE OR REPLACE FUNCTION dbo.EventViewerMatches(value varchar, pattern varchar) RETURNS boolean
LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(pattern, '') = '' OR coalesce(value, '') ILIKE pattern ESCAPE '/'
$$;

-- The events of one type between two times, with their computer's name and whether it is deleted, in the order
-- that a sort column asks for.
CREATE OR REPLACE FUNCTION dbo.EventViewerEvents(eventtype integer, starttime timestamp, endtime timestamp,
    includedeleted boolean, sortcolumn integer)
RETURNS TABLE (ID integer, Event dbo.EventEntry, ComputerName varchar, Deleted boolean, SortValue varchar)
LANGUAGE sql STABLE AS $$
    SELECT e.ID, e, c.Name, c.ID IS NULL,
           CASE sortcolumn WHEN 2 THEN e.UserName WHEN 3 THEN c.Name WHEN 13 THEN e.Name
                           WHEN 15 THEN e.FileName WHEN 16 THEN lpad(e.SubType::text, 11, '0') END
    FROM dbo.EventEntry e LEFT JOIN dbo.ComputerHost c ON c.ID = e.ComputerID
    WHERE e.EventType = EventViewerEvents.eventtype
      AND e.EventTime BETWEEN coalesce(starttime, '-infinity') AND coalesce(endtime, 'infinity')
      AND (coalesce(includedeleted, false) OR c.ID IS NOT NULL)
$$;

-- dbo.EventViewer_DataControl_Filter: the ids of the data-control events (type 1) that the filter lets through.
CREATE OR REPLACE FUNCTION dbo.EventViewer_DataControl_Filter(subestateid integer, starttime timestamp,
    endtime timestamp, username varchar, computername varchar, ruleguid varchar, filetype varchar, filename varchar,
    sortcolumn integer, includedeleted boolean)
RETURNS TABLE (ID integer) LANGUAGE sql STABLE AS $$
    SELECT v.ID FROM dbo.EventViewerEvents(1, starttime, endtime, includedeleted, sortcolumn) v
    WHERE dbo.EventViewerMatches((v.Event).UserName, username)
      AND dbo.EventViewerMatches(v.ComputerName, EventViewer_DataControl_Filter.computername)
      AND dbo.EventViewerMatches((v.Event).RuleGUIDs, ruleguid) AND dbo.EventViewerMatches((v.Event).TrueFileType, filetype)
      AND dbo.EventViewerMatches((v.Event).FileName, filename)
    ORDER BY v.SortValue, (v.Event).EventTime DESC, v.ID DESC
$$;

-- dbo.EventViewer_DeviceControl_Filter: the ids of the device-control events (type 2); @DeviceTypeID 0 means any.
CREATE OR REPLACE FUNCTION dbo.EventViewer_DeviceControl_Filter(subestateid integer, starttime timestamp,
    endtime timestamp, devicetypeid integer, username varchar, computername varchar, sortcolumn integer,
    includedeleted boolean)
RETURNS TABLE (ID integer) LANGUAGE sql STABLE AS $$
    SELECT v.ID FROM dbo.EventViewerEvents(2, starttime, endtime, includedeleted, sortcolumn) v
    WHERE (coalesce(devicetypeid, 0) = 0 OR (v.Event).DeviceTypeID = devicetypeid)
      AND dbo.EventViewerMatches((v.Event).UserName, username)
      AND dbo.EventViewerMatches(v.ComputerName, EventViewer_DeviceControl_Filter.computername)
    ORDER BY v.SortValue, (v.Event).EventTime DESC, v.ID DESC
$$;

-- dbo.EventViewer_ApplicationControl_Filter: the ids of the application-control events (type 3); @AlertType is the
-- event's subtype, 0 meaning any.
CREATE OR REPLACE FUNCTION dbo.EventViewer_ApplicationControl_Filter(subestateid integer, starttime timestamp,
    endtime timestamp, name varchar, alerttype integer, username varchar, computername varchar, sortcolumn integer,
    includedeleted boolean)
RETURNS TABLE (ID integer) LANGUAGE sql STABLE AS $$
    SELECT v.ID FROM dbo.EventViewerEvents(3, starttime, endtime, includedeleted, sortcolumn) v
    WHERE (coalesce(alerttype, 0) = 0 OR (v.Event).SubType = alerttype)
      AND dbo.EventViewerMatches((v.Event).Name, name)
      AND dbo.EventViewerMatches((v.Event).UserName, username)
      AND dbo.EventViewerMatches(v.ComputerName, EventViewer_ApplicationControl_Filter.computername)
    ORDER BY v.SortValue, (v.Event).EventTime DESC, v.ID DESC
$$;

-- dbo.EventViewer_TamperProtection_Filter: the ids of the tamper-protection events (type 5); @AlertType as above.
CREATE OR REPLACE FUNCTION dbo.EventViewer_TamperProtection_Filter(subestateid integer, starttime timestamp,
    endtime timestamp, alerttype integer, username varchar, computername varchar, sortcolumn integer,
    includedeleted boolean)
RETURNS TABLE (ID integer) LANGUAGE sql STABLE AS $$
    SELECT v.ID FROM dbo.EventViewerEvents(5, starttime, endtime, includedeleted, sortcolumn) v
    WHERE (coalesce(alerttype, 0) = 0 OR (v.Event).SubType = alerttype)
      AND dbo.EventViewerMatches((v.Event).UserName, username)
      AND dbo.EventViewerMatches(v.ComputerName, EventViewer_TamperProtection_Filter.computername)
    ORDER BY v.SortValue, (v.Event).EventTime DESC, v.ID DESC
$$;

-- dbo.EventViewer_Firewall_Aggregated: the firewall events (type 4) grouped as Evtenia.Management.Services's EventViewer lists their fields
-- (Subtype, FileName, FileVersion, Direction, Protocol, RemoteAddress, RemotePort, Name, Count, FileChecksum),
-- the most frequent first.
CREATE OR REPLACE FUNCTION dbo.EventViewer_Firewall_Aggregated(subestateid integer, starttime timestamp,
    endtime timestamp, alerttype integer, filename varchar, sortcolumn integer, includedeleted boolean)
RETURNS TABLE (SubType integer, FileName varchar, FileVersion varchar, Direction integer, Protocol integer,
    RemoteAddress varchar, RemotePort integer, Name varchar, Count integer, FileChecksum varchar)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).SubType, (v.Event).FileName, (v.Event).FileVersion, (v.Event).Direction, (v.Event).Protocol,
           (v.Event).RemoteAddress, (v.Event).RemotePort, (v.Event).Name, count(*)::integer, (v.Event).FileChecksum
    FROM dbo.EventViewerEvents(4, starttime, endtime, includedeleted, sortcolumn) v
    WHERE (coalesce(alerttype, 0) = 0 OR (v.Event).SubType = alerttype)
      AND dbo.EventViewerMatches((v.Event).FileName, filename)
    GROUP BY 1, 2, 3, 4, 5, 6, 7, 8, 10
    ORDER BY 9 DESC, 2, 1
$$;

-- The events named by an id list ("3,5,9"), in the list's order, with their computer's name and whether it is
-- deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewerEventsById(idlist varchar)
RETURNS TABLE (Event dbo.EventEntry, ComputerName varchar, Deleted boolean) LANGUAGE sql STABLE AS $$
    SELECT e, c.Name, c.ID IS NULL
    FROM unnest(string_to_array(idlist, ',')) WITH ORDINALITY AS l(s, n)
    JOIN dbo.EventEntry e ON e.ID = l.s::integer
    LEFT JOIN dbo.ComputerHost c ON c.ID = e.ComputerID
    WHERE l.s <> ''
    ORDER BY l.n
$$;

-- The _Data procedures give one row per event with the columns of Evtenia.Management.Services's EventViewer fields for that type, in order.

-- dbo.EventViewer_DataControl_Data @IDList: Id, Date, User, Computer, RuleName, ActionTaken, FileType, FileSize,
-- FileName, SourcePath, DestinationPath, DestinationType, DestinationValue, Deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewer_DataControl_Data(idlist varchar)
RETURNS TABLE (ID integer, EventTime timestamp, UserName varchar, ComputerName varchar, RuleNames text,
    Action integer, TrueFileType varchar, FileSize bigint, FileName varchar, SourcePath varchar,
    DestinationPath varchar, DestinationType integer, DestinationValue varchar, Deleted boolean)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).ID, (v.Event).EventTime, (v.Event).UserName, v.ComputerName, (v.Event).RuleNames,
           (v.Event).Action, (v.Event).TrueFileType, (v.Event).FileSize, (v.Event).FileName, (v.Event).SourcePath,
           (v.Event).DestinationPath, (v.Event).DestinationType, (v.Event).DestinationValue, v.Deleted
    FROM dbo.EventViewerEventsById(idlist) v
$$;

-- dbo.EventViewer_DeviceControl_Data @IDList: Id, Date, User, Computer, DeviceType, Description, DeviceId,
-- InstanceId, ActionTaken, Deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewer_DeviceControl_Data(idlist varchar)
RETURNS TABLE (ID integer, EventTime timestamp, UserName varchar, ComputerName varchar, DeviceTypeID integer,
    DeviceDescription varchar, DeviceModel varchar, DeviceInstance varchar, Action integer, Deleted boolean)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).ID, (v.Event).EventTime, (v.Event).UserName, v.ComputerName, (v.Event).DeviceTypeID,
           (v.Event).DeviceDescription, (v.Event).DeviceModel, (v.Event).DeviceInstance, (v.Event).Action, v.Deleted
    FROM dbo.EventViewerEventsById(idlist) v
$$;

-- dbo.EventViewer_ApplicationControl_Data @IDList: Id, Date, User, Computer, Name, Subtype, Deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewer_ApplicationControl_Data(idlist varchar)
RETURNS TABLE (ID integer, EventTime timestamp, UserName varchar, ComputerName varchar, Name varchar,
    SubType integer, Deleted boolean)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).ID, (v.Event).EventTime, (v.Event).UserName, v.ComputerName, (v.Event).Name,
           (v.Event).SubType, v.Deleted
    FROM dbo.EventViewerEventsById(idlist) v
$$;

-- dbo.EventViewer_TamperProtection_Data @IDList: Id, Date, User, Computer, Subtype, TargetType, Target, Deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewer_TamperProtection_Data(idlist varchar)
RETURNS TABLE (ID integer, EventTime timestamp, UserName varchar, ComputerName varchar, SubType integer,
    TargetType integer, Target varchar, Deleted boolean)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).ID, (v.Event).EventTime, (v.Event).UserName, v.ComputerName, (v.Event).SubType,
           (v.Event).TargetType, (v.Event).Target, v.Deleted
    FROM dbo.EventViewerEventsById(idlist) v
$$;

-- dbo.EventViewer_Firewall_Data @IDList: Id, Date, User, Computer, Subtype, FileName, FileVersion, FileChecksum,
-- FilePath, Location, Protocol, Direction, RemotePort, RemoteAddress, Name, Deleted.
CREATE OR REPLACE FUNCTION dbo.EventViewer_Firewall_Data(idlist varchar)
RETURNS TABLE (ID integer, EventTime timestamp, UserName varchar, ComputerName varchar, SubType integer,
    FileName varchar, FileVersion varchar, FileChecksum varchar, FilePath varchar, Location varchar,
    Protocol integer, Direction integer, RemotePort integer, RemoteAddress varchar, Name varchar, Deleted boolean)
LANGUAGE sql STABLE AS $$
    SELECT (v.Event).ID, (v.Event).EventTime, (v.Event).UserName, v.ComputerName, (v.Event).SubType,
           (v.Event).FileName, (v.Event).FileVersion, (v.Event).FileChecksum, (v.Event).FilePath, (v.Event).Location,
           (v.Event).Protocol, (v.Event).Direction, (v.Event).RemotePort, (v.Event).RemoteAddress, (v.Event).Name,
           v.Deleted
    FROM dbo.EventViewerEventsById(idlist) v
$$;

-- dbo.Events_Filter @SubestateID, @EventType, @ComputerID (0 = any), @MaxNumOfEvents (0 = all): the ids of the
-- events of that type, newest first.
CREATE OR REPLACE FUNCTION dbo.Events_Filter(subestateid integer, eventtype integer, computerid integer,
    maxnumofevents integer)
RETURNS TABLE (ID integer) LANGUAGE sql STABLE AS $$
    SELECT e.ID FROM dbo.EventEntry e
    WHERE e.EventType = $2 AND (coalesce($3, 0) = 0 OR e.ComputerID = $3)
    ORDER BY e.EventTime DESC, e.ID DESC
    LIMIT CASE WHEN coalesce($4, 0) > 0 THEN $4 END
$$;

-- dbo.SDDMPolicyFeaturesAvailableGet: the policy types of the feature packs whose agents have sent a status that is
-- stored (the status tables of messages.sql): network access control (8), patch management (20), encryption (21 and
-- 23) and web control (22). plpgsql, so that it loads before those tables exist.
CREATE OR REPLACE FUNCTION dbo.SDDMPolicyFeaturesAvailableGet()
RETURNS TABLE (policyType integer) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
        SELECT 8 WHERE EXISTS (SELECT 1 FROM dbo.StatusNac s WHERE s.Installed)
        UNION ALL SELECT 20 WHERE EXISTS (SELECT 1 FROM dbo.StatusPma)
        UNION ALL SELECT t FROM unnest(ARRAY[21, 23]) t WHERE EXISTS (SELECT 1 FROM dbo.StatusEncryption)
        UNION ALL SELECT 22 WHERE EXISTS (SELECT 1 FROM dbo.StatusWebControl)
        ORDER BY 1;
END
$$;
