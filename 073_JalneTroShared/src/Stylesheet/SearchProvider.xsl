<?xml version="1.0" encoding="utf-8"?>
<!--
  Helpers for the address providers: multi-line values and the keys of extended fields.
  Uses newline_intern from GlobalFunctions.xsl.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <!-- Extended fields listed here keep their plain key; all others get the dynamic prefix. -->
  <xsl:variable name="addressprovider_defaultExtendentFieldsIDs" select="'|DetailsColumnMapping|IsWritable|'"/>
  <xsl:variable name="addressprovider_defaultExtendentFieldsPrefix"></xsl:variable>
  <xsl:variable name="addressprovider_dynamicExtendentFieldsPrefix">Dynamic.</xsl:variable>

  <!--
    Writes the rows of text separated by newline_intern. A row is written only when some non-blank
    text follows it, unless lastRowView is 'true' in the first call.
  -->
  <xsl:template name="printRows">
    <xsl:param name="text"/>
    <xsl:param name="lastRowView"/>
    <xsl:param name="count"/>
    <xsl:variable name="normalized" select="normalize-space($text)"/>
    <xsl:variable name="firstRow">
      <xsl:choose>
        <xsl:when test="contains($normalized, $newline_intern)">
          <xsl:value-of select="normalize-space(substring-before($normalized, $newline_intern))"/>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$normalized"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$firstRow != ''">
      <xsl:if test="$lastRowView = 'true' or normalize-space(substring-after($normalized, $newline_intern)) != ''">
        <xsl:value-of select="$firstRow"/>
      </xsl:if>
    </xsl:if>
    <xsl:if test="contains($normalized, $newline_intern)">
      <xsl:value-of select="$newline_intern"/>
      <xsl:call-template name="printRows">
        <xsl:with-param name="text" select="substring-after($normalized, $newline_intern)"/>
        <xsl:with-param name="lastRowView" select="''"/>
        <xsl:with-param name="count">1</xsl:with-param>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- Carriage returns are dropped and line feeds become newline_intern; spaces are normalized. -->
  <xsl:template name="markLineBreaks">
    <xsl:param name="text"/>
    <xsl:variable name="cr"><xsl:text>&#13;</xsl:text></xsl:variable>
    <xsl:variable name="lf"><xsl:text>&#10;</xsl:text></xsl:variable>
    <xsl:value-of select="normalize-space(translate(translate($text, $cr, ''), $lf, $newline_intern))"/>
  </xsl:template>

</xsl:stylesheet>
