<?xml version="1.0" encoding="utf-8"?>
<!--
  Whether the EM Library update schedule was migrated (as update tasks): true when the migration succeeded and no warning says the schedules could not be converted, false otherwise.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:variable name="report" select="r:MigrationReport"/>
    <xsl:choose>
      <xsl:when test="starts-with($report/@result, &quot;Success&quot;) or $report/@result = &quot;PartialSuccess&quot;">
        <xsl:choose>
          <xsl:when test="$report/r:warnings/r:CouldNotConvertEMLibrarySchedules">false</xsl:when>
          <xsl:otherwise>true</xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>false</xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
