<?xml version="1.0" encoding="utf-8"?>
<!--
  Document parameter section shell (DocumentParameterConverter).
  Input: a CustomContentSection, either from the configuration (DataNodes holding Text, Label,
  CheckBox ... elements, plus Arguments) or serialized from a CustomContentSection object
  (DataNodes holding CustomDataNode elements with xsi:type).
  Output: a serialized CustomContentSection with the section's attributes, named $Prefix when one
  is given, holding only the already serialized CustomDataNode elements and node groups. The
  converter appends the configuration's other data nodes itself.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="no" />

  <xsl:param name="Prefix" select="''" />

  <xsl:template match="/CustomContentSection">
    <CustomContentSection>
      <xsl:copy-of select="@*" />
      <xsl:if test="string($Prefix) != ''">
        <xsl:attribute name="Name"><xsl:value-of select="$Prefix" /></xsl:attribute>
      </xsl:if>
      <DataNodes>
        <xsl:copy-of select="DataNodes/CustomDataNode" />
      </DataNodes>
      <xsl:copy-of select="DataNodeGroups" />
    </CustomContentSection>
  </xsl:template>
</xsl:stylesheet>
