<?xml version="1.0" encoding="utf-8"?>
<!--
  The migration report in English (the fallback of XmlResources.Transforms.GetMigrationReportTransform):
  reads a MigrationReport (EMLibraryMigrationReport.xsd) and writes it as text for the console.
  A MigrationReport-<culture>.xslt beside it renders the same report in another language.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:r="http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:variable name="nl" select="'&#10;'"/>

  <xsl:template match="/">
    <xsl:apply-templates select="r:MigrationReport"/>
  </xsl:template>

  <xsl:template match="r:MigrationReport">
    <xsl:text>EM Library migration report</xsl:text>
    <xsl:value-of select="$nl"/>
    <xsl:text>Server: </xsl:text>
    <xsl:value-of select="@hostName"/>
    <xsl:if test="@endpointAddress">
      <xsl:text> (</xsl:text>
      <xsl:value-of select="@endpointAddress"/>
      <xsl:text>)</xsl:text>
    </xsl:if>
    <xsl:value-of select="$nl"/>
    <xsl:text>Result: </xsl:text>
    <xsl:call-template name="result">
      <xsl:with-param name="result" select="@result"/>
    </xsl:call-template>
    <xsl:value-of select="$nl"/>
    <xsl:text>Started: </xsl:text>
    <xsl:value-of select="r:duration/@start"/>
    <xsl:value-of select="$nl"/>
    <xsl:text>Completed: </xsl:text>
    <xsl:choose>
      <xsl:when test="r:duration/@end and not(starts-with(r:duration/@end, '0001-01-01'))">
        <xsl:value-of select="r:duration/@end"/>
      </xsl:when>
      <xsl:otherwise>not completed</xsl:otherwise>
    </xsl:choose>
    <xsl:value-of select="$nl"/>

    <xsl:call-template name="section">
      <xsl:with-param name="title">Migrated legacy updating policies</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:MigratedLegacyUpdatingPolicy"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Legacy updating policies that were not migrated</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:SkippedLegacyUpdatingPolicy
                                             | r:warnings/*[starts-with(local-name(), 'LegacyUpdatingPolicy') or local-name() = 'DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated']
                                             | r:errors/*[starts-with(local-name(), 'LegacyUpdatingPolicy')]"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Created policies</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:CreatedUpdatingPolicy | r:actions/r:CreatedSubscriptionPolicy"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Upstream source</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:CreatedUpstreamPolicy"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Migrated CIDs</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:MigratedManagedCid | r:actions/r:MigratedUnmanagedCid"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Groups migrated</xsl:with-param>
      <xsl:with-param name="entries" select="r:actions/r:AppliedUpdatingPolicyToGroup"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Groups not migrated</xsl:with-param>
      <xsl:with-param name="entries" select="r:warnings/r:DidNotApplyUpdatingPolicyToGroup"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Published packages without CIDs</xsl:with-param>
      <xsl:with-param name="entries" select="r:warnings/r:EmLibraryPublishesPackageButHasNoCidForIt"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Other warnings</xsl:with-param>
      <xsl:with-param name="entries" select="r:warnings/*[not(self::r:DidNotApplyUpdatingPolicyToGroup or self::r:EmLibraryPublishesPackageButHasNoCidForIt
                                             or starts-with(local-name(), 'LegacyUpdatingPolicy') or local-name() = 'DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated')]"/>
    </xsl:call-template>
    <xsl:call-template name="section">
      <xsl:with-param name="title">Errors</xsl:with-param>
      <xsl:with-param name="entries" select="r:errors/*"/>
    </xsl:call-template>
  </xsl:template>

  <!-- A titled list; nothing when it has no entries. -->
  <xsl:template name="section">
    <xsl:param name="title"/>
    <xsl:param name="entries"/>
    <xsl:if test="$entries">
      <xsl:value-of select="$nl"/>
      <xsl:value-of select="$title"/>
      <xsl:text>:</xsl:text>
      <xsl:value-of select="$nl"/>
      <xsl:for-each select="$entries">
        <xsl:text>  </xsl:text>
        <xsl:apply-templates select="." mode="entry"/>
        <xsl:value-of select="$nl"/>
      </xsl:for-each>
    </xsl:if>
  </xsl:template>

  <xsl:template match="r:AppliedUpdatingPolicyToGroup" mode="entry">
    <xsl:value-of select="@group"/>
    <xsl:text>: updating policy </xsl:text>
    <xsl:value-of select="@updatingPolicy"/>
  </xsl:template>

  <xsl:template match="r:DidNotApplyUpdatingPolicyToGroup" mode="entry">
    <xsl:value-of select="@group"/>
    <xsl:text>: legacy updating policy </xsl:text>
    <xsl:value-of select="@legacyUpdatingPolicy"/>
    <xsl:text> was not applied</xsl:text>
  </xsl:template>

  <xsl:template match="r:MigratedLegacyUpdatingPolicy | r:SkippedLegacyUpdatingPolicy" mode="entry">
    <xsl:value-of select="@name"/>
  </xsl:template>

  <xsl:template match="r:CreatedUpdatingPolicy" mode="entry">
    <xsl:text>Updating policy </xsl:text>
    <xsl:value-of select="@name"/>
    <xsl:if test="@legacyUpdatingPolicy">
      <xsl:text> (from </xsl:text>
      <xsl:value-of select="@legacyUpdatingPolicy"/>
      <xsl:text>)</xsl:text>
    </xsl:if>
  </xsl:template>

  <xsl:template match="r:CreatedSubscriptionPolicy" mode="entry">
    <xsl:text>Subscription policy </xsl:text>
    <xsl:value-of select="@name"/>
  </xsl:template>

  <xsl:template match="r:CreatedUpstreamPolicy" mode="entry">
    <xsl:value-of select="@uri"/>
    <xsl:if test="@useEMLibraryProxySettings = 'true' or @useEMLibraryProxySettings = '1'">
      <xsl:text> (using the EM Library proxy settings)</xsl:text>
    </xsl:if>
  </xsl:template>

  <xsl:template match="r:MigratedManagedCid | r:MigratedUnmanagedCid" mode="entry">
    <xsl:variable name="cid" select="*[local-name() = 'cid']"/>
    <xsl:choose>
      <xsl:when test="$cid/*[local-name() = 'package']/@id">
        <xsl:value-of select="$cid/*[local-name() = 'package']/@id"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$cid/*[local-name() = 'share']/@uri"/>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:text> -> </xsl:text>
    <xsl:value-of select="*[local-name() = 'share']/@uri"/>
  </xsl:template>

  <xsl:template match="r:EmLibraryPublishesPackageButHasNoCidForIt" mode="entry">
    <xsl:variable name="package" select="*[local-name() = 'package']"/>
    <xsl:choose>
      <xsl:when test="$package/@id">
        <xsl:value-of select="$package/@id"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$package/@name"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Any other entry: its name, and the name it refers to if any. -->
  <xsl:template match="*" mode="entry">
    <xsl:value-of select="local-name()"/>
    <xsl:if test="@name">
      <xsl:text>: </xsl:text>
      <xsl:value-of select="@name"/>
    </xsl:if>
  </xsl:template>

  <xsl:template name="result">
    <xsl:param name="result"/>
    <xsl:choose>
      <xsl:when test="$result = 'NotRequired'">not required</xsl:when>
      <xsl:when test="$result = 'Abandoned'">abandoned</xsl:when>
      <xsl:when test="$result = 'Success'">succeeded</xsl:when>
      <xsl:when test="$result = 'PartialSuccess'">partly succeeded</xsl:when>
      <xsl:when test="$result = 'RecoverableFailure'">failed (it can be run again)</xsl:when>
      <xsl:when test="$result = 'Failure'">failed</xsl:when>
      <xsl:when test="$result = 'SuccessWithSuccessfulFirstUpdate'">succeeded, and the first update succeeded</xsl:when>
      <xsl:when test="$result = 'SuccessWithFailedFirstUpdate'">succeeded, but the first update failed</xsl:when>
      <xsl:otherwise>not available</xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
