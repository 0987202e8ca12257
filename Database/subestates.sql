-- Sub-estates (EvteniaManagementDataSubEstates): separately administered partitions, each with its users and its
-- groups, and the groups themselves with their identity (external) tags. One function (schema dbo) per stored
-- procedure that the DAOs call. PostgreSQL; loaded by scripts/database.sh in name order.
-- CRUD procedures follow Evtenia.Management.Data's CrudPersister as in data.sql: Add takes one parameter per column of the
-- DataDefinition's map and hands the new key back in the output parameter ID; Get takes @ID and returns the row;
-- Update and Delete return nothing; a key or name that names no row gives return status 22 (ObjectNotFoundException)
-- through SQLSTATE R0022. Relation lists follow Evtenia.Management.Data's BusinessTransaction: <Master><Child>MappingsGet @<Master>ID
-- returns the linked rows, and <Master><Child>ListMappingUpdate @<Master>ID, @<Child>IDList replaces the links with
-- the IDs of the comma-separated list (which ends in a comma, e.g. '7,12,'). Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.SubEstate (
    ID          serial PRIMARY KEY,
    Name        varchar(256) NOT NULL,
    IdentityTag varchar(38) NOT NULL CONSTRAINT subestate_identitytag_unique UNIQUE
);

-- The users (SEC users, by name) that administer sub-estates; a name is stored once.
CREATE TABLE IF NOT EXISTS dbo.SubEstateUser (
    ID   serial PRIMARY KEY,
    Name varchar(256) NOT NULL CONSTRAINT subestateuser_name_unique UNIQUE
);

-- Computer groups; sub-estates tell groups apart by ExternalTag (the domain's identity tag). Exactly one group is
-- the system group, whose tag GroupSystemIdentifierGet returns; it is made once, with a tag of its own, when the
-- schema is first loaded.
CREATE TABLE IF NOT EXISTS dbo.Group (
    ID          serial PRIMARY KEY,
    Name        varchar(256) NOT NULL,
    ExternalTag varchar(256) NOT NULL CONSTRAINT group_externaltag_unique UNIQUE,
    ParentID    integer NOT NULL DEFAULT 0,
    IsSystem    boolean NOT NULL DEFAULT false
);
CREATE UNIQUE INDEX IF NOT EXISTS group_one_system ON dbo.Group (IsSystem) WHERE IsSystem;
INSERT INTO dbo.Group (Name, ExternalTag, ParentID, IsSystem)
    SELECT 'System', gen_random_uuid()::text, 0, true
    WHERE NOT EXISTS (SELECT 1 FROM dbo.Group g WHERE g.IsSystem);

-- The links of a sub-estate to its users and groups; deleting a sub-estate deletes its links.
CREATE TABLE IF NOT EXISTS dbo.SubEstateUserMapping (
    SubEstateID     integer NOT NULL REFERENCES dbo.SubEstate (ID) ON DELETE CASCADE,
    SubEstateUserID integer NOT NULL REFERENCES dbo.SubEstateUser (ID) ON DELETE CASCADE,
    PRIMARY KEY (SubEstateID, SubEstateUserID)
);
CREATE TABLE IF NOT EXISTS dbo.SubEstateGroupMapping (
    SubEstateID integer NOT NULL REFERENCES dbo.SubEstate (ID) ON DELETE CASCADE,
    GroupID     integer NOT NULL REFERENCES dbo.Group (ID) ON DELETE CASCADE,
    PRIMARY KEY (SubEstateID, GroupID)
);

-- dbo.SubEstateAdd @Name, @IdentityTag, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.SubEstateAdd(name varchar, identitytag varchar, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.SubEstate (Name, IdentityTag) VALUES ($1, $2) RETURNING ID
$$;

-- dbo.SubEstateGet @ID: the sub-estate's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SubEstateGet(id integer)
RETURNS SETOF dbo.SubEstate LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SubEstate s WHERE s.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateUpdate @ID, @Name, @IdentityTag; status 22 when there is no such sub-estate.
CREATE OR REPLACE FUNCTION dbo.SubEstateUpdate(id integer, name varchar, identitytag varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.SubEstate s SET Name = $2, IdentityTag = $3 WHERE s.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateDelete @ID (its user and group links go with it); status 22 when there is no such sub-estate.
CREATE OR REPLACE FUNCTION dbo.SubEstateDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.SubEstate s WHERE s.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateGetAll: every sub-estate, in key order.
CREATE OR REPLACE FUNCTION dbo.SubEstateGetAll()
RETURNS SETOF dbo.SubEstate LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.SubEstate s ORDER BY s.ID
$$;

-- dbo.SubEstateGetByGroup @ExternalTag: the sub-estates holding the group with that tag, in key order.
CREATE OR REPLACE FUNCTION dbo.SubEstateGetByGroup(externaltag varchar)
RETURNS SETOF dbo.SubEstate LANGUAGE sql STABLE AS $$
    SELECT s.* FROM dbo.SubEstate s
        JOIN dbo.SubEstateGroupMapping m ON m.SubEstateID = s.ID
        JOIN dbo.Group g ON g.ID = m.GroupID
    WHERE g.ExternalTag = $1 ORDER BY s.ID
$$;

-- dbo.SubEstateUserMappingsGet @SubEstateID: the sub-estate's users.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserMappingsGet(subestateid integer)
RETURNS SETOF dbo.SubEstateUser LANGUAGE sql STABLE AS $$
    SELECT u.* FROM dbo.SubEstateUser u JOIN dbo.SubEstateUserMapping m ON m.SubEstateUserID = u.ID
    WHERE m.SubEstateID = $1 ORDER BY u.ID
$$;

-- dbo.SubEstateUserListMappingUpdate @SubEstateID, @SubEstateUserIDList: the sub-estate's users become those listed.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserListMappingUpdate(subestateid integer, subestateuseridlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.SubEstateUserMapping m WHERE m.SubEstateID = $1;
    INSERT INTO dbo.SubEstateUserMapping (SubEstateID, SubEstateUserID)
        SELECT DISTINCT $1, u::integer FROM unnest(string_to_array($2, ',')) u WHERE u <> '';
$$;

-- dbo.SubEstateGroupMappingsGet @SubEstateID: the sub-estate's groups.
CREATE OR REPLACE FUNCTION dbo.SubEstateGroupMappingsGet(subestateid integer)
RETURNS SETOF dbo.Group LANGUAGE sql STABLE AS $$
    SELECT g.* FROM dbo.Group g JOIN dbo.SubEstateGroupMapping m ON m.GroupID = g.ID
    WHERE m.SubEstateID = $1 ORDER BY g.ID
$$;

-- dbo.SubEstateGroupListMappingUpdate @SubEstateID, @GroupIDList: the sub-estate's groups become those listed.
CREATE OR REPLACE FUNCTION dbo.SubEstateGroupListMappingUpdate(subestateid integer, groupidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.SubEstateGroupMapping m WHERE m.SubEstateID = $1;
    INSERT INTO dbo.SubEstateGroupMapping (SubEstateID, GroupID)
        SELECT DISTINCT $1, g::integer FROM unnest(string_to_array($2, ',')) g WHERE g <> '';
$$;

-- dbo.SubEstateUserAdd @Name, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.SubEstateUserAdd(name varchar, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.SubEstateUser (Name) VALUES ($1) RETURNING ID
$$;

-- dbo.SubEstateUserGet @ID: the user's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserGet(id integer)
RETURNS SETOF dbo.SubEstateUser LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SubEstateUser u WHERE u.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate user % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateUserUpdate @ID, @Name; status 22 when there is no such user.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserUpdate(id integer, name varchar)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.SubEstateUser u SET Name = $2 WHERE u.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate user % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateUserDelete @ID; status 22 when there is no such user.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.SubEstateUser u WHERE u.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate user % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateUserGetByName @Name: the user of that name; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserGetByName(name varchar)
RETURNS SETOF dbo.SubEstateUser LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.SubEstateUser u WHERE u.Name = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'sub-estate user % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.SubEstateUserSubEstatesGet @SubEstateUserID: the sub-estates the user belongs to, in key order.
CREATE OR REPLACE FUNCTION dbo.SubEstateUserSubEstatesGet(subestateuserid integer)
RETURNS SETOF dbo.SubEstate LANGUAGE sql STABLE AS $$
    SELECT s.* FROM dbo.SubEstate s JOIN dbo.SubEstateUserMapping m ON m.SubEstateID = s.ID
    WHERE m.SubEstateUserID = $1 ORDER BY s.ID
$$;

-- dbo.GroupGet @ID: the group's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.GroupGet(id integer)
RETURNS SETOF dbo.Group LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Group g WHERE g.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'group % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.GroupUpdate @ID, @Name, @ExternalTag, @ParentID; status 22 when there is no such group. Groups are made and
-- removed outside this layer, so there is no GroupAdd or GroupDelete.
CREATE OR REPLACE FUNCTION dbo.GroupUpdate(id integer, name varchar, externaltag varchar, parentid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Group g SET Name = $2, ExternalTag = $3, ParentID = $4 WHERE g.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'group % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.GroupGetByExternalTag @ExternalTag: the group with that tag; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.GroupGetByExternalTag(externaltag varchar)
RETURNS SETOF dbo.Group LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Group g WHERE g.ExternalTag = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'group with tag % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.GroupSystemIdentifierGet: one row whose only column is the system group's tag.
CREATE OR REPLACE FUNCTION dbo.GroupSystemIdentifierGet()
RETURNS TABLE (ExternalTag varchar) LANGUAGE sql STABLE AS $$
    SELECT g.ExternalTag FROM dbo.Group g WHERE g.IsSystem
$$;
