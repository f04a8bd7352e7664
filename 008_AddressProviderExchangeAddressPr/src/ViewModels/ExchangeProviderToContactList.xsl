<?xml version="1.0" encoding="utf-8"?>
<!--
  Exchange contacts (FindContacts.SerializeContactsToXML: one Contact per item with its properties, addresses,
  numbers and the JalneTro extended properties) to a ContactList. A contact with a company name is a company, with
  a name a person, with both a person of a company. The business address goes to the company, the home address to
  the person.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/Contacts">
    <ContactList>
      <xsl:apply-templates select="Contact"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="Contact">
    <xsl:variable name="company" select="string(CompanyName)"/>
    <xsl:variable name="person" select="string(Surname) or string(GivenName)"/>
    <xsl:variable name="ext" select="JalneTroProperties"/>
    <ContactItem id="{Id}">
      <AddressType>
        <xsl:choose>
          <xsl:when test="$company and $person">CompanyAndPersonData</xsl:when>
          <xsl:when test="$company">CompanyData</xsl:when>
          <xsl:otherwise>PersonData</xsl:otherwise>
        </xsl:choose>
      </AddressType>
      <xsl:if test="$company">
        <Company>
          <CompanyName><Line><xsl:value-of select="CompanyName"/></Line></CompanyName>
          <Supplement><xsl:value-of select="$ext/JalneTro-CompanyNameSupplement"/></Supplement>
          <Department><xsl:value-of select="Department"/></Department>
          <xsl:apply-templates select="Business"/>
          <xsl:call-template name="communication">
            <xsl:with-param name="value" select="CompanyMainPhone"/>
            <xsl:with-param name="type">Phone_central</xsl:with-param>
          </xsl:call-template>
          <xsl:call-template name="communication">
            <xsl:with-param name="value" select="BusinessFax"/>
            <xsl:with-param name="type">Fax_central</xsl:with-param>
          </xsl:call-template>
        </Company>
      </xsl:if>
      <xsl:if test="$person">
        <Person>
          <Title><xsl:value-of select="Title"/></Title>
          <LastName><xsl:value-of select="Surname"/></LastName>
          <FirstName><xsl:value-of select="GivenName"/></FirstName>
          <SecondName><xsl:value-of select="MiddleName"/></SecondName>
          <NickName><xsl:value-of select="NickName"/></NickName>
          <Initials><xsl:value-of select="Initials"/></Initials>
          <Profession><xsl:value-of select="Profession"/></Profession>
          <Position><xsl:value-of select="JobTitle"/></Position>
          <SalutationShort><xsl:value-of select="$ext/JalneTro-SalutationShort"/></SalutationShort>
          <Salutation><xsl:value-of select="$ext/JalneTro-Salutation"/></Salutation>
          <Greeting><xsl:value-of select="$ext/JalneTro-Greeting"/></Greeting>
          <xsl:apply-templates select="Home"/>
          <xsl:call-template name="communication">
            <xsl:with-param name="value" select="BusinessPhone"/>
            <xsl:with-param name="type">Phone_direct</xsl:with-param>
          </xsl:call-template>
          <xsl:call-template name="communication">
            <xsl:with-param name="value" select="MobilePhone"/>
            <xsl:with-param name="type">Mobile</xsl:with-param>
          </xsl:call-template>
          <xsl:call-template name="communication">
            <xsl:with-param name="value" select="EmailAddress1"/>
            <xsl:with-param name="type">Email_direct</xsl:with-param>
          </xsl:call-template>
        </Person>
      </xsl:if>
      <AddressProviderData Id="{Id}" Name="Exchange"/>
    </ContactItem>
  </xsl:template>

  <xsl:template match="Business | Home">
    <Address>
      <Street><xsl:value-of select="Street"/></Street>
      <City ZipCode="{PostalCode}"><xsl:value-of select="City"/></City>
      <Country><xsl:value-of select="CountryOrRegion"/></Country>
    </Address>
  </xsl:template>

  <xsl:template name="communication">
    <xsl:param name="value"/>
    <xsl:param name="type"/>
    <xsl:if test="string($value)">
      <Communication Type="{$type}"><xsl:value-of select="$value"/></Communication>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
