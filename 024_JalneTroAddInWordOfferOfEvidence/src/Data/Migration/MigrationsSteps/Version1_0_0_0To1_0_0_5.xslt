<?xml version="1.0" encoding="utf-8"?>
<!-- Data version 1.0.0.0 to 1.0.0.5: adds the evidence number settings with their defaults. -->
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
      <xsl:if test="not(NumberPerType)">
        <NumberPerType>true</NumberPerType>
      </xsl:if>
      <xsl:if test="not(StartNumber)">
        <StartNumber>1</StartNumber>
      </xsl:if>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
