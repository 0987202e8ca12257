-- Audit events of the management layer (EvteniaManagementAuditing AuditEventFactory), as a table and
-- PostgreSQL functions in schema dbo, one per stored procedure the factory calls.
-- Each audited operation writes its rows through AuditEventInsert before the operation runs, marked
-- as not succeeded; AuditEventSetSucceeded marks them once the operation has succeeded.
-- EventTime is UTC; PurgeDB's "auditing" category removes rows by it.
-- Action, TargetType and ParameterType hold the values of the Auditing enums of the same names.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.AuditEvents (
    ID             bigserial PRIMARY KEY,
    EventTime      timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
    SessionID      text,
    Action         integer   NOT NULL,
    TargetType     integer   NOT NULL,
    TargetName     text,
    ParameterType  integer   NOT NULL,
    ParameterValue text,
    TargetSubType  integer   NOT NULL DEFAULT 0,
    ConfigData     text,
    Succeeded      boolean   NOT NULL DEFAULT false,
    Details        text
);

CREATE INDEX IF NOT EXISTS AuditEvents_EventTime ON dbo.AuditEvents (EventTime);

-- dbo.AuditEventInsert @SessionId, @Action, @TargetType, @TargetName, @ParameterType, @ParameterValue,
-- @TargetSubType, @ConfigData: one row, EventId = the new row's ID.
CREATE OR REPLACE FUNCTION dbo.AuditEventInsert(
    sessionId      text    DEFAULT NULL,
    action         integer DEFAULT NULL,
    targetType     integer DEFAULT NULL,
    targetName     text    DEFAULT NULL,
    parameterType  integer DEFAULT NULL,
    parameterValue text    DEFAULT NULL,
    targetSubType  integer DEFAULT 0,
    configData     text    DEFAULT NULL)
RETURNS TABLE (EventId bigint) LANGUAGE sql AS $$
    INSERT INTO dbo.AuditEvents (SessionID, Action, TargetType, TargetName, ParameterType, ParameterValue,
                                 TargetSubType, ConfigData, Succeeded)
    VALUES ($1, $2, $3, $4, $5, $6, coalesce($7, 0), $8, false)
    RETURNING ID
$$;

-- dbo.AuditEventSetSucceeded @EventId, @Details: marks the event as succeeded; status 22 if there is
-- no such event.
CREATE OR REPLACE FUNCTION dbo.AuditEventSetSucceeded(
    eventId bigint,
    details text DEFAULT NULL)
RETURNS integer LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.AuditEvents SET Succeeded = true, Details = $2 WHERE ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'audit event % not found', $1 USING ERRCODE = 'R0022';
    END IF;
    RETURN 1;
END
$$;
