-- The stored procedures of the PurgeDB tool (Evtenia.PurgeDB.Actions ActionMapping.xml), as PostgreSQL functions in schema dbo.
-- Each removes at most Limit rows older than Threshold, oldest first, and reports the count in NumPurged.
-- Type 0 or '' means all types; Code NULL means all codes. "purge" keeps alerts and errors that are still
-- outstanding; "delete" (support cases only) removes them too. A NULL Threshold (no history length given)
-- means 90 days before now.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE OR REPLACE FUNCTION dbo.DefaultThreshold(threshold timestamp) RETURNS timestamp
LANGUAGE sql STABLE AS $$
    SELECT coalesce(threshold, (now() AT TIME ZONE 'utc') - interval '90 days')
$$;

CREATE OR REPLACE FUNCTION dbo.RemoveAlerts(threshold timestamp, "limit" integer, type integer, keepOutstanding boolean)
RETURNS integer LANGUAGE sql AS $$
    WITH gone AS (
        DELETE FROM dbo.Alert WHERE ID IN (
            SELECT ID FROM dbo.Alert
            WHERE AlertTime < dbo.DefaultThreshold(threshold)
              AND (type = 0 OR AlertType = type)
              AND NOT (keepOutstanding AND Outstanding)
            ORDER BY AlertTime LIMIT "limit")
        RETURNING 1)
    SELECT count(*)::integer FROM gone
$$;

CREATE OR REPLACE FUNCTION dbo.RemoveEvents(threshold timestamp, "limit" integer, type integer)
RETURNS integer LANGUAGE sql AS $$
    WITH gone AS (
        DELETE FROM dbo.EventEntry WHERE ID IN (
            SELECT ID FROM dbo.EventEntry
            WHERE EventTime < dbo.DefaultThreshold(threshold)
              AND (type = 0 OR EventType = type)
            ORDER BY EventTime LIMIT "limit")
        RETURNING 1)
    SELECT count(*)::integer FROM gone
$$;

CREATE OR REPLACE FUNCTION dbo.RemoveErrors(threshold timestamp, "limit" integer, type varchar, code integer, keepOutstanding boolean)
RETURNS integer LANGUAGE sql AS $$
    WITH gone AS (
        DELETE FROM dbo.Error WHERE ID IN (
            SELECT ID FROM dbo.Error
            WHERE AlertTime < dbo.DefaultThreshold(threshold)
              AND (coalesce(type, '') = '' OR Source = type)
              AND (code IS NULL OR Number = code)
              AND NOT (keepOutstanding AND Outstanding)
            ORDER BY AlertTime LIMIT "limit")
        RETURNING 1)
    SELECT count(*)::integer FROM gone
$$;

CREATE OR REPLACE FUNCTION dbo.RemoveComputers(threshold timestamp, "limit" integer)
RETURNS integer LANGUAGE sql AS $$
    WITH gone AS (
        DELETE FROM dbo.ComputerHost WHERE ID IN (
            SELECT ID FROM dbo.ComputerHost
            WHERE LastSeen < dbo.DefaultThreshold(threshold)
            ORDER BY LastSeen LIMIT "limit")
        RETURNING 1)
    SELECT count(*)::integer FROM gone
$$;

CREATE OR REPLACE FUNCTION dbo.PurgeAll(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, OUT numpurged integer)
LANGUAGE sql AS $$
    SELECT dbo.RemoveAlerts(threshold, "limit", 0, true) + dbo.RemoveEvents(threshold, "limit", 0)
         + dbo.RemoveErrors(threshold, "limit", '', NULL, true) + dbo.RemoveComputers(threshold, "limit")
$$;

CREATE OR REPLACE FUNCTION dbo.PurgeAlerts(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type integer DEFAULT 0, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveAlerts(threshold, "limit", type, true) $$;

CREATE OR REPLACE FUNCTION dbo.DeleteAlerts(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type integer DEFAULT 0, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveAlerts(threshold, "limit", type, false) $$;

CREATE OR REPLACE FUNCTION dbo.PurgeEvents(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type integer DEFAULT 0, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveEvents(threshold, "limit", type) $$;

CREATE OR REPLACE FUNCTION dbo.DeleteEvents(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type integer DEFAULT 0, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveEvents(threshold, "limit", type) $$;

CREATE OR REPLACE FUNCTION dbo.PurgeErrors(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type varchar DEFAULT '', code integer DEFAULT NULL, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveErrors(threshold, "limit", type, code, true) $$;

CREATE OR REPLACE FUNCTION dbo.DeleteErrors(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, type varchar DEFAULT '', code integer DEFAULT NULL, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveErrors(threshold, "limit", type, code, false) $$;

CREATE OR REPLACE FUNCTION dbo.PurgeComputers(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, OUT numpurged integer)
LANGUAGE sql AS $$ SELECT dbo.RemoveComputers(threshold, "limit") $$;

CREATE OR REPLACE FUNCTION dbo.PurgeAuditEvents(threshold timestamp DEFAULT NULL, "limit" integer DEFAULT 10000, OUT numpurged integer)
LANGUAGE sql AS $$
    WITH gone AS (
        DELETE FROM dbo.AuditEvents WHERE ID IN (
            SELECT ID FROM dbo.AuditEvents
            WHERE EventTime < dbo.DefaultThreshold(threshold)
            ORDER BY EventTime LIMIT "limit")
        RETURNING 1)
    SELECT count(*)::integer FROM gone
$$;
