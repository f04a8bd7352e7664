<?xml version="1.0" encoding="utf-8"?>
<!--
  Profile data to custom XML part sections (ProfileToCustomXmlConverter).
  Input: Transform with one Section per profile section (Profile, Author, Signer_n), each holding
  the serialized field containers (ArrayOfFieldContainer/FieldContainer with Field, Blob and
  InheritedBlob) and, for profiles, the Profile itself.
  Output: DataModel with one element per section, named after it, holding a node per field with
  the id $Prefix + section + "." + FieldId: Text fields as Text, Checkbox fields as CheckBox and
  Image fields as Image with the base64 blob (own blob before inherited one). Images are written
  only when their FieldId is listed in $IncludeImageIDs (';'-separated), or in signer sections
  when $WithSignerImage is true. A Profile adds the node section + ".Id".
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="no" />

  <xsl:param name="Prefix" select="''" />
  <xsl:param name="IncludeImageIDs" select="''" />
  <xsl:param name="WithSignerImage" select="false()" />

  <xsl:template match="/Transform">
    <DataModel>
      <xsl:apply-templates select="Section" />
    </DataModel>
  </xsl:template>

  <xsl:template match="Section">
    <xsl:variable name="section" select="@Name" />
    <xsl:element name="{$section}">
      <xsl:for-each select="ArrayOfFieldContainer/FieldContainer[Field]">
        <xsl:variable name="id" select="concat($Prefix, $section, '.', Field/FieldId)" />
        <xsl:choose>
          <xsl:when test="Field/FieldType = 'Image'">
            <xsl:variable name="content" select="(Blob/Content[normalize-space(.) != ''] | InheritedBlob/Content[normalize-space(.) != ''])[1]" />
            <xsl:if test="$content and (contains(concat(';', $IncludeImageIDs, ';'), concat(';', Field/FieldId, ';')) or (starts-with($section, 'Signer_') and $WithSignerImage))">
              <Image id="{$id}" label="{Field/FieldId}"><xsl:value-of select="$content" /></Image>
            </xsl:if>
          </xsl:when>
          <xsl:when test="Field/FieldType = 'Checkbox'">
            <CheckBox id="{$id}" label="{Field/FieldId}"><xsl:value-of select="Field/Checked = 'true'" /></CheckBox>
          </xsl:when>
          <xsl:otherwise>
            <Text id="{$id}" label="{Field/FieldId}"><xsl:value-of select="Field/Text" /></Text>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
      <xsl:for-each select="Profile/Id">
        <Text id="{concat($Prefix, $section, '.Id')}" label="Id"><xsl:value-of select="." /></Text>
      </xsl:for-each>
    </xsl:element>
  </xsl:template>
</xsl:stylesheet>
