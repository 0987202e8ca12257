<?xml version="1.0" encoding="utf-8"?>
<!--
  Constraint check of an update manager EntityEvent, run after schema validation
  (SddmaScribe with constraints on). Any text it writes is reported as a constraint error, so it
  writes nothing for a valid document: the schema already checks everything an EntityEvent must
  satisfy.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/"/>
</xsl:stylesheet>
