-- Policies (Evtenia.Management.Data PolicyDataDefinition, table "Policy"), shared by the policy, patch, data-control (type 15) and
-- device-control (type 16) services, with one function (schema dbo) per stored procedure that Evtenia.Management.Data's PolicySql and
-- its subclasses in Evtenia.Management.Data.DataControl and Evtenia.Management.Data.DeviceControl call. CRUD follows data.sql's conventions (the new key in output ID; status 22 for
-- a key that names no row). A deleted policy stays, flagged (Evtenia.Management.Services's PolicyPersister deletes softly); the procedures
-- treat it as gone. Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.Policy (
    ID            serial PRIMARY KEY,
    Type          integer NOT NULL,
    Name          varchar(128),
    CorrelationID varchar(128),
    PolicyXML     text,
    IdentityTag   varchar(128),
    Deleted       boolean NOT NULL DEFAULT false
);

-- The default policy of each type.
CREATE TABLE IF NOT EXISTS dbo.DefaultPolicy (
    PolicyType integer PRIMARY KEY,
    PolicyID   integer NOT NULL REFERENCES dbo.Policy (ID) ON DELETE CASCADE
);

-- dbo.PolicyAdd @Type, @Name, @CorrelationID, @PolicyXML, @IdentityTag, @ID OUTPUT. The data-control and
-- device-control policies send no correlation id or identity tag (null, or their DTO's empty default): each gets a
-- new one, as the policy service needs.
CREATE OR REPLACE FUNCTION dbo.PolicyAdd(
    type          integer,
    name          varchar DEFAULT NULL,
    correlationid varchar DEFAULT NULL,
    policyxml     text    DEFAULT NULL,
    identitytag   varchar DEFAULT NULL,
    OUT id        integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.Policy (Type, Name, CorrelationID, PolicyXML, IdentityTag)
    VALUES ($1, $2, COALESCE(NULLIF($3, ''), gen_random_uuid()::text), $4,
            COALESCE(NULLIF($5, ''), gen_random_uuid()::text)) RETURNING ID
$$;

-- dbo.PolicyDetailsGet @ID: the policy's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.PolicyDetailsGet(id integer)
RETURNS SETOF dbo.Policy LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Policy p WHERE p.ID = $1 AND NOT p.Deleted;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.PolicyUpdate @ID, @Type, @Name, @CorrelationID, @PolicyXML, @IdentityTag (a null or empty one keeps the stored
-- value); status 22 when there is no such policy.
CREATE OR REPLACE FUNCTION dbo.PolicyUpdate(
    id            integer,
    type          integer,
    name          varchar DEFAULT NULL,
    correlationid varchar DEFAULT NULL,
    policyxml     text    DEFAULT NULL,
    identitytag   varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Policy p SET Type = $2, Name = $3, CorrelationID = COALESCE(NULLIF($4, ''), p.CorrelationID),
        PolicyXML = $5, IdentityTag = COALESCE(NULLIF($6, ''), p.IdentityTag)
    WHERE p.ID = $1 AND NOT p.Deleted;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.PolicyDelete @ID: flags the policy as deleted; status 22 when there is no such policy.
CREATE OR REPLACE FUNCTION dbo.PolicyDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Policy p SET Deleted = true WHERE p.ID = $1 AND NOT p.Deleted;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'policy % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.PolicyByTypeAndNameGet @Type, @Name: the policy of that type and name, or no row.
CREATE OR REPLACE FUNCTION dbo.PolicyByTypeAndNameGet(type integer, name varchar)
RETURNS SETOF dbo.Policy LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.Policy p WHERE p.Type = $1 AND p.Name = $2 AND NOT p.Deleted
$$;

-- dbo.PolicyByIdentityTagGet @IdentityTag: the policy with that identity tag, or no row.
CREATE OR REPLACE FUNCTION dbo.PolicyByIdentityTagGet(identitytag varchar)
RETURNS SETOF dbo.Policy LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.Policy p WHERE p.IdentityTag = $1 AND NOT p.Deleted ORDER BY p.ID
$$;

-- dbo.PolicyListGet @Type: every policy of that type, in key order.
CREATE OR REPLACE FUNCTION dbo.PolicyListGet(type integer)
RETURNS SETOF dbo.Policy LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.Policy p WHERE p.Type = $1 AND NOT p.Deleted ORDER BY p.ID
$$;

-- dbo.DefaultPolicyIdGet @PolicyType, @PolicyID OUTPUT; status 22 when the type has no default.
CREATE OR REPLACE FUNCTION dbo.DefaultPolicyIdGet(policytype integer, INOUT policyid integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
    SELECT d.PolicyID INTO policyid FROM dbo.DefaultPolicy d WHERE d.PolicyType = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'no default policy of type %', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.DefaultPolicyIdSet @PolicyType, @PolicyID
CREATE OR REPLACE FUNCTION dbo.DefaultPolicyIdSet(policytype integer, policyid integer)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.DefaultPolicy (PolicyType, PolicyID) VALUES ($1, $2)
    ON CONFLICT (PolicyType) DO UPDATE SET PolicyID = EXCLUDED.PolicyID
$$;

-- The default patch policy (type 20), which Evtenia.Management.Services's PatchService reads (PatchPolicyRepository.GetDefault) and which every
-- change to a patch policy is audited against: named Default, an empty PatchConfiguration block in the policy envelope
-- that Evtenia.Management.Services's PatchPolicyAssembler writes.
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.DefaultPolicy d WHERE d.PolicyType = 20) THEN
        PERFORM dbo.DefaultPolicyIdSet(20, dbo.PolicyAdd(20, 'Default', NULL,
            '<policy xmlns="http://www.evtenia.com/msys/sddm/common.xsd" type="patch">'
            || '<PatchConfiguration xmlns="http://www.evtenia.com/xml/msys/patchmanagement.xsd"/></policy>'));
    END IF;
END
$$;
