-- The data layer's (Evtenia.Management.Data) own entities that the other Database/*.sql files do not hold, with one function (schema
-- dbo) per stored procedure that Evtenia.Management.Data calls for them. PostgreSQL; loaded by scripts/database.sh in name order.
-- CRUD procedures follow Evtenia.Management.Data's CrudPersister (SqlDataAdapter.Update through the SQL Server stand-in): Add takes one
-- parameter per column of the DataDefinition's map and hands the new key back in the output parameter ID (the
-- function's result column "id"); Get takes @ID and returns the row; Update and Delete return nothing (no result set,
-- no row count), and a key that names no row gives return status 22 (ObjectNotFoundException) through SQLSTATE
-- R0022. Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Data-source entries (Evtenia.Management.Data DataSourceDataDefinition, table "DataSourceEntry"): named, versioned blobs of data that
-- the settings registry, the translation data and Evtenia.Management's DataSourceAccessor keep. The name is the key by which they
-- are looked up, so it is unique: a second entry with the same name is a unique violation (SQLSTATE 23505), which the
-- stand-in reports as error 2627 and Evtenia.Management.Data turns into DuplicateDataException.
CREATE TABLE IF NOT EXISTS dbo.DataSourceEntry (
    ID             serial PRIMARY KEY,
    DataSourceName varchar(256) NOT NULL CONSTRAINT datasourceentry_name_unique UNIQUE,
    Version        varchar(256),
    Data           text
);

-- dbo.DataSourceEntryAdd @DataSourceName, @Version, @Data, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryAdd(
    datasourcename varchar,
    version        varchar DEFAULT NULL,
    data           text    DEFAULT NULL,
    OUT id         integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.DataSourceEntry (DataSourceName, Version, Data) VALUES ($1, $2, $3) RETURNING ID
$$;

-- dbo.DataSourceEntryGet @ID: the entry's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryGet(id integer)
RETURNS SETOF dbo.DataSourceEntry LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.DataSourceEntry e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'data source entry % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DataSourceEntryUpdate @ID, @DataSourceName, @Version, @Data; status 22 when there is no such entry.
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryUpdate(
    id             integer,
    datasourcename varchar,
    version        varchar DEFAULT NULL,
    data           text    DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.DataSourceEntry e SET DataSourceName = $2, Version = $3, Data = $4 WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'data source entry % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DataSourceEntryDelete @ID; status 22 when there is no such entry.
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.DataSourceEntry e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'data source entry % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DataSourceEntryGetByName @DataSourceName: the entry of that name, or no row.
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryGetByName(datasourcename varchar)
RETURNS SETOF dbo.DataSourceEntry LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.DataSourceEntry e WHERE e.DataSourceName = $1
$$;

-- dbo.DataSourceEntryGetAll: every entry, in key order.
CREATE OR REPLACE FUNCTION dbo.DataSourceEntryGetAll()
RETURNS SETOF dbo.DataSourceEntry LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.DataSourceEntry e ORDER BY e.ID
$$;
