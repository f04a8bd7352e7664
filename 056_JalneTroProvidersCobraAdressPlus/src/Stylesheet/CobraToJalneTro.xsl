<?xml version="1.0" encoding="utf-8"?>
<!--
  The custom document properties that cobra Adress PLUS writes into the document (one property per Cobra field, named
  as the Cobra address provider names its columns) to a ContactList with that one address; no Cobra name, no contact.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:cp="http://schemas.openxmlformats.org/officeDocument/2006/custom-properties">
  <xsl:output method="xml" indent="no"/>
  <xsl:key name="field" match="cp:property" use="@name"/>

  <xsl:template match="/">
    <xsl:variable name="company" select="string(key('field', 'CompanyName'))"/>
    <xsl:variable name="lastName" select="string(key('field', 'LastName'))"/>
    <ContactList>
      <xsl:if test="$company or $lastName">
        <ContactItem id="{key('field', 'Id')}">
          <AddressType>
            <xsl:choose>
              <xsl:when test="$company and $lastName">CompanyAndPersonData</xsl:when>
              <xsl:when test="$company">CompanyData</xsl:when>
              <xsl:otherwise>PersonData</xsl:otherwise>
            </xsl:choose>
          </AddressType>
          <xsl:if test="$company">
            <Company>
              <CompanyName>
                <Line><xsl:value-of select="$company"/></Line>
                <xsl:if test="string(key('field', 'CompanyName2'))"><Line><xsl:value-of select="key('field', 'CompanyName2')"/></Line></xsl:if>
              </CompanyName>
              <Department><xsl:value-of select="key('field', 'Department')"/></Department>
              <xsl:call-template name="address"/>
            </Company>
          </xsl:if>
          <xsl:if test="$lastName">
            <Person>
              <Title><xsl:value-of select="key('field', 'Title')"/></Title>
              <LastName><xsl:value-of select="$lastName"/></LastName>
              <FirstName><xsl:value-of select="key('field', 'FirstName')"/></FirstName>
              <SalutationShort><xsl:value-of select="key('field', 'SalutationShort')"/></SalutationShort>
              <xsl:call-template name="address"/>
              <xsl:if test="string(key('field', 'EmailBusinessDirect'))">
                <Communication Type="Email_direct"><xsl:value-of select="key('field', 'EmailBusinessDirect')"/></Communication>
              </xsl:if>
            </Person>
          </xsl:if>
        </ContactItem>
      </xsl:if>
    </ContactList>
  </xsl:template>

  <xsl:template name="address">
    <Address>
      <Street><xsl:value-of select="key('field', 'Street')"/></Street>
      <City ZipCode="{key('field', 'Zip')}"><xsl:value-of select="key('field', 'City')"/></City>
      <Country ShortCode="{key('field', 'CountryCode')}"><xsl:value-of select="key('field', 'Country')"/></Country>
    </Address>
  </xsl:template>
</xsl:stylesheet>
