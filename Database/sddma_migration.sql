-- The update manager's bootstrap data as the host lists it (Evtenia.Management.Data.Sddma SddmServerSql.GetBootstrapData), beside sddma.sql's
-- servers. Values are parameters only.
CREATE SCHEMA IF NOT EXISTS dbo;

-- dbo.SDDMBootstrapDataGet: one row, one column: the bootstrap data that Evtenia.Management.Services.Sddma's BootstrapDataService keeps
-- (DataSourceEntry 'BootstrapData', bootstrapdata.xsd), each command with what the host lists of it: its subscription
-- group, the address of its bootstrapper, its distribution site, the server whose last status delivers to that site
-- with the result of that delivery, and the product line and version it installs. No data gives no commands.
CREATE OR REPLACE FUNCTION dbo.SDDMBootstrapDataGet()
RETURNS TABLE (BootstrapData text) LANGUAGE sql STABLE AS $$
    WITH ns AS (
        SELECT ARRAY[ARRAY['b', 'http://www.evtenia.com/xml/msys/bootstrapdata.xsd'],
                     ARRAY['s', 'http://www.evtenia.com/msys/sddm/sddm.xsd']] AS ns
    ), commands AS (
        SELECT c.cmd, c.n,
               (xpath('/b:bootstrapCommand/@subscriptionGroupId', c.cmd, ns.ns))[1]::text AS grp,
               (xpath('/b:bootstrapCommand/b:bootstrapper/*/@uri', c.cmd, ns.ns))[1]::text AS address,
               (xpath('/b:bootstrapCommand/b:distributionSite/*/@uri', c.cmd, ns.ns))[1]::text AS site,
               (xpath('/b:bootstrapCommand/b:productInstance/@productLine', c.cmd, ns.ns))[1]::text AS line,
               (xpath('/b:bootstrapCommand/b:productInstance/@version', c.cmd, ns.ns))[1]::text AS version
        FROM dbo.DataSourceEntry e, ns,
             unnest(xpath('/b:BootstrapData/b:bootstrapCommand', CASE WHEN xml_is_well_formed_document(ltrim(e.Data, chr(65279)))
                                                                       THEN ltrim(e.Data, chr(65279))::xml END, ns.ns))
                 WITH ORDINALITY AS c(cmd, n)
        WHERE e.DataSourceName = 'BootstrapData'
    ), deliveries AS (
        SELECT v.ComputerName AS publisher,
               (xpath('/s:distribution/s:distributionSite/*/@uri', d, ns.ns))[1]::text AS site,
               (xpath('/s:distribution/@deliveryResult', d, ns.ns))[1]::text AS result
        FROM dbo.SDDMServerView v, ns,
             -- Only the status's update manager block is read: the comparison results beside it name a namespace
             -- (com.evtenia\msys\csc) that PostgreSQL's XML parser refuses as no URI.
             substring(v.StatusXML from '<UpdateManagerStatus[ >].*</UpdateManagerStatus>') AS b(block),
             unnest(xpath('/s:UpdateManagerStatus/s:distributionGroup/s:distribution',
                          CASE WHEN xml_is_well_formed_document(b.block) THEN b.block::xml END, ns.ns)) AS d
    )
    SELECT xmlelement(name "BootstrapData", xmlattributes('http://www.evtenia.com/xml/msys/bootstrapdata.xsd' AS xmlns),
               (SELECT xmlagg(xmlelement(name "bootstrapCommand",
                          xmlattributes(c.grp AS "subscriptionGroupId", p.publisher AS publisher, c.address AS address,
                                        c.site AS "distributionAddress", p.result AS "deliveryResult",
                                        c.line AS "productLine", c.version AS version),
                          (SELECT xmlagg(child) FROM unnest(xpath('/b:bootstrapCommand/*', c.cmd, ns.ns)) AS child))
                          ORDER BY c.n)
                FROM commands c CROSS JOIN ns
                LEFT JOIN LATERAL (SELECT d.publisher, d.result FROM deliveries d WHERE d.site = c.site
                                   ORDER BY d.publisher LIMIT 1) p ON true))::text
$$;
