-- Device control's exempted devices and their exemption details (Evtenia.Management.Data.DeviceControl ExemptedDeviceDataDefinition,
-- ExemptionDetailDataDefinition, DeviceControlPolicyDataDefinition), with one function (schema dbo) per stored
-- procedure that Evtenia.Management.Data.DeviceControl calls for them. CRUD follows data.sql's conventions (the new key in output ID; status 22 for a
-- key that names no row). Relation fetches take the parent's key and return the child rows; relation updates take
-- the parent's key and the children's keys as "7,12," (trailing comma, "" for none) and replace the parent's links.
-- Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

-- A device that exemptions name: its type (the device type id of the catalogue), model, instance and description
-- identify it.
CREATE TABLE IF NOT EXISTS dbo.ExemptedDevice (
    ID                    serial PRIMARY KEY,
    DeviceTypeID          integer NOT NULL,
    DeviceDescription     varchar(256),
    DeviceModel           varchar(200),
    DeviceInstance        varchar(200),
    Comment               varchar(512),
    DefaultExemptionLevel integer NOT NULL DEFAULT 0
);

-- One exemption of one device at one access level; a new detail is written without its device (ExemptedDeviceID
-- 0), which dbo.ExemptionDetailDeviceMappingUpdate then links.
CREATE TABLE IF NOT EXISTS dbo.ExemptionDetail (
    ID               serial PRIMARY KEY,
    ExemptionLevel   integer NOT NULL,
    ExemptedDeviceID integer REFERENCES dbo.ExemptedDevice (ID) ON DELETE CASCADE
);

-- The exemption details of each device control policy (dbo.Policy, policy.sql, loads after this file, so PolicyID
-- names it without a foreign key).
CREATE TABLE IF NOT EXISTS dbo.PolicyExemptionDetail (
    PolicyID          integer NOT NULL,
    ExemptionDetailID integer NOT NULL REFERENCES dbo.ExemptionDetail (ID) ON DELETE CASCADE,
    PRIMARY KEY (PolicyID, ExemptionDetailID)
);

-- dbo.ExemptedDeviceAdd @DeviceTypeID, @DeviceDescription, @DeviceModel, @DeviceInstance, @Comment,
-- @DefaultExemptionLevel, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceAdd(
    devicetypeid          integer,
    devicedescription     varchar DEFAULT NULL,
    devicemodel           varchar DEFAULT NULL,
    deviceinstance        varchar DEFAULT NULL,
    comment               varchar DEFAULT NULL,
    defaultexemptionlevel integer DEFAULT 0,
    OUT id                integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.ExemptedDevice (DeviceTypeID, DeviceDescription, DeviceModel, DeviceInstance, Comment, DefaultExemptionLevel)
    VALUES ($1, $2, $3, $4, $5, $6) RETURNING ID
$$;

-- dbo.ExemptedDeviceGet @ID: the device's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceGet(id integer)
RETURNS SETOF dbo.ExemptedDevice LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.ExemptedDevice d WHERE d.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exempted device % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptedDeviceUpdate @ID, @DeviceTypeID, @DeviceDescription, @DeviceModel, @DeviceInstance, @Comment,
-- @DefaultExemptionLevel; status 22 when there is no such device.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceUpdate(
    id                    integer,
    devicetypeid          integer,
    devicedescription     varchar DEFAULT NULL,
    devicemodel           varchar DEFAULT NULL,
    deviceinstance        varchar DEFAULT NULL,
    comment               varchar DEFAULT NULL,
    defaultexemptionlevel integer DEFAULT 0)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.ExemptedDevice d SET DeviceTypeID = $2, DeviceDescription = $3, DeviceModel = $4, DeviceInstance = $5,
        Comment = $6, DefaultExemptionLevel = $7 WHERE d.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exempted device % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptedDeviceDelete @ID; status 22 when there is no such device.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.ExemptedDevice d WHERE d.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exempted device % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptedDeviceDetailsGet @ExemptedDeviceID: the exemption details of the device.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceDetailsGet(exempteddeviceid integer)
RETURNS SETOF dbo.ExemptionDetail LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ExemptionDetail e WHERE e.ExemptedDeviceID = $1 ORDER BY e.ID
$$;

-- dbo.ExemptedDeviceFindOrCreate @DeviceTypeID, @DeviceModel, @DeviceInstance, @DeviceDescription, @ID OUTPUT: the key
-- of the device with that type, model, instance and description, written first when there is none.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceFindOrCreate(
    devicetypeid      integer,
    devicemodel       varchar DEFAULT NULL,
    deviceinstance    varchar DEFAULT NULL,
    devicedescription varchar DEFAULT NULL,
    INOUT id          integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
    SELECT d.ID INTO id FROM dbo.ExemptedDevice d
    WHERE d.DeviceTypeID = $1 AND d.DeviceModel IS NOT DISTINCT FROM $2 AND d.DeviceInstance IS NOT DISTINCT FROM $3
      AND d.DeviceDescription IS NOT DISTINCT FROM $4
    ORDER BY d.ID LIMIT 1;
    IF NOT FOUND THEN
        INSERT INTO dbo.ExemptedDevice (DeviceTypeID, DeviceModel, DeviceInstance, DeviceDescription, Comment)
        VALUES ($1, $2, $3, $4, '') RETURNING ExemptedDevice.ID INTO id;
    END IF;
END
$$;

-- dbo.ExemptedDeviceDefaultExemptedDevicesGetAll @DefaultLevelNone: the devices whose default exemption level is not
-- "none".
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceDefaultExemptedDevicesGetAll(defaultlevelnone integer)
RETURNS SETOF dbo.ExemptedDevice LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ExemptedDevice d WHERE d.DefaultExemptionLevel <> $1 ORDER BY d.ID
$$;

-- dbo.ExemptedDeviceExemptForPoliciesSet @ExemptedDeviceID, @ExemptionLevel, @ForceForAll: exempts the device at that
-- level in every device control policy (type 16) that does not exempt it yet; with @ForceForAll, the policies that
-- already exempt it take the new level too.
CREATE OR REPLACE FUNCTION dbo.ExemptedDeviceExemptForPoliciesSet(exempteddeviceid integer, exemptionlevel integer, forceforall boolean)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    p integer;
    detail integer;
BEGIN
    IF forceforall THEN
        UPDATE dbo.ExemptionDetail e SET ExemptionLevel = $2
        WHERE e.ExemptedDeviceID = $1 AND e.ID IN (SELECT m.ExemptionDetailID FROM dbo.PolicyExemptionDetail m);
    END IF;
    FOR p IN SELECT pol.ID FROM dbo.Policy pol WHERE pol.Type = 16 AND NOT EXISTS (
        SELECT 1 FROM dbo.PolicyExemptionDetail m JOIN dbo.ExemptionDetail e ON e.ID = m.ExemptionDetailID
        WHERE m.PolicyID = pol.ID AND e.ExemptedDeviceID = $1)
    LOOP
        INSERT INTO dbo.ExemptionDetail (ExemptionLevel, ExemptedDeviceID) VALUES ($2, $1) RETURNING ID INTO detail;
        INSERT INTO dbo.PolicyExemptionDetail (PolicyID, ExemptionDetailID) VALUES (p, detail);
    END LOOP;
END
$$;

-- dbo.ExemptionDetailAdd @ExemptionLevel, @ExemptedDeviceID (0: not linked yet), @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailAdd(
    exemptionlevel   integer,
    exempteddeviceid integer DEFAULT 0,
    OUT id           integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.ExemptionDetail (ExemptionLevel, ExemptedDeviceID) VALUES ($1, NULLIF($2, 0)) RETURNING ID
$$;

-- dbo.ExemptionDetailGet @ID: the detail's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailGet(id integer)
RETURNS SETOF dbo.ExemptionDetail LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.ExemptionDetail e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exemption detail % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptionDetailUpdate @ID, @ExemptionLevel, @ExemptedDeviceID (0 keeps the linked device); status 22 when there
-- is no such detail.
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailUpdate(id integer, exemptionlevel integer, exempteddeviceid integer DEFAULT 0)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.ExemptionDetail e SET ExemptionLevel = $2, ExemptedDeviceID = COALESCE(NULLIF($3, 0), e.ExemptedDeviceID)
    WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exemption detail % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptionDetailDelete @ID; status 22 when there is no such detail.
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.ExemptionDetail e WHERE e.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'exemption detail % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ExemptionDetailDeviceGet @ExemptionDetailID: the device of the detail, or no row.
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailDeviceGet(exemptiondetailid integer)
RETURNS SETOF dbo.ExemptedDevice LANGUAGE sql STABLE AS $$
    SELECT d.* FROM dbo.ExemptedDevice d JOIN dbo.ExemptionDetail e ON e.ExemptedDeviceID = d.ID WHERE e.ID = $1
$$;

-- dbo.ExemptionDetailDeviceMappingUpdate @ExemptionDetailID, @ExemptedDeviceIDList: links the detail to the (one)
-- device of the list, or to none.
CREATE OR REPLACE FUNCTION dbo.ExemptionDetailDeviceMappingUpdate(exemptiondetailid integer, exempteddeviceidlist varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ExemptionDetail e SET ExemptedDeviceID = NULLIF(split_part($2, ',', 1), '')::integer WHERE e.ID = $1
$$;

-- dbo.PolicyExemptionsGet @PolicyID: the exemption details of the policy.
CREATE OR REPLACE FUNCTION dbo.PolicyExemptionsGet(policyid integer)
RETURNS SETOF dbo.ExemptionDetail LANGUAGE sql STABLE AS $$
    SELECT e.* FROM dbo.ExemptionDetail e JOIN dbo.PolicyExemptionDetail m ON m.ExemptionDetailID = e.ID
    WHERE m.PolicyID = $1 ORDER BY e.ID
$$;

-- dbo.PolicyExemptionDetailMappingUpdate @PolicyID, @ExemptionDetailIDList: the policy's exemption details become
-- those of the list.
CREATE OR REPLACE FUNCTION dbo.PolicyExemptionDetailMappingUpdate(policyid integer, exemptiondetailidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.PolicyExemptionDetail m WHERE m.PolicyID = $1;
    INSERT INTO dbo.PolicyExemptionDetail (PolicyID, ExemptionDetailID)
    SELECT DISTINCT $1, d::integer FROM unnest(string_to_array($2, ',')) AS d WHERE d <> '';
$$;
