-- The RBAC tables: users, roles and permissions, and the links that assign users and permissions to roles.
-- PostgreSQL, schema dbo; loaded by scripts/database.sh in name order. No stored procedures: Evtenia.Management.Data's RBAC DAOs go
-- through the Wilson ORMapper stand-in (stubs/Wilson.ORMapper), which reads and writes these tables with the
-- parameterised SQL it builds from Evtenia.Management.Data's mapping file (Evtenia.Management.Data.WORMConfig.xml). Identifiers are
-- unquoted, as the ORMapper writes them, so PostgreSQL folds them to lower case on both sides.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Row versions play the part of SQL Server's rowversion: 8 bytes, unique in the database and increasing, set on
-- insert by the column default and on every update by a trigger. The ORMapper never writes them; it compares
-- them in the WHERE clause of its UPDATE and DELETE statements (optimistic concurrency) and reads the new value
-- back with RETURNING.
CREATE SEQUENCE IF NOT EXISTS dbo.RbacRowVersion;

CREATE OR REPLACE FUNCTION dbo.RbacNextRowVersion() RETURNS bytea
LANGUAGE sql VOLATILE AS $$
    SELECT int8send(nextval('dbo.RbacRowVersion'))
$$;

CREATE OR REPLACE FUNCTION dbo.RbacTouchRowVersion() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    NEW.RowVersion := dbo.RbacNextRowVersion();
    RETURN NEW;
END
$$;

-- Names are unique per table: a second row with the same name is a unique violation (SQLSTATE 23505), which the
-- SQL Server stand-in reports as error 2627 and the DAOs turn into DuplicateDataException.
CREATE TABLE IF NOT EXISTS dbo.Permission (
    ID         serial PRIMARY KEY,
    Name       varchar(256) NOT NULL CONSTRAINT permission_name_unique UNIQUE,
    RowVersion bytea NOT NULL DEFAULT dbo.RbacNextRowVersion()
);

CREATE TABLE IF NOT EXISTS dbo.Role (
    ID         serial PRIMARY KEY,
    Name       varchar(256) NOT NULL CONSTRAINT role_name_unique UNIQUE,
    RowVersion bytea NOT NULL DEFAULT dbo.RbacNextRowVersion()
);

-- "User" is a reserved word in PostgreSQL, but after a schema name it is an ordinary table name: always write it
-- as dbo.User.
CREATE TABLE IF NOT EXISTS dbo.User (
    ID         serial PRIMARY KEY,
    Name       varchar(256) NOT NULL CONSTRAINT user_name_unique UNIQUE,
    RowVersion bytea NOT NULL DEFAULT dbo.RbacNextRowVersion()
);

CREATE OR REPLACE TRIGGER permission_rowversion BEFORE UPDATE ON dbo.Permission
    FOR EACH ROW EXECUTE FUNCTION dbo.RbacTouchRowVersion();
CREATE OR REPLACE TRIGGER role_rowversion BEFORE UPDATE ON dbo.Role
    FOR EACH ROW EXECUTE FUNCTION dbo.RbacTouchRowVersion();
CREATE OR REPLACE TRIGGER user_rowversion BEFORE UPDATE ON dbo.User
    FOR EACH ROW EXECUTE FUNCTION dbo.RbacTouchRowVersion();

-- Users assigned to roles (Role.m_users and User.m_roles both map this table).
CREATE TABLE IF NOT EXISTS dbo.RoleUser (
    RoleID integer NOT NULL REFERENCES dbo.Role (ID) ON DELETE CASCADE,
    UserID integer NOT NULL REFERENCES dbo.User (ID) ON DELETE CASCADE,
    PRIMARY KEY (RoleID, UserID)
);
CREATE INDEX IF NOT EXISTS roleuser_userid ON dbo.RoleUser (UserID);

-- Permissions granted to roles (Role.m_permissions maps this table).
CREATE TABLE IF NOT EXISTS dbo.RolePermission (
    RoleID       integer NOT NULL REFERENCES dbo.Role (ID) ON DELETE CASCADE,
    PermissionID integer NOT NULL REFERENCES dbo.Permission (ID) ON DELETE CASCADE,
    PRIMARY KEY (RoleID, PermissionID)
);
CREATE INDEX IF NOT EXISTS rolepermission_permissionid ON dbo.RolePermission (PermissionID);
