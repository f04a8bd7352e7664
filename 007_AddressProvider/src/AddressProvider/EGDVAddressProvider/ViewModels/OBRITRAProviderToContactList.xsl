<?xml version="1.0" encoding="utf-8"?>
<!--
  EGDV search result (the serialized EgdvSearchResult, a list of lists: one ArrayOfEgdvProperty per person, each column
  an EgdvProperty with Key and Value) to a ContactList of persons. The birth date comes as dd.MM.yyyy.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/ArrayOfArrayOfEgdvProperty">
    <ContactList>
      <xsl:apply-templates select="ArrayOfEgdvProperty"/>
    </ContactList>
  </xsl:template>

  <xsl:template match="ArrayOfEgdvProperty">
    <xsl:variable name="id" select="EgdvProperty[Key='Personennummer']/Value"/>
    <xsl:variable name="birthday" select="EgdvProperty[Key='Geburtsdatum']/Value"/>
    <ContactItem id="{$id}">
      <AddressType>PersonData</AddressType>
      <Person>
        <LastName><xsl:value-of select="EgdvProperty[Key='AmtlicherName']/Value"/></LastName>
        <FirstName><xsl:value-of select="EgdvProperty[Key='Rufname']/Value"/></FirstName>
        <xsl:if test="string-length($birthday) = 10">
          <Birthday><xsl:value-of select="concat(substring($birthday, 7, 4), '-', substring($birthday, 4, 2), '-', substring($birthday, 1, 2))"/></Birthday>
        </xsl:if>
        <Address>
          <Street><xsl:value-of select="EgdvProperty[Key='Strasse']/Value"/></Street>
          <City ZipCode="{EgdvProperty[Key='Postleitzahl']/Value}"><xsl:value-of select="EgdvProperty[Key='Ort']/Value"/></City>
        </Address>
      </Person>
      <AddressProviderData Id="{$id}" Name="EGDV"/>
    </ContactItem>
  </xsl:template>
</xsl:stylesheet>
