<?xml version="1.0" encoding="utf-8"?>
<!--
  tel.search.ch search result (an Atom feed: one entry per listing with its tel: fields) to a ContactList.
  An entry of type Organisation is a company, any other a person. The listing's id is kept as the provider data.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:a="http://www.w3.org/2005/Atom" xmlns:tel="http://tel.search.ch/api/spec/result/1.0/"
                exclude-result-prefixes="a tel">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/a:feed">
    <ContactList>
      <xsl:apply-templates select="a:entry"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="a:entry">
    <ContactItem id="{tel:id}">
      <xsl:choose>
        <xsl:when test="tel:type = 'Organisation'">
          <AddressType>CompanyData</AddressType>
          <Company>
            <CompanyName><Line><xsl:value-of select="tel:name"/></Line></CompanyName>
            <xsl:call-template name="address"/>
            <xsl:call-template name="communication">
              <xsl:with-param name="suffix">central</xsl:with-param>
            </xsl:call-template>
          </Company>
        </xsl:when>
        <xsl:otherwise>
          <AddressType>PersonData</AddressType>
          <Person>
            <LastName><xsl:value-of select="tel:name"/></LastName>
            <FirstName><xsl:value-of select="tel:firstname"/></FirstName>
            <Profession><xsl:value-of select="tel:occupation"/></Profession>
            <xsl:call-template name="address"/>
            <xsl:call-template name="communication">
              <xsl:with-param name="suffix">direct</xsl:with-param>
            </xsl:call-template>
          </Person>
        </xsl:otherwise>
      </xsl:choose>
      <AddressProviderData Id="{tel:id}" Name="tel.search.ch"/>
    </ContactItem>
  </xsl:template>

  <xsl:template name="address">
    <Address>
      <Street><xsl:value-of select="normalize-space(concat(tel:street, ' ', tel:streetno))"/></Street>
      <City ZipCode="{tel:zip}"><xsl:value-of select="tel:city"/></City>
      <Country ShortCode="{translate(tel:country, 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ')}"/>
    </Address>
  </xsl:template>

  <!-- Phone, e-mail and fax of the company (central) or the person (direct), and the website. -->
  <xsl:template name="communication">
    <xsl:param name="suffix"/>
    <xsl:for-each select="tel:phone[string(.)]">
      <Communication Type="Phone_{$suffix}"><xsl:value-of select="."/></Communication>
    </xsl:for-each>
    <xsl:for-each select="tel:extra[@type = 'email']">
      <Communication Type="Email_{$suffix}"><xsl:value-of select="."/></Communication>
    </xsl:for-each>
    <xsl:for-each select="tel:extra[@type = 'fax']">
      <Communication Type="Fax_{$suffix}"><xsl:value-of select="."/></Communication>
    </xsl:for-each>
    <xsl:for-each select="tel:extra[@type = 'website']">
      <Communication Type="Homepage"><xsl:value-of select="."/></Communication>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
