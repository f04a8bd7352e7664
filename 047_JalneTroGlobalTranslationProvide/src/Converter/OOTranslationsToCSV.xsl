<?xml version="1.0" encoding="utf-8"?>
<!-- TranslationMap (group/data/value[@lcid]/comment) to semicolon-separated text: a header row
     "group;keyword;<lcid>...;comment", then one row per data element. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" />
  <xsl:key name="lcid" match="value" use="@lcid" />
  <xsl:variable name="languages" select="//value[generate-id() = generate-id(key('lcid', @lcid)[1])]/@lcid" />

  <xsl:template match="/">
    <xsl:text>group;keyword;</xsl:text>
    <xsl:for-each select="$languages">
      <xsl:value-of select="." />
      <xsl:text>;</xsl:text>
    </xsl:for-each>
    <xsl:text>comment&#10;</xsl:text>
    <xsl:for-each select="//group/data">
      <xsl:variable name="data" select="." />
      <xsl:value-of select="../@name" />
      <xsl:text>;</xsl:text>
      <xsl:value-of select="@name" />
      <xsl:text>;</xsl:text>
      <xsl:for-each select="$languages">
        <xsl:value-of select="$data/value[@lcid = current()]" />
        <xsl:text>;</xsl:text>
      </xsl:for-each>
      <xsl:value-of select="comment" />
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
