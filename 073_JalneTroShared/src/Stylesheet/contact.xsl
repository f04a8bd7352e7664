<?xml version="1.0" encoding="utf-8"?>
<!--
  Address block of one contact, as plain text with one line per row.
  Input: ConvertParameterContacts (GlobalViewOptions with the AddressFormat.xml locality, and the
  ContactItem elements). The contact shown is the first one, or the first selected one when
  GlobalViewOptions/@OutputFilter is "selected".
  A fixed address (AddressProviderData/Label of type text, lines separated by '¦') is written as it
  is. Otherwise the block is built from the business (company) or private (person) address, as
  ContactViewOptions/@SelectedAddress says, following the other ContactViewOptions flags.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8" />

  <xsl:param name="LCID" />

  <xsl:variable name="nl" select="'&#10;'" />
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyzäöüéèàâêîôûç'" />
  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÜÉÈÀÂÊÎÔÛÇ'" />

  <xsl:template match="/ConvertParameterContacts">
    <xsl:choose>
      <xsl:when test="GlobalViewOptions/@OutputFilter = 'selected'">
        <xsl:apply-templates select="ContactItem[@Selected = 'true'][1]" />
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="ContactItem[1]" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="ContactItem">
    <xsl:variable name="fixed" select="AddressProviderData/Label[@Type = 'text' and normalize-space(.) != ''][1]" />
    <xsl:choose>
      <xsl:when test="$fixed">
        <xsl:value-of select="translate($fixed, '¦', $nl)" />
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="block" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="block">
    <xsl:variable name="options" select="ContactViewOptions" />
    <xsl:variable name="business" select="not($options/@SelectedAddress = 'Private')" />
    <xsl:variable name="address" select="Company/Address[$business] | Person/Address[not($business)]" />
    <xsl:variable name="companyLines">
      <xsl:if test="$business">
        <xsl:for-each select="Company/CompanyName/Line | Company/Supplement | Company/Department">
          <xsl:call-template name="line"><xsl:with-param name="text" select="." /></xsl:call-template>
        </xsl:for-each>
      </xsl:if>
    </xsl:variable>
    <xsl:variable name="salutation">
      <xsl:if test="not($options/@SalutationView = 'false')">
        <xsl:value-of select="normalize-space(Person/Salutation)" />
      </xsl:if>
    </xsl:variable>
    <xsl:variable name="name">
      <xsl:if test="$salutation != '' and $options/@SalutationSeparatetLine = 'false'">
        <xsl:value-of select="concat($salutation, ' ')" />
      </xsl:if>
      <!-- Built with concat: the stylesheet is loaded through XDocument, which drops
           whitespace-only text such as xsl:text with a single space. -->
      <xsl:value-of select="concat(Person/Title, ' ', Person/FirstName, ' ')" />
      <xsl:if test="$options/@SecondNameView = 'true'">
        <xsl:value-of select="concat(Person/SecondName, ' ')" />
      </xsl:if>
      <xsl:value-of select="Person/LastName" />
    </xsl:variable>
    <xsl:variable name="personLines">
      <xsl:if test="$salutation != '' and not($options/@SalutationSeparatetLine = 'false')">
        <xsl:call-template name="line"><xsl:with-param name="text" select="$salutation" /></xsl:call-template>
      </xsl:if>
      <xsl:call-template name="line"><xsl:with-param name="text" select="$name" /></xsl:call-template>
      <xsl:if test="$options/@PositionView = 'true'">
        <xsl:call-template name="line"><xsl:with-param name="text" select="Person/Position" /></xsl:call-template>
      </xsl:if>
    </xsl:variable>

    <xsl:variable name="lines">
      <xsl:choose>
        <xsl:when test="$options/@PersonOverFirm = 'true'">
          <xsl:value-of select="concat($personLines, $companyLines)" />
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="concat($companyLines, $personLines)" />
        </xsl:otherwise>
      </xsl:choose>
      <xsl:call-template name="line"><xsl:with-param name="text" select="$address/CareOf" /></xsl:call-template>
      <xsl:call-template name="line"><xsl:with-param name="text" select="$address/Street" /></xsl:call-template>
      <xsl:call-template name="line"><xsl:with-param name="text" select="$address/PostOfficeBox" /></xsl:call-template>
      <xsl:call-template name="line">
        <xsl:with-param name="text">
          <xsl:call-template name="cityLine">
            <xsl:with-param name="address" select="$address" />
            <xsl:with-param name="options" select="$options" />
          </xsl:call-template>
        </xsl:with-param>
      </xsl:call-template>
      <xsl:if test="$options/@CountryView = 'true'">
        <xsl:call-template name="line"><xsl:with-param name="text" select="$address/Country" /></xsl:call-template>
      </xsl:if>
    </xsl:variable>

    <!-- Every line ends with a line break; the last one is dropped. -->
    <xsl:value-of select="substring($lines, 1, string-length($lines) - 1)" />
  </xsl:template>

  <!-- Zip and city in the order the locality gives for the country. -->
  <xsl:template name="cityLine">
    <xsl:param name="address" />
    <xsl:param name="options" />
    <xsl:variable name="code" select="$address/Country/@ShortCode" />
    <xsl:variable name="zip">
      <xsl:if test="$options/@CountryCodeView = 'true' and $code != '' and $address/City/@ZipCode != ''">
        <xsl:value-of select="concat($code, '-')" />
      </xsl:if>
      <xsl:value-of select="$address/City/@ZipCode" />
    </xsl:variable>
    <xsl:variable name="city">
      <xsl:choose>
        <xsl:when test="$options/@CapitalizedCity = 'true'">
          <xsl:value-of select="translate($address/City, $lower, $upper)" />
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="$address/City" />
        </xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="/ConvertParameterContacts/GlobalViewOptions/Locality//Country[@code = $code]/@cityLine = 'CityZip'">
        <xsl:value-of select="concat($city, ' ', $zip)" />
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="concat($zip, ' ', $city)" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Writes the text with its spaces normalized and a line break; blank text writes nothing. -->
  <xsl:template name="line">
    <xsl:param name="text" />
    <xsl:if test="normalize-space($text) != ''">
      <xsl:value-of select="concat(normalize-space($text), $nl)" />
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
