<?xml version="1.0" encoding="utf-8"?>
<!--
  Cobra search result (DataSet.GetXml() of the "Contact" table, its columns renamed by Translator) to a ContactList.
  A row with a company name is a company, with a last name a person, with both a person of a company.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/*">
    <ContactList>
      <xsl:apply-templates select="Contact"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="Contact">
    <ContactItem id="{Id}">
      <AddressType>
        <xsl:choose>
          <xsl:when test="string(CompanyName) and string(LastName)">CompanyAndPersonData</xsl:when>
          <xsl:when test="string(CompanyName)">CompanyData</xsl:when>
          <xsl:otherwise>PersonData</xsl:otherwise>
        </xsl:choose>
      </AddressType>
      <xsl:if test="string(CompanyName)">
        <Company>
          <CompanyName>
            <xsl:for-each select="CompanyName | CompanyName2 | company3 | company4">
              <xsl:if test="string(.)"><Line><xsl:value-of select="."/></Line></xsl:if>
            </xsl:for-each>
          </CompanyName>
          <Department><xsl:value-of select="Department"/></Department>
          <xsl:call-template name="address"/>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="PhoneBusinessCentral"/><xsl:with-param name="type">Phone_central</xsl:with-param></xsl:call-template>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="FaxBusinessCentral"/><xsl:with-param name="type">Fax_central</xsl:with-param></xsl:call-template>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="EmailBusinessCentral"/><xsl:with-param name="type">Email_central</xsl:with-param></xsl:call-template>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="HomepageBusiness"/><xsl:with-param name="type">Homepage</xsl:with-param></xsl:call-template>
        </Company>
      </xsl:if>
      <xsl:if test="string(LastName)">
        <Person>
          <Title><xsl:value-of select="Title"/></Title>
          <LastName><xsl:value-of select="LastName"/></LastName>
          <FirstName><xsl:value-of select="FirstName"/></FirstName>
          <Position><xsl:value-of select="Position"/></Position>
          <SalutationShort><xsl:value-of select="SalutationShort"/></SalutationShort>
          <Salutation><xsl:value-of select="Salutation"/></Salutation>
          <xsl:call-template name="address"/>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="PhoneBusinessDirect"/><xsl:with-param name="type">Phone_direct</xsl:with-param></xsl:call-template>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="MobileBusiness"/><xsl:with-param name="type">Mobile</xsl:with-param></xsl:call-template>
          <xsl:call-template name="communication"><xsl:with-param name="field" select="EmailBusinessDirect"/><xsl:with-param name="type">Email_direct</xsl:with-param></xsl:call-template>
        </Person>
      </xsl:if>
    </ContactItem>
  </xsl:template>

  <xsl:template name="address">
    <Address>
      <Street><xsl:value-of select="Street"/></Street>
      <City ZipCode="{Zip}"><xsl:value-of select="City"/></City>
      <PostOfficeBox><xsl:value-of select="PostOfficeBox"/></PostOfficeBox>
      <PostOfficeBoxCity ZipCode="{PostOfficeBoxZip}"><xsl:value-of select="City"/></PostOfficeBoxCity>
      <Country ShortCode="{CountryCode}"><xsl:value-of select="Country"/></Country>
    </Address>
  </xsl:template>

  <xsl:template name="communication">
    <xsl:param name="field"/>
    <xsl:param name="type"/>
    <xsl:if test="string($field)">
      <Communication Type="{$type}"><xsl:value-of select="$field"/></Communication>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
