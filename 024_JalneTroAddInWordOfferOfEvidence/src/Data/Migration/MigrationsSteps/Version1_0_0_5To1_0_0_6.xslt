<?xml version="1.0" encoding="utf-8"?>
<!-- Data version 1.0.0.5 to 1.0.0.6: adds the setting for inserting references with its default. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="CurrentLCID" />

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>

  <xsl:template match="/OfferOfEvidenceDataRoot">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
      <xsl:if test="not(InsertionBehaviour)">
        <InsertionBehaviour>InsertOneCompletlyThenCREF</InsertionBehaviour>
      </xsl:if>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
