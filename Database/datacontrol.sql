-- Data control's content conditions ("content control lists"), rules, the rules' links to content conditions with
-- their quantities, tags and the policies' rules (Evtenia.Management.Data.DataControl ContentConditionDataDefinition, RuleDataDefinition,
-- RuleCclDataDefinition, TagDataDefinition, DataControlPolicyDataDefinition), with one function (schema dbo) per
-- stored procedure that Evtenia.Management.Data.DataControl calls for them. CRUD follows data.sql's conventions (the new key in output ID; status 22
-- for a key that names no row). Relation fetches take the parent's key and return the child rows; relation updates
-- take the parent's key and the children's keys as "7,12," (trailing comma, "" for none) and replace the parent's
-- links. dbo.Policy (policy.sql) loads after this file, so what reads it is plpgsql and PolicyID has no foreign key.
-- Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

-- Content conditions, custom and predefined; Configuration is the condition's XML.
CREATE TABLE IF NOT EXISTS dbo.ContentControlList (
    ID                serial PRIMARY KEY,
    Name              varchar(128),
    Comment           varchar(256),
    Configuration     text,
    IsCustomCondition boolean NOT NULL DEFAULT false
);

-- Rules (RuleType 0 file rule, 1 content rule); Configuration is the rule's XML.
CREATE TABLE IF NOT EXISTS dbo.Rule (
    ID            serial PRIMARY KEY,
    GUID          varchar(38),
    Name          varchar(128),
    Comment       varchar(256),
    RuleType      integer NOT NULL,
    Configuration text,
    ApplyToAll    boolean NOT NULL DEFAULT false
);

-- A content rule's link to one content condition, with the quantity of matches it asks for.
CREATE TABLE IF NOT EXISTS dbo.RuleContentControlList (
    ID       serial PRIMARY KEY,
    Quantity integer NOT NULL DEFAULT 0
);

-- The links of each rule, and the content condition of each link.
CREATE TABLE IF NOT EXISTS dbo.RuleRuleContentControlList (
    RuleID                   integer NOT NULL REFERENCES dbo.Rule (ID) ON DELETE CASCADE,
    RuleContentControlListID integer NOT NULL REFERENCES dbo.RuleContentControlList (ID) ON DELETE CASCADE,
    PRIMARY KEY (RuleID, RuleContentControlListID)
);

CREATE TABLE IF NOT EXISTS dbo.RuleContentControlListContentControlList (
    RuleContentControlListID integer NOT NULL REFERENCES dbo.RuleContentControlList (ID) ON DELETE CASCADE,
    ContentControlListID     integer NOT NULL REFERENCES dbo.ContentControlList (ID) ON DELETE CASCADE,
    PRIMARY KEY (RuleContentControlListID, ContentControlListID)
);

-- The rules of each data control policy.
CREATE TABLE IF NOT EXISTS dbo.PolicyRule (
    PolicyID integer NOT NULL,
    RuleID   integer NOT NULL REFERENCES dbo.Rule (ID) ON DELETE CASCADE,
    PRIMARY KEY (PolicyID, RuleID)
);

-- Tags (a tag value of a tag category) and the tags of each content condition.
CREATE TABLE IF NOT EXISTS dbo.Tag (
    ID         serial PRIMARY KEY,
    CategoryID integer NOT NULL,
    TagID      integer NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.ContentControlListTag (
    ContentControlListID integer NOT NULL REFERENCES dbo.ContentControlList (ID) ON DELETE CASCADE,
    TagID                integer NOT NULL REFERENCES dbo.Tag (ID) ON DELETE CASCADE,
    PRIMARY KEY (ContentControlListID, TagID)
);

-- dbo.ContentControlListAdd @Name, @Comment, @Configuration, @IsCustomCondition, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.ContentControlListAdd(
    name              varchar DEFAULT NULL,
    comment           varchar DEFAULT NULL,
    configuration     text    DEFAULT NULL,
    iscustomcondition boolean DEFAULT false,
    OUT id            integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.ContentControlList (Name, Comment, Configuration, IsCustomCondition) VALUES ($1, $2, $3, $4) RETURNING ID
$$;

-- dbo.ContentControlListGet @ID: the condition's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.ContentControlListGet(id integer)
RETURNS SETOF dbo.ContentControlList LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.ContentControlList c WHERE c.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'content condition % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ContentControlListUpdate @ID, @Name, @Comment, @Configuration (left out by the description variant: kept),
-- @IsCustomCondition; status 22 when there is no such condition.
CREATE OR REPLACE FUNCTION dbo.ContentControlListUpdate(
    id                integer,
    name              varchar DEFAULT NULL,
    comment           varchar DEFAULT NULL,
    configuration     text    DEFAULT NULL,
    iscustomcondition boolean DEFAULT false)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.ContentControlList c SET Name = $2, Comment = $3, Configuration = COALESCE($4, c.Configuration),
        IsCustomCondition = $5 WHERE c.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'content condition % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ContentControlListDelete @ID; status 22 when there is no such condition. A condition created and deleted before
-- the save comes with its negative temporary key (Evtenia.Management.Data UnitOfWorkObject.State: Deleted before New) and deletes nothing.
CREATE OR REPLACE FUNCTION dbo.ContentControlListDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.ContentControlList c WHERE c.ID = $1;
    IF NOT FOUND AND $1 > 0 THEN
        RAISE EXCEPTION 'content condition % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ContentControlListGetAll: every condition, in key order.
CREATE OR REPLACE FUNCTION dbo.ContentControlListGetAll()
RETURNS SETOF dbo.ContentControlList LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ContentControlList c ORDER BY c.ID
$$;

-- dbo.ContentControlListDescriptionGetAll: every condition without its configuration.
CREATE OR REPLACE FUNCTION dbo.ContentControlListDescriptionGetAll()
RETURNS TABLE (ID integer, Name varchar, Comment varchar, IsCustomCondition boolean) LANGUAGE sql STABLE AS $$
    SELECT c.ID, c.Name, c.Comment, c.IsCustomCondition FROM dbo.ContentControlList c ORDER BY c.ID
$$;

-- dbo.RuleContentControlListsGet @RuleId: the content conditions that the rule's links name.
CREATE OR REPLACE FUNCTION dbo.RuleContentControlListsGet(ruleid integer)
RETURNS SETOF dbo.ContentControlList LANGUAGE sql STABLE AS $$
    SELECT DISTINCT c.* FROM dbo.ContentControlList c
    JOIN dbo.RuleContentControlListContentControlList l ON l.ContentControlListID = c.ID
    JOIN dbo.RuleRuleContentControlList r ON r.RuleContentControlListID = l.RuleContentControlListID
    WHERE r.RuleID = $1 ORDER BY c.ID
$$;

-- dbo.ContentControlListRulenamesGetAll @ContentControlListID: name and key of each rule that links the condition.
CREATE OR REPLACE FUNCTION dbo.ContentControlListRulenamesGetAll(contentcontrollistid integer)
RETURNS TABLE (Name varchar, ID integer) LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ru.Name, ru.ID FROM dbo.Rule ru
    JOIN dbo.RuleRuleContentControlList r ON r.RuleID = ru.ID
    JOIN dbo.RuleContentControlListContentControlList l ON l.RuleContentControlListID = r.RuleContentControlListID
    WHERE l.ContentControlListID = $1 ORDER BY ru.ID
$$;

-- dbo.ContentControlListPolicynamesGetAll @ContentControlListID: name and key of each policy holding a rule that
-- links the condition.
CREATE OR REPLACE FUNCTION dbo.ContentControlListPolicynamesGetAll(contentcontrollistid integer)
RETURNS TABLE (Name varchar, ID integer) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT DISTINCT p.Name, p.ID FROM dbo.Policy p
    JOIN dbo.PolicyRule pr ON pr.PolicyID = p.ID
    JOIN dbo.RuleRuleContentControlList r ON r.RuleID = pr.RuleID
    JOIN dbo.RuleContentControlListContentControlList l ON l.RuleContentControlListID = r.RuleContentControlListID
    WHERE l.ContentControlListID = $1 ORDER BY p.ID;
END
$$;

-- dbo.RuleAdd @GUID, @Name, @Comment, @RuleType, @Configuration, @ApplyToAll, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.RuleAdd(
    guid          varchar DEFAULT NULL,
    name          varchar DEFAULT NULL,
    comment       varchar DEFAULT NULL,
    ruletype      integer DEFAULT 0,
    configuration text    DEFAULT NULL,
    applytoall    boolean DEFAULT false,
    OUT id        integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.Rule (GUID, Name, Comment, RuleType, Configuration, ApplyToAll) VALUES ($1, $2, $3, $4, $5, $6) RETURNING ID
$$;

-- dbo.RuleGet @ID: the rule's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.RuleGet(id integer)
RETURNS SETOF dbo.Rule LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Rule r WHERE r.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'rule % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.RuleUpdate @ID, @GUID, @Name, @Comment, @RuleType, @Configuration, @ApplyToAll (the description variant leaves
-- out GUID and Configuration: kept); status 22 when there is no such rule.
CREATE OR REPLACE FUNCTION dbo.RuleUpdate(
    id            integer,
    guid          varchar DEFAULT NULL,
    name          varchar DEFAULT NULL,
    comment       varchar DEFAULT NULL,
    ruletype      integer DEFAULT 0,
    configuration text    DEFAULT NULL,
    applytoall    boolean DEFAULT false)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Rule r SET GUID = COALESCE($2, r.GUID), Name = $3, Comment = $4, RuleType = $5,
        Configuration = COALESCE($6, r.Configuration), ApplyToAll = $7 WHERE r.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'rule % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.RuleDelete @ID; status 22 when there is no such rule.
CREATE OR REPLACE FUNCTION dbo.RuleDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.Rule r WHERE r.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'rule % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.RuleDescriptionGetAll: every rule without its GUID and configuration.
CREATE OR REPLACE FUNCTION dbo.RuleDescriptionGetAll()
RETURNS TABLE (ID integer, Name varchar, Comment varchar, RuleType integer, ApplyToAll boolean) LANGUAGE sql STABLE AS $$
    SELECT r.ID, r.Name, r.Comment, r.RuleType, r.ApplyToAll FROM dbo.Rule r ORDER BY r.ID
$$;

-- dbo.RulePolicyNamesGet @RuleID: name and key of each policy holding the rule.
CREATE OR REPLACE FUNCTION dbo.RulePolicyNamesGet(ruleid integer)
RETURNS TABLE (Name varchar, ID integer) LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT p.Name, p.ID FROM dbo.Policy p JOIN dbo.PolicyRule pr ON pr.PolicyID = p.ID
    WHERE pr.RuleID = $1 ORDER BY p.ID;
END
$$;

-- dbo.PolicyRulesGet @PolicyID: the rules of the policy.
CREATE OR REPLACE FUNCTION dbo.PolicyRulesGet(policyid integer)
RETURNS SETOF dbo.Rule LANGUAGE sql STABLE AS $$
    SELECT r.* FROM dbo.Rule r JOIN dbo.PolicyRule pr ON pr.RuleID = r.ID WHERE pr.PolicyID = $1 ORDER BY r.ID
$$;

-- dbo.PolicyRuleMappingUpdate @PolicyID, @RuleIDList: the policy's rules become those of the list.
CREATE OR REPLACE FUNCTION dbo.PolicyRuleMappingUpdate(policyid integer, ruleidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.PolicyRule m WHERE m.PolicyID = $1;
    INSERT INTO dbo.PolicyRule (PolicyID, RuleID)
    SELECT DISTINCT $1, d::integer FROM unnest(string_to_array($2, ',')) AS d WHERE d <> '';
$$;

-- dbo.RuleContentControlListAdd @Quantity, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.RuleContentControlListAdd(quantity integer DEFAULT 0, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.RuleContentControlList (Quantity) VALUES ($1) RETURNING ID
$$;

-- dbo.RuleContentControlListGet @ID: the link's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.RuleContentControlListGet(id integer)
RETURNS SETOF dbo.RuleContentControlList LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.RuleContentControlList l WHERE l.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'rule content condition link % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.RuleContentControlListUpdate @ID, @Quantity; status 22 when there is no such link.
CREATE OR REPLACE FUNCTION dbo.RuleContentControlListUpdate(id integer, quantity integer DEFAULT 0)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.RuleContentControlList l SET Quantity = $2 WHERE l.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'rule content condition link % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.RuleContentControlListDelete @ID. A key that names no row deletes nothing: a saved rule is rewritten as a copy
-- whose new links (negative temporary keys, never written) are dropped in the same save (Evtenia.Management.DataControl PersistentContentRule).
CREATE OR REPLACE FUNCTION dbo.RuleContentControlListDelete(id integer)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.RuleContentControlList l WHERE l.ID = $1
$$;

-- dbo.RuleRuleCCLMappingsGet @RuleID: the links of the rule.
CREATE OR REPLACE FUNCTION dbo.RuleRuleCCLMappingsGet(ruleid integer)
RETURNS SETOF dbo.RuleContentControlList LANGUAGE sql STABLE AS $$
    SELECT l.* FROM dbo.RuleContentControlList l JOIN dbo.RuleRuleContentControlList r ON r.RuleContentControlListID = l.ID
    WHERE r.RuleID = $1 ORDER BY l.ID
$$;

-- dbo.RuleRuleCCLListMappingUpdate @RuleID, @RuleContentControlListIDList: the rule's links become those of the list.
CREATE OR REPLACE FUNCTION dbo.RuleRuleCCLListMappingUpdate(ruleid integer, rulecontentcontrollistidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.RuleRuleContentControlList m WHERE m.RuleID = $1;
    INSERT INTO dbo.RuleRuleContentControlList (RuleID, RuleContentControlListID)
    SELECT DISTINCT $1, d::integer FROM unnest(string_to_array($2, ',')) AS d WHERE d <> '';
$$;

-- dbo.RuleCCLCCLGet @RuleContentControlListID: the content condition of the link.
CREATE OR REPLACE FUNCTION dbo.RuleCCLCCLGet(rulecontentcontrollistid integer)
RETURNS SETOF dbo.ContentControlList LANGUAGE sql STABLE AS $$
    SELECT c.* FROM dbo.ContentControlList c JOIN dbo.RuleContentControlListContentControlList l ON l.ContentControlListID = c.ID
    WHERE l.RuleContentControlListID = $1 ORDER BY c.ID
$$;

-- dbo.RuleCCLCCLListMappingUpdate @RuleContentControlListID, @ContentControlListIDList: the link's content condition
-- becomes the one of the list.
CREATE OR REPLACE FUNCTION dbo.RuleCCLCCLListMappingUpdate(rulecontentcontrollistid integer, contentcontrollistidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.RuleContentControlListContentControlList m WHERE m.RuleContentControlListID = $1;
    INSERT INTO dbo.RuleContentControlListContentControlList (RuleContentControlListID, ContentControlListID)
    SELECT DISTINCT $1, d::integer FROM unnest(string_to_array($2, ',')) AS d WHERE d <> '';
$$;

-- dbo.TagAdd @CategoryID, @TagID, @ID OUTPUT
CREATE OR REPLACE FUNCTION dbo.TagAdd(categoryid integer, tagid integer, OUT id integer)
LANGUAGE sql AS $$
    INSERT INTO dbo.Tag (CategoryID, TagID) VALUES ($1, $2) RETURNING ID
$$;

-- dbo.TagGet @ID: the tag's row; status 22 when there is none.
CREATE OR REPLACE FUNCTION dbo.TagGet(id integer)
RETURNS SETOF dbo.Tag LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT * FROM dbo.Tag t WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'tag % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.TagUpdate @ID, @CategoryID, @TagID; status 22 when there is no such tag.
CREATE OR REPLACE FUNCTION dbo.TagUpdate(id integer, categoryid integer, tagid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.Tag t SET CategoryID = $2, TagID = $3 WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'tag % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.TagDelete @ID; status 22 when there is no such tag.
CREATE OR REPLACE FUNCTION dbo.TagDelete(id integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM dbo.Tag t WHERE t.ID = $1;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'tag % not found', $1 USING ERRCODE = 'R0022';
    END IF;
END
$$;

-- dbo.ContentControlListTagMappingsGet @ContentControlListID: the tags of the condition.
CREATE OR REPLACE FUNCTION dbo.ContentControlListTagMappingsGet(contentcontrollistid integer)
RETURNS SETOF dbo.Tag LANGUAGE sql STABLE AS $$
    SELECT t.* FROM dbo.Tag t JOIN dbo.ContentControlListTag m ON m.TagID = t.ID WHERE m.ContentControlListID = $1 ORDER BY t.ID
$$;

-- dbo.ContentControlListTagMappingUpdate @ContentControlListID, @TagIDList: the condition's tags become those of the
-- list.
CREATE OR REPLACE FUNCTION dbo.ContentControlListTagMappingUpdate(contentcontrollistid integer, tagidlist varchar)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ContentControlListTag m WHERE m.ContentControlListID = $1;
    INSERT INTO dbo.ContentControlListTag (ContentControlListID, TagID)
    SELECT DISTINCT $1, d::integer FROM unnest(string_to_array($2, ',')) AS d WHERE d <> '';
$$;
