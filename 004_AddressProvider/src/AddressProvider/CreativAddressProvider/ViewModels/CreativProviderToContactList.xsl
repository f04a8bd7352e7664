<?xml version="1.0" encoding="utf-8"?>
<!--
  Creativ search result (the serialized CreativTable: one CreativRow per address with its named cells and the
  service's response for that row) to a ContactList. A row with a firm is a company, with a last name a person,
  with both a person of a company. The row's response is kept as the provider data "OM Creativ".
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/CreativTable">
    <ContactList>
      <xsl:apply-templates select="Rows/CreativRow"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="CreativRow">
    <xsl:variable name="firm" select="Cells/CreativCell[Name='Firm']/Value"/>
    <xsl:variable name="lastName" select="Cells/CreativCell[Name='LastName']/Value"/>
    <ContactItem id="{Cells/CreativCell[Name='CustomerNo']/Value}">
      <AddressType>
        <xsl:choose>
          <xsl:when test="string($firm) and string($lastName)">CompanyAndPersonData</xsl:when>
          <xsl:when test="string($firm)">CompanyData</xsl:when>
          <xsl:otherwise>PersonData</xsl:otherwise>
        </xsl:choose>
      </AddressType>
      <xsl:if test="string($firm)">
        <Company>
          <CompanyName><Line><xsl:value-of select="$firm"/></Line></CompanyName>
          <xsl:call-template name="address"/>
          <xsl:call-template name="communication">
            <xsl:with-param name="phone">Phone_central</xsl:with-param>
            <xsl:with-param name="email">Email_central</xsl:with-param>
          </xsl:call-template>
        </Company>
      </xsl:if>
      <xsl:if test="string($lastName)">
        <Person>
          <LastName><xsl:value-of select="$lastName"/></LastName>
          <FirstName><xsl:value-of select="Cells/CreativCell[Name='FirstName']/Value"/></FirstName>
          <xsl:call-template name="address"/>
          <xsl:call-template name="communication">
            <xsl:with-param name="phone">Phone_direct</xsl:with-param>
            <xsl:with-param name="email">Email_direct</xsl:with-param>
          </xsl:call-template>
        </Person>
      </xsl:if>
      <AddressProviderData Name="OM Creativ">
        <!-- The response as text: written raw inside a CDATA section. -->
        <ProviderResponse>
          <xsl:text disable-output-escaping="yes">&lt;![CDATA[</xsl:text>
          <xsl:copy-of select="OrginalResponse/*"/>
          <xsl:text disable-output-escaping="yes">]]&gt;</xsl:text>
        </ProviderResponse>
      </AddressProviderData>
    </ContactItem>
  </xsl:template>

  <xsl:template name="address">
    <Address>
      <Street><xsl:value-of select="Cells/CreativCell[Name='Street']/Value"/></Street>
      <City ZipCode="{Cells/CreativCell[Name='Zip']/Value}"><xsl:value-of select="Cells/CreativCell[Name='City']/Value"/></City>
      <Country ShortCode="{Cells/CreativCell[Name='Country']/Value}"/>
    </Address>
  </xsl:template>

  <xsl:template name="communication">
    <xsl:param name="phone"/>
    <xsl:param name="email"/>
    <xsl:for-each select="Cells/CreativCell[Name='Phone' and string(Value)]">
      <Communication Type="{$phone}"><xsl:value-of select="Value"/></Communication>
    </xsl:for-each>
    <xsl:for-each select="Cells/CreativCell[Name='Email' and string(Value)]">
      <Communication Type="{$email}"><xsl:value-of select="Value"/></Communication>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
