<?xml version="1.0" encoding="utf-8"?>
<!--
  The CIDs (legacy distribution points) that were migrated: the CID (its package id, else its share address), a tab, and the share it now maps to.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:for-each select="r:MigrationReport/r:actions/r:MigratedManagedCid | r:MigrationReport/r:actions/r:MigratedUnmanagedCid">
      <xsl:variable name="cid" select="*[local-name() = &quot;cid&quot;]"/>
      <xsl:choose>
        <xsl:when test="$cid/*[local-name() = &quot;package&quot;]/@id">
          <xsl:value-of select="$cid/*[local-name() = &quot;package&quot;]/@id"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="$cid/*[local-name() = &quot;share&quot;]/@uri"/>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:text>&#9;</xsl:text>
      <xsl:value-of select="*[local-name() = &quot;share&quot;]/@uri"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
