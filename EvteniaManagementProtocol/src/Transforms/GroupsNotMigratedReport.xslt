<?xml version="1.0" encoding="utf-8"?>
<!--
  The groups whose legacy updating policy was not applied: the group, a tab, and the legacy updating policy. Server.SetMigrationReportDetail reads the same form back.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:for-each select="r:MigrationReport/r:warnings/r:DidNotApplyUpdatingPolicyToGroup">
      <xsl:value-of select="@group"/>
      <xsl:text>&#9;</xsl:text>
      <xsl:value-of select="@legacyUpdatingPolicy"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
