<?xml version="1.0" encoding="utf-8"?>
<!--
  The packages the EM Library publishes but has no CID for: the package id (else its name), one per line.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:for-each select="r:MigrationReport/r:warnings/r:EmLibraryPublishesPackageButHasNoCidForIt">
      <xsl:variable name="package" select="*[local-name() = &quot;package&quot;]"/>
      <xsl:choose>
        <xsl:when test="$package/@id">
          <xsl:value-of select="$package/@id"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="$package/@name"/>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
