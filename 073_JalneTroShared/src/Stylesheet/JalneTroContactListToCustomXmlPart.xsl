<?xml version="1.0" encoding="utf-8"?>
<!--
  Contact list to custom XML part section (ContactListToCustomXmlPartConverter).
  Input: ConvertParameterContacts (GlobalViewOptions with the salutation value lists, and the
  ContactItem elements). Output: a CustomContentSection as XmlSerializer writes it, holding one
  data node per value of the contact: the first contact, or the first selected one when
  GlobalViewOptions/@OutputFilter is "selected".
  Node ids are $Prefix plus the element path below ContactItem joined by dots, e.g.
  "Person.Address.City"; an attribute adds its name ("Person.Address.City.ZipCode"). Person
  SalutationShort, Salutation and Greeting become editable combo boxes offering the matching
  value list; the company name lines become one multi-line text; communications are keyed by type
  ("Person.Communication.Email_direct"); extended fields by key ("ExtendedField.Color").
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
                exclude-result-prefixes="xsl">
  <xsl:output method="xml" encoding="utf-8" indent="no" />

  <xsl:param name="Prefix" select="''" />

  <xsl:template match="/ConvertParameterContacts">
    <CustomContentSection>
      <DataNodes>
        <xsl:choose>
          <xsl:when test="GlobalViewOptions/@OutputFilter = 'selected'">
            <xsl:apply-templates select="ContactItem[@Selected = 'true'][1]" />
          </xsl:when>
          <xsl:otherwise>
            <xsl:apply-templates select="ContactItem[1]" />
          </xsl:otherwise>
        </xsl:choose>
      </DataNodes>
      <DataNodeGroups />
    </CustomContentSection>
  </xsl:template>

  <xsl:template match="ContactItem">
    <xsl:apply-templates select="Person | AdditionalPerson | Company | Transmission" mode="node" />
    <xsl:for-each select="ExtendentFields/Item">
      <xsl:call-template name="text">
        <xsl:with-param name="id" select="concat('ExtendedField.', @Key)" />
        <xsl:with-param name="label" select="@Key" />
        <xsl:with-param name="value" select="." />
      </xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <!-- Elements with child elements: their children, one level down the path. -->
  <xsl:template match="*[*]" mode="node">
    <xsl:apply-templates select="@*[namespace-uri() = '']" mode="node" />
    <xsl:apply-templates select="*" mode="node" />
  </xsl:template>

  <!-- Leaf elements: one text node, and one for each attribute. -->
  <xsl:template match="*" mode="node">
    <xsl:call-template name="text">
      <xsl:with-param name="id"><xsl:call-template name="path" /></xsl:with-param>
      <xsl:with-param name="label" select="local-name()" />
      <xsl:with-param name="value" select="." />
    </xsl:call-template>
    <xsl:apply-templates select="@*[namespace-uri() = '']" mode="node" />
  </xsl:template>

  <xsl:template match="@*" mode="node">
    <xsl:call-template name="text">
      <xsl:with-param name="id">
        <xsl:for-each select=".."><xsl:call-template name="path" /></xsl:for-each>
        <xsl:value-of select="concat('.', local-name())" />
      </xsl:with-param>
      <xsl:with-param name="label" select="local-name()" />
      <xsl:with-param name="value" select="." />
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="Picture" mode="node" priority="1" />

  <xsl:template match="CompanyName" mode="node" priority="1">
    <xsl:call-template name="text">
      <xsl:with-param name="id"><xsl:call-template name="path" /></xsl:with-param>
      <xsl:with-param name="label" select="local-name()" />
      <xsl:with-param name="value">
        <xsl:for-each select="Line">
          <xsl:if test="position() > 1"><xsl:text>&#10;</xsl:text></xsl:if>
          <xsl:value-of select="." />
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <!-- The first communication of each type. -->
  <xsl:template match="Communication" mode="node" priority="1">
    <xsl:if test="not(@Type = preceding-sibling::Communication/@Type)">
      <xsl:call-template name="text">
        <xsl:with-param name="id">
          <xsl:call-template name="path" />
          <xsl:value-of select="concat('.', @Type)" />
        </xsl:with-param>
        <xsl:with-param name="label" select="@Type" />
        <xsl:with-param name="value" select="." />
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template match="Person/SalutationShort | Person/Salutation | Person/Greeting" mode="node" priority="1">
    <xsl:variable name="name" select="local-name()" />
    <CustomDataNode xsi:type="ComboBoxNode" Label="{$name}" SelectedValue="{.}" IsEditable="true">
      <xsl:attribute name="Id"><xsl:call-template name="path" /></xsl:attribute>
      <ListItems>
        <xsl:for-each select="/ConvertParameterContacts/GlobalViewOptions/ValueList/*[local-name() = $name]/Value[not(. = preceding-sibling::Value)]">
          <item>
            <key><string><xsl:value-of select="." /></string></key>
            <value><string><xsl:value-of select="." /></string></value>
          </item>
        </xsl:for-each>
      </ListItems>
    </CustomDataNode>
  </xsl:template>

  <!-- $Prefix and the names of the element and its ancestors below ContactItem, joined by dots. -->
  <xsl:template name="path">
    <xsl:value-of select="$Prefix" />
    <xsl:for-each select="ancestor-or-self::*[ancestor::ContactItem]">
      <xsl:if test="position() > 1">.</xsl:if>
      <xsl:value-of select="local-name()" />
    </xsl:for-each>
  </xsl:template>

  <xsl:template name="text">
    <xsl:param name="id" />
    <xsl:param name="label" />
    <xsl:param name="value" />
    <CustomDataNode xsi:type="TextNode" Id="{$id}" Label="{$label}">
      <xsl:value-of select="$value" />
    </CustomDataNode>
  </xsl:template>
</xsl:stylesheet>
