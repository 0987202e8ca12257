<?xml version="1.0" encoding="utf-8"?>
<!--
  The legacy updating policies that were not migrated (skipped, or reported by a warning or error that names a legacy updating policy): one name per line.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:for-each select="r:MigrationReport/r:actions/r:SkippedLegacyUpdatingPolicy
                          | r:MigrationReport/r:warnings/*[starts-with(local-name(), &quot;LegacyUpdatingPolicy&quot;) or local-name() = &quot;DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated&quot;]
                          | r:MigrationReport/r:errors/*[starts-with(local-name(), &quot;LegacyUpdatingPolicy&quot;)]">
      <xsl:value-of select="@name"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
