<?xml version="1.0" encoding="utf-8"?>
<!--
  A serialized ContactItem to an Outlook contact (one element per property, as ContactItemExtension.FromXml sets them):
  the reverse of OutlookToJalneTro.xsl. The first e-mail becomes Email1Address; the ids and names of the contact's
  provider data go ';'-separated into the user properties ContactUtil.ResolveContacts looks them up by.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/ContactItem">
    <ContactItem>
      <FirstName><xsl:value-of select="Person/FirstName"/></FirstName>
      <LastName><xsl:value-of select="Person/LastName"/></LastName>
      <Birthday><xsl:value-of select="Person/Birthday"/></Birthday>
      <CompanyName>
        <xsl:for-each select="Company/CompanyName/Line">
          <xsl:if test="position() > 1"><xsl:text> </xsl:text></xsl:if>
          <xsl:value-of select="."/>
        </xsl:for-each>
      </CompanyName>
      <BusinessAddressStreet><xsl:value-of select="Company/Address/Street"/></BusinessAddressStreet>
      <BusinessAddressPostalCode><xsl:value-of select="Company/Address/City/@ZipCode"/></BusinessAddressPostalCode>
      <BusinessAddressCity><xsl:value-of select="Company/Address/City"/></BusinessAddressCity>
      <BusinessAddressCountry><xsl:value-of select="Company/Address/Country"/></BusinessAddressCountry>
      <HomeAddressStreet><xsl:value-of select="Person/Address/Street"/></HomeAddressStreet>
      <HomeAddressPostalCode><xsl:value-of select="Person/Address/City/@ZipCode"/></HomeAddressPostalCode>
      <HomeAddressCity><xsl:value-of select="Person/Address/City"/></HomeAddressCity>
      <HomeAddressCountry><xsl:value-of select="Person/Address/Country"/></HomeAddressCountry>
      <Email1Address>
        <xsl:value-of select="(Company/Communication[@Type = 'Email_direct' or @Type = 'Email_central'] | Person/Communication[@Type = 'Email_direct'])[1]"/>
      </Email1Address>
      <UserProperties>
        <JalneTro-AddressProviderDataID>
          <xsl:for-each select="AddressProviderData">
            <xsl:if test="position() > 1">;</xsl:if>
            <xsl:value-of select="@Id"/>
          </xsl:for-each>
        </JalneTro-AddressProviderDataID>
        <JalneTro-AddressProviderDataName>
          <xsl:for-each select="AddressProviderData">
            <xsl:if test="position() > 1">;</xsl:if>
            <xsl:value-of select="@Name"/>
          </xsl:for-each>
        </JalneTro-AddressProviderDataName>
      </UserProperties>
    </ContactItem>
  </xsl:template>
</xsl:stylesheet>
