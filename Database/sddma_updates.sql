-- The update manager's subscription data (Evtenia.Management.Services.Sddma SubscriptionDataProvider, through Evtenia.Management.Data.Sddma's ServerDao): read from the
-- servers (sddma.sql) and the server policies they keep in dbo.ComputerBasedPolicy. Loads after sddma.sql.

-- dbo.SDDMSubscriptionDataGet: the subscription data (subscriptiondata.xsd). Each server is a publisher; each
-- subscription group of a server's subscription policy (type 12) that names a subscription policy (its identityTag; the
-- update manager's own and predefined groups name none) is a subscription that the server consumes, named
-- after its subscription policy (dbo.Policy); each distribution group is a distribution of that subscription by the
-- server to a target site: the server's default share for site "DEFAULT", else the target site of that id in its
-- downstream policy (type 10). The policy XML is stored as Evtenia.Management.Services.Sddma writes it: a byte order mark and a UTF-16 declaration,
-- which are dropped, then the policy.
CREATE OR REPLACE FUNCTION dbo.SDDMSubscriptionDataGet()
RETURNS TABLE (SubscriptionData text) LANGUAGE sql STABLE AS $$
    WITH servers AS (
        SELECT s.IdentityTag AS tag, c.Name AS name
        FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID
        WHERE coalesce(s.IdentityTag, '') <> ''),
    configurations AS (
        SELECT p.Name AS server, p.Type AS type,
               regexp_replace(p.PolicyXML, '^[\s\uFEFF]*(<\?xml[^>]*\?>)?', '')::xml AS doc
        FROM dbo.ComputerBasedPolicy p WHERE p.Type IN (10, 12) AND coalesce(p.PolicyXML, '') <> ''),
    groups AS (
        SELECT k.server, (xpath('/*/@id', g))[1]::text AS id, (xpath('/*/@identityTag', g))[1]::text AS subscription
        FROM configurations k, unnest(xpath('//*[local-name()="subscriptionGroup"]', k.doc)) AS g
        WHERE k.type = 12 AND xpath_exists('/*/@identityTag', g)),
    sites AS (
        SELECT k.server, (xpath('/*/@id', t))[1]::text AS id, (xpath('/*/*/@uri', t))[1]::text AS address
        FROM configurations k, unnest(xpath('//*[local-name()="targetSite"]', k.doc)) AS t
        WHERE k.type = 10
        UNION ALL
        SELECT v.tag, 'DEFAULT', '\\' || v.name || '\EvteniaUpdate' FROM servers v),
    distributions AS (
        SELECT k.server, (xpath('/*/@subscriptionGroupId', d))[1]::text AS groupid, (xpath('/*/@siteId', d))[1]::text AS siteid
        FROM configurations k, unnest(xpath('//*[local-name()="distributionGroup"]', k.doc)) AS d
        WHERE k.type = 12)
    SELECT xmlelement(name "SubscriptionData",
               xmlattributes('http://www.evtenia.com/xml/msys/subscriptiondata.xsd' AS xmlns),
               xmlelement(name publishers,
                   (SELECT xmlagg(xmlelement(name publisher, xmlattributes(v.tag AS "identityTag", v.name))) FROM servers v)),
               xmlelement(name subscriptions,
                   (SELECT xmlagg(xmlelement(name subscription, xmlattributes(g.subscription AS "identityTag",
                                             p.Name AS name, g.id AS "shortTag", g.server AS consumer)))
                    FROM groups g LEFT JOIN dbo.Policy p ON p.IdentityTag = g.subscription)),
               xmlelement(name distributions,
                   (SELECT xmlagg(xmlelement(name distribution, xmlattributes(d.server AS publisher,
                                             g.subscription AS subscription, d.siteid AS "siteId", t.address)))
                    FROM distributions d JOIN groups g ON g.server = d.server AND g.id = d.groupid
                    LEFT JOIN sites t ON t.server = d.server AND t.id = d.siteid))
           )::text
$$;
