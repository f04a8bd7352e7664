<?xml version="1.0" encoding="utf-8"?>
<!--
  User field mapping (UserFieldMappingConverter).
  Input: ConvertUserFields holding UserFields (one element per user property, named after it)
  followed by the mapping element. Each child of the mapping names one output field: its id
  attribute is the output name, its text the name of the user property to take, compared without
  case. With isText="true" the text itself is the value.
    <FieldMapping>
      <ContactElement id="FirstName">givenName</ContactElement>
      <ContactElement id="Country" isText="true">Switzerland</ContactElement>
    </FieldMapping>
  Output: MappedUserFields with one element per mapping entry, named by its id.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="no" />

  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'" />
  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'" />

  <xsl:template match="/ConvertUserFields">
    <MappedUserFields>
      <xsl:for-each select="*[not(self::UserFields)]/*[@id]">
        <xsl:variable name="source" select="translate(normalize-space(.), $upper, $lower)" />
        <xsl:element name="{@id}">
          <xsl:choose>
            <xsl:when test="@isText = 'true'">
              <xsl:value-of select="." />
            </xsl:when>
            <xsl:otherwise>
              <xsl:value-of select="/ConvertUserFields/UserFields/*[translate(local-name(), $upper, $lower) = $source][1]" />
            </xsl:otherwise>
          </xsl:choose>
        </xsl:element>
      </xsl:for-each>
    </MappedUserFields>
  </xsl:template>
</xsl:stylesheet>
