<?xml version="1.0" encoding="utf-8"?>
<!-- Data version 1.1.6.1 to 1.1.7.0: ShowHugeDocWarnings is a user setting, not part of the data, which is copied as it is. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="CurrentLCID" />

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>

</xsl:stylesheet>
