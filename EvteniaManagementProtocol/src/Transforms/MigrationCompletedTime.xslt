<?xml version="1.0" encoding="utf-8"?>
<!--
  When the migration completed (xs:dateTime, UTC); nothing while it has not completed.
  Reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes text, one entry per line.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="/">
    <xsl:value-of select="r:MigrationReport/r:duration/@end"/>
  </xsl:template>
</xsl:stylesheet>
