<?xml version="1.0" encoding="utf-8"?>
<!--
  Outlook contacts (ContactItems/ContactItem, one element per property as ContactItemExtension.ToXml writes them) to a
  ContactList. Business address, company and e-mail go to the company, name, birthday and home address to the person;
  the contact's EntryID is kept as the "outlook" provider data.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/ContactItems">
    <ContactList>
      <xsl:apply-templates select="ContactItem"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="ContactItem">
    <ContactItem id="{EntryID}">
      <AddressType>
        <xsl:choose>
          <xsl:when test="string(CompanyName) and not(string(FirstName) or string(LastName))">CompanyData</xsl:when>
          <xsl:when test="string(CompanyName)">CompanyAndPersonData</xsl:when>
          <xsl:otherwise>PersonData</xsl:otherwise>
        </xsl:choose>
      </AddressType>
      <Company>
        <CompanyName><Line><xsl:value-of select="CompanyName"/></Line></CompanyName>
        <Address>
          <Street><xsl:value-of select="BusinessAddressStreet"/></Street>
          <City ZipCode="{BusinessAddressPostalCode}"><xsl:value-of select="BusinessAddressCity"/></City>
          <Country><xsl:value-of select="BusinessAddressCountry"/></Country>
        </Address>
        <xsl:for-each select="Email1Address[string(.)] | Email2Address[string(.)] | Email3Address[string(.)]">
          <Communication Type="Email_direct" Prefered="{position() = 1}"><xsl:value-of select="."/></Communication>
        </xsl:for-each>
      </Company>
      <Person>
        <LastName><xsl:value-of select="LastName"/></LastName>
        <FirstName><xsl:value-of select="FirstName"/></FirstName>
        <!-- Outlook's "no birthday" is 4501-01-01. -->
        <xsl:if test="string(Birthday) and not(starts-with(Birthday, '4501'))">
          <Birthday><xsl:value-of select="Birthday"/></Birthday>
        </xsl:if>
        <Address>
          <Street><xsl:value-of select="HomeAddressStreet"/></Street>
          <City ZipCode="{HomeAddressPostalCode}"><xsl:value-of select="HomeAddressCity"/></City>
          <Country><xsl:value-of select="HomeAddressCountry"/></Country>
        </Address>
      </Person>
      <AddressProviderData Id="{EntryID}" Name="outlook"/>
    </ContactItem>
  </xsl:template>
</xsl:stylesheet>
