<?xml version="1.0" encoding="utf-8"?>
<!--
  Maps provider XML to a ContactList.

  Input: the provider document with the mapping appended to its root element:
    <ContactMapping>
      <ContactItemXPath>Contact</ContactItemXPath>          (optional; default: every child of the root)
      <ContactElement id="Company_Name">Firma</ContactElement>
      ...
    </ContactMapping>
  Each ContactElement maps one contact field (its id) to a path below the contact data node (its text),
  or to a constant in double quotes or with isText="true". Several elements with the same id are joined,
  separated by their separator attribute (default one space). "when" / "whenNot" hold conditions and the
  f* attributes functions (see ScriptFunctions.xsl). Field ids are plain ("Street") or prefixed with
  Person_, Company_, Provider_ or Options_; ContactType selects Company, Person or CompanyAndPerson.
  Parameters: Provider_ID and Provider_Name, used when the mapping gives no ID or name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <xsl:import href="../Stylesheet/ScriptFunctions.xsl"/>
  <xsl:import href="../Stylesheet/SearchProvider.xsl"/>

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>

  <xsl:param name="Provider_ID"/>
  <xsl:param name="Provider_Name"/>

  <xsl:variable name="mapElements" select="/*/ContactMapping/ContactElement"/>
  <xsl:variable name="persPrefix">Person</xsl:variable>
  <xsl:variable name="compPrefix">Company</xsl:variable>
  <xsl:variable name="provPrefix">Provider</xsl:variable>
  <xsl:variable name="model" select="/"/>

  <xsl:variable name="contactItemName">
    <xsl:call-template name="lastStep">
      <xsl:with-param name="path" select="normalize-space(/*/ContactMapping/ContactItemXPath)"/>
    </xsl:call-template>
  </xsl:variable>
  <xsl:variable name="contactItems" select="/*/*[name() != 'ContactMapping'][string($contactItemName) = ''] | //*[string($contactItemName) != ''][name() = string($contactItemName)]"/>

  <xsl:template name="lastStep">
    <xsl:param name="path"/>
    <xsl:choose>
      <xsl:when test="contains($path, '/')">
        <xsl:call-template name="lastStep">
          <xsl:with-param name="path" select="substring-after($path, '/')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$path"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="/">
    <ContactList>
      <xsl:call-template name="globalViewOptions"/>
      <xsl:for-each select="$contactItems">
        <xsl:variable name="type">
          <xsl:call-template name="mapText">
            <xsl:with-param name="xpath" select="$mapElements[@id = 'ContactType']"/>
            <xsl:with-param name="data" select="."/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:variable name="id">
          <xsl:call-template name="mapText">
            <xsl:with-param name="xpath" select="$mapElements[@id = 'ID' or @id = concat($provPrefix, '_ID')]"/>
            <xsl:with-param name="data" select="."/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="contactItem">
          <xsl:with-param name="id">
            <xsl:choose>
              <xsl:when test="$id != ''"><xsl:value-of select="$id"/></xsl:when>
              <xsl:otherwise><xsl:value-of select="position()"/></xsl:otherwise>
            </xsl:choose>
          </xsl:with-param>
          <xsl:with-param name="contactItem">
            <xsl:call-template name="addressType">
              <xsl:with-param name="type" select="$type"/>
            </xsl:call-template>
            <xsl:if test="$type != 'Person' and $type != 'Private'">
              <xsl:call-template name="company">
                <xsl:with-param name="company" select="."/>
              </xsl:call-template>
            </xsl:if>
            <xsl:if test="$type = 'Person' or $type = 'Private' or $type = 'CompanyAndPerson'">
              <xsl:call-template name="mapPerson">
                <xsl:with-param name="person" select="."/>
              </xsl:call-template>
            </xsl:if>
            <xsl:call-template name="extendedFields">
              <xsl:with-param name="extendentFields" select="."/>
            </xsl:call-template>
            <xsl:call-template name="addressProviderData">
              <xsl:with-param name="provider" select="."/>
            </xsl:call-template>
            <xsl:call-template name="contactOptions">
              <xsl:with-param name="options" select="."/>
              <xsl:with-param name="type" select="$type"/>
            </xsl:call-template>
          </xsl:with-param>
        </xsl:call-template>
      </xsl:for-each>
    </ContactList>
  </xsl:template>

  <!-- One Person element, field by field, then its address and communication. -->
  <xsl:template name="mapPerson">
    <xsl:param name="person"/>
    <Person>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Title</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Title' or @id = concat($persPrefix, '_Title')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">LastName</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Name' or @id = concat($persPrefix, '_Name') or @id = 'LastName' or @id = concat($persPrefix, '_LastName')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">FirstName</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'FirstName' or @id = concat($persPrefix, '_FirstName')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">SecondName</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SecondName' or @id = concat($persPrefix, '_SecondName')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">NickName</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'NickName' or @id = concat($persPrefix, '_NickName')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Initials</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Initials' or @id = concat($persPrefix, '_Initials')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Birthday</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'BirthDate' or @id = concat($persPrefix, '_BirthDate')]"/>
        <xsl:with-param name="datatype">date</xsl:with-param>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Profession</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Profession' or @id = concat($persPrefix, '_Profession')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Position</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Position' or @id = concat($persPrefix, '_Position')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">SalutationShort</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SalutationShort' or @id = concat($persPrefix, '_SalutationShort')]"/>
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
      <xsl:call-template name="fullConversion">
        <xsl:with-param name="data" select="$person"/>
      </xsl:call-template>
    </Person>
  </xsl:template>

  <!-- The private address and communication of a person. -->
  <xsl:template name="fullConversion">
    <xsl:param name="data"/>
    <xsl:call-template name="address">
      <xsl:with-param name="address" select="$data"/>
      <xsl:with-param name="typ">private</xsl:with-param>
    </xsl:call-template>
    <xsl:call-template name="communications">
      <xsl:with-param name="companyOrPerson" select="$data"/>
      <xsl:with-param name="type">private</xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <!-- One Company element: name line, supplement, department, business address and communication. -->
  <xsl:template name="company">
    <xsl:param name="company"/>
    <Company>
      <xsl:variable name="companyName">
        <xsl:call-template name="mapText">
          <xsl:with-param name="xpath" select="$mapElements[@id = 'CompanyName' or @id = concat($compPrefix, '_CompanyName') or @id = concat($compPrefix, '_Name')]"/>
          <xsl:with-param name="data" select="$company"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="$companyName != ''">
        <CompanyName>
          <Line><xsl:value-of select="$companyName"/></Line>
        </CompanyName>
      </xsl:if>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Supplement</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Supplement' or @id = concat($compPrefix, '_Supplement')]"/>
        <xsl:with-param name="data" select="$company"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Department</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Department' or @id = concat($compPrefix, '_Department')]"/>
        <xsl:with-param name="data" select="$company"/>
      </xsl:call-template>
      <xsl:call-template name="address">
        <xsl:with-param name="address" select="$company"/>
        <xsl:with-param name="typ">business</xsl:with-param>
      </xsl:call-template>
      <xsl:call-template name="communications">
        <xsl:with-param name="companyOrPerson" select="$company"/>
        <xsl:with-param name="type">business</xsl:with-param>
      </xsl:call-template>
    </Company>
  </xsl:template>

  <!--
    The Address element. Fields prefixed Person_ (typ "private") or Company_ come first; plain field ids
    follow for business addresses and for private ones without a company name.
  -->
  <xsl:template name="address">
    <xsl:param name="address"/>
    <xsl:param name="typ"/>
    <xsl:variable name="companyName">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'CompanyName' or @id = concat($compPrefix, '_CompanyName') or @id = concat($compPrefix, '_Name')]"/>
        <xsl:with-param name="data" select="$address"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="prefix">
      <xsl:choose>
        <xsl:when test="$typ != 'private'">Company</xsl:when>
        <xsl:otherwise>Person</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="writeUnprefixed" select="$typ != 'private' or $companyName = ''"/>
    <Address>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Street</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Street')]"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
      <xsl:if test="$writeUnprefixed">
        <xsl:call-template name="mapValue">
          <xsl:with-param name="name">Street</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'Street']"/>
          <xsl:with-param name="data" select="$address"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">CareOf</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_CareOf')]"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
      <xsl:if test="$writeUnprefixed">
        <xsl:call-template name="mapValue">
          <xsl:with-param name="name">CareOf</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'CareOf']"/>
          <xsl:with-param name="data" select="$address"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Apartment</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Apartment')]"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
      <xsl:if test="$writeUnprefixed">
        <xsl:call-template name="mapValue">
          <xsl:with-param name="name">Apartment</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'Apartment']"/>
          <xsl:with-param name="data" select="$address"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Floor</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Floor')]"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
      <xsl:if test="$writeUnprefixed">
        <xsl:call-template name="mapValue">
          <xsl:with-param name="name">Floor</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'Floor']"/>
          <xsl:with-param name="data" select="$address"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">City</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_City')]"/>
        <xsl:with-param name="attribute1name">ZipCode</xsl:with-param>
        <xsl:with-param name="attribute1xpath" select="$mapElements[@id = concat($prefix, '_ZipCode')]"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
      <xsl:call-template name="addressRest">
        <xsl:with-param name="writeUnprefixed" select="$writeUnprefixed"/>
        <xsl:with-param name="prefix" select="$prefix"/>
        <xsl:with-param name="companyName" select="$companyName"/>
        <xsl:with-param name="typ" select="$typ"/>
        <xsl:with-param name="address" select="$address"/>
      </xsl:call-template>
    </Address>
  </xsl:template>

  <!-- The rest of the Address element: plain City, post office box and country. -->
  <xsl:template name="addressRest">
    <xsl:param name="writeUnprefixed"/>
    <xsl:param name="prefix"/>
    <xsl:param name="companyName"/>
    <xsl:param name="typ"/>
    <xsl:param name="address"/>
    <xsl:if test="$writeUnprefixed">
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">City</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'City']"/>
        <xsl:with-param name="attribute1name">ZipCode</xsl:with-param>
        <xsl:with-param name="attribute1xpath" select="$mapElements[@id = 'ZipCode']"/>
        <xsl:with-param name="data" select="$address"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:call-template name="mapValue">
      <xsl:with-param name="name">PostOfficeBox</xsl:with-param>
      <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_PostOfficeBox') or ($writeUnprefixed and @id = 'PostOfficeBox')]"/>
      <xsl:with-param name="data" select="$address"/>
    </xsl:call-template>
    <xsl:call-template name="mapValue">
      <xsl:with-param name="name">PostOfficeBoxCity</xsl:with-param>
      <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_PostOfficeBoxCity') or ($writeUnprefixed and @id = 'PostOfficeBoxCity')]"/>
      <xsl:with-param name="attribute1name">ZipCode</xsl:with-param>
      <xsl:with-param name="attribute1xpath" select="$mapElements[@id = concat($prefix, '_PostOfficeBoxZipCode') or ($writeUnprefixed and @id = 'PostOfficeBoxZipCode')]"/>
      <xsl:with-param name="data" select="$address"/>
    </xsl:call-template>
    <xsl:call-template name="mapValue">
      <xsl:with-param name="name">Country</xsl:with-param>
      <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Country') or ($writeUnprefixed and @id = 'Country')]"/>
      <xsl:with-param name="attribute1name">ShortCode</xsl:with-param>
      <xsl:with-param name="attribute1xpath" select="$mapElements[@id = concat($prefix, '_CountryCode') or ($writeUnprefixed and @id = 'CountryCode')]"/>
      <xsl:with-param name="data" select="$address"/>
    </xsl:call-template>
  </xsl:template>

  <!--
    Communication elements. Prefixed fields (Person_ for "private", Company_ otherwise) come first,
    then the plain fields.
  -->
  <xsl:template name="communications">
    <xsl:param name="companyOrPerson"/>
    <xsl:param name="type"/>
    <xsl:variable name="compName">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'CompanyName' or @id = concat($compPrefix, '_CompanyName') or @id = concat($compPrefix, '_Name')]"/>
        <xsl:with-param name="data" select="$companyOrPerson"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="prefix">
      <xsl:choose>
        <xsl:when test="$type = 'private'">Person</xsl:when>
        <xsl:otherwise>Company</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$type = 'private'">
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Language</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Language')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Phone_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_PhoneDirect') or @id = concat($prefix, '_Phone')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Email_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_EmailDirect') or @id = concat($prefix, '_Email')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Fax_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_FaxDirect') or @id = concat($prefix, '_Fax')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Mobile</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Mobile')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Homepage</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Homepage')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Language</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Language')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Phone_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_PhoneDirect')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Phone_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_PhoneCentral')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Email_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_EmailDirect')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Email_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_EmailCentral')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Fax_direct</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_FaxDirect')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Fax_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_FaxCentral')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Mobile</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Mobile')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Homepage</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = concat($prefix, '_Homepage')]"/>
          <xsl:with-param name="data" select="$companyOrPerson"/>
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
    <xsl:call-template name="communicationsPlain">
      <xsl:with-param name="comPrefix" select="$prefix"/>
      <xsl:with-param name="compName" select="$compName"/>
      <xsl:with-param name="typ" select="$type"/>
      <xsl:with-param name="com" select="$companyOrPerson"/>
    </xsl:call-template>
  </xsl:template>

  <!-- The plain communication fields, for business contacts and private ones without a company name. -->
  <xsl:template name="communicationsPlain">
    <xsl:param name="comPrefix"/>
    <xsl:param name="compName"/>
    <xsl:param name="typ"/>
    <xsl:param name="com"/>
    <xsl:if test="($typ = 'private' and $compName = '') or $typ != 'private'">
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Language</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Language']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Phone_direct</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'PhoneDirect' or @id = 'Phone']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
      <xsl:if test="$typ != 'private'">
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Phone_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'PhoneCentral']"/>
          <xsl:with-param name="data" select="$com"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Email_direct</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'EmailDirect' or @id = 'Email']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
      <xsl:if test="$typ != 'private'">
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Email_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'EmailCentral']"/>
          <xsl:with-param name="data" select="$com"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Fax_direct</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'FaxDirect' or @id = 'Fax']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
      <xsl:if test="$typ != 'private'">
        <xsl:call-template name="communication">
          <xsl:with-param name="name">Fax_central</xsl:with-param>
          <xsl:with-param name="xpath" select="$mapElements[@id = 'FaxCentral' or @id = concat($comPrefix, '_FaxCentral')]"/>
          <xsl:with-param name="data" select="$com"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Mobile</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Mobile']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
      <xsl:call-template name="communication">
        <xsl:with-param name="name">Homepage</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Homepage']"/>
        <xsl:with-param name="data" select="$com"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- One Communication element with its Type; an empty value writes nothing. -->
  <xsl:template name="communication">
    <xsl:param name="name"/>
    <xsl:param name="xpath"/>
    <xsl:param name="data"/>
    <xsl:variable name="value">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$xpath"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:if test="$value != ''">
      <Communication>
        <xsl:if test="$name != ''">
          <xsl:attribute name="Type"><xsl:value-of select="$name"/></xsl:attribute>
        </xsl:if>
        <xsl:value-of select="$value"/>
      </Communication>
    </xsl:if>
  </xsl:template>

  <!-- ExtendentFields: one Item per mapping element whose id starts with "ExtendedField_". -->
  <xsl:template name="extendedFields">
    <xsl:param name="extendentFields"/>
    <xsl:variable name="prefix">ExtendedField_</xsl:variable>
    <ExtendentFields>
      <xsl:for-each select="$mapElements[starts-with(@id, $prefix)]">
        <xsl:call-template name="extendedFieldItem">
          <xsl:with-param name="key" select="substring-after(@id, $prefix)"/>
          <xsl:with-param name="text">
            <xsl:call-template name="mapText">
              <xsl:with-param name="xpath" select="."/>
              <xsl:with-param name="data" select="$extendentFields"/>
              <xsl:with-param name="datatype" select="''"/>
            </xsl:call-template>
          </xsl:with-param>
        </xsl:call-template>
      </xsl:for-each>
    </ExtendentFields>
  </xsl:template>

  <xsl:template name="extendedFieldItem">
    <xsl:param name="key"/>
    <xsl:param name="text"/>
    <xsl:if test="$text != '' and string-length($key) != 0 and $key != ''">
      <Item>
        <xsl:attribute name="Key">
          <xsl:choose>
            <xsl:when test="contains($addressprovider_defaultExtendentFieldsIDs, $key)"><xsl:value-of select="$addressprovider_defaultExtendentFieldsPrefix"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$addressprovider_dynamicExtendentFieldsPrefix"/></xsl:otherwise>
          </xsl:choose>
          <xsl:value-of select="$key"/>
        </xsl:attribute>
        <xsl:value-of select="$text"/>
      </Item>
    </xsl:if>
  </xsl:template>

  <!-- AddressProviderData: provider id and name, dates, label and link. -->
  <xsl:template name="addressProviderData">
    <xsl:param name="provider"/>
    <AddressProviderData>
      <xsl:variable name="id">
        <xsl:call-template name="mapText">
          <xsl:with-param name="xpath" select="$mapElements[@id = 'ID' or @id = concat($provPrefix, '_ID')]"/>
          <xsl:with-param name="data" select="$provider"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:choose>
        <xsl:when test="$id != ''">
          <xsl:attribute name="Id"><xsl:value-of select="$id"/></xsl:attribute>
        </xsl:when>
        <xsl:otherwise>
          <xsl:attribute name="Id"><xsl:value-of select="$Provider_ID"/></xsl:attribute>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:attribute name="Name">
        <xsl:variable name="name">
          <xsl:call-template name="mapText">
            <xsl:with-param name="xpath" select="$mapElements[@id = 'Provider' or @id = concat($provPrefix, '_Name')]"/>
            <xsl:with-param name="data" select="$provider"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:choose>
          <xsl:when test="$name = ''"><xsl:value-of select="$Provider_Name"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="$name"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Updated</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Updated' or @id = concat($provPrefix, '_Updated')]"/>
        <xsl:with-param name="datatype">date</xsl:with-param>
        <xsl:with-param name="data" select="$provider"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Published</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Published' or @id = concat($provPrefix, '_Published')]"/>
        <xsl:with-param name="datatype">date</xsl:with-param>
        <xsl:with-param name="data" select="$provider"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Label</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Label' or @id = concat($provPrefix, '_Label') or @id = 'AddressLabel' or @id = concat($provPrefix, '_AddressLabel')]"/>
        <xsl:with-param name="datatype">multiline</xsl:with-param>
        <xsl:with-param name="attribute1name">Type</xsl:with-param>
        <xsl:with-param name="attribute1content">text</xsl:with-param>
        <xsl:with-param name="data" select="$provider"/>
      </xsl:call-template>
      <xsl:call-template name="mapValue">
        <xsl:with-param name="name">Link</xsl:with-param>
        <xsl:with-param name="xpath" select="$mapElements[@id = 'URL' or @id = concat($provPrefix, '_URL')]"/>
        <xsl:with-param name="attribute1name">Type</xsl:with-param>
        <xsl:with-param name="attribute1content">WebPage</xsl:with-param>
        <xsl:with-param name="data" select="$provider"/>
      </xsl:call-template>
    </AddressProviderData>
  </xsl:template>

  <!-- ContactViewOptions from the Options_ fields, with defaults by contact type. -->
  <xsl:template name="contactOptions">
    <xsl:param name="options"/>
    <xsl:param name="type"/>
    <xsl:variable name="prefix">Options</xsl:variable>
    <xsl:variable name="selectedAddress">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SelectedAddress' or @id = concat($prefix, '_SelectedAddress')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="addressType">
      <xsl:choose>
        <xsl:when test="$selectedAddress = ''">
          <xsl:choose>
            <xsl:when test="$type != 'Person'">Business</xsl:when>
            <xsl:otherwise>Private</xsl:otherwise>
          </xsl:choose>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$selectedAddress"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="addressingType">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'AddressingType' or @id = concat($prefix, '_AddressingType')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="selectedAddressFlag">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SelectedAddress' or @id = concat($prefix, '_SelectedAddress')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="label">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'Label' or @id = concat($provPrefix, '_Label') or @id = 'AddressLabel' or @id = concat($provPrefix, '_AddressLabel')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="useLabel">
      <xsl:choose>
        <xsl:when test="$label = '' or not(contains('1|true|True|TRUE', $selectedAddressFlag))">false</xsl:when>
        <xsl:otherwise>true</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="personOverFirm">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'PersonOverFirm' or @id = concat($prefix, '_PersonOverFirm')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="countryView">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'CountryView' or @id = concat($prefix, '_CountryView')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="countryCodeView">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'CountryCodeView' or @id = concat($prefix, '_CountryCodeView')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="salutationViewValue">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SalutationView' or @id = concat($prefix, '_SalutationView')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="salutationView">
      <xsl:choose>
        <xsl:when test="$salutationViewValue != ''"><xsl:value-of select="$salutationViewValue"/></xsl:when>
        <xsl:when test="$type != 'Company'">true</xsl:when>
        <xsl:otherwise>false</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="salutationSeparatetLine">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SalutationSeparatetLine' or @id = concat($prefix, '_SalutationSeparatetLine')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="secondNameView">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'SecondNameView' or @id = concat($prefix, '_SecondNameView')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="positionView">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$mapElements[@id = 'PositionView' or @id = concat($prefix, '_PositionView')]"/>
        <xsl:with-param name="data" select="$options"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:call-template name="contactViewOptions">
      <xsl:with-param name="type" select="$addressType"/>
      <xsl:with-param name="addressingType" select="$addressingType"/>
      <xsl:with-param name="showProviderLayout" select="$useLabel"/>
      <xsl:with-param name="personOverFirm" select="$personOverFirm"/>
      <xsl:with-param name="countryView" select="$countryView"/>
      <xsl:with-param name="countryCodeView" select="$countryCodeView"/>
      <xsl:with-param name="salutationView" select="$salutationView"/>
      <xsl:with-param name="salutationSeparatetLine" select="$salutationSeparatetLine"/>
      <xsl:with-param name="secondNameView" select="$secondNameView"/>
      <xsl:with-param name="positionView" select="$positionView"/>
      <xsl:with-param name="interneAddress">
        <xsl:call-template name="mapText">
          <xsl:with-param name="xpath" select="$mapElements[@id = 'InterneAddress' or @id = concat($prefix, '_InterneAddress')]"/>
          <xsl:with-param name="data" select="$options"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <xsl:template name="contactViewOptions">
    <xsl:param name="type"/>
    <xsl:param name="addressingType"/>
    <xsl:param name="showProviderLayout"/>
    <xsl:param name="personOverFirm"/>
    <xsl:param name="countryView"/>
    <xsl:param name="countryCodeView"/>
    <xsl:param name="salutationView"/>
    <xsl:param name="salutationSeparatetLine"/>
    <xsl:param name="secondNameView"/>
    <xsl:param name="positionView"/>
    <xsl:param name="interneAddress"/>
    <ContactViewOptions>
      <xsl:attribute name="SelectedAddress">
        <xsl:choose>
          <xsl:when test="$type = 'Person' or $type = 'Private'">Private</xsl:when>
          <xsl:otherwise>Business</xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="AddressingType">
        <xsl:choose>
          <xsl:when test="$addressingType = ''">An</xsl:when>
          <xsl:otherwise><xsl:value-of select="$addressingType"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="ShowProviderLayout">
        <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$showProviderLayout"/></xsl:call-template>
      </xsl:attribute>
      <xsl:attribute name="PersonOverFirm">
        <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$personOverFirm"/></xsl:call-template>
      </xsl:attribute>
      <xsl:attribute name="CountryView">
        <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$countryView"/></xsl:call-template>
      </xsl:attribute>
      <xsl:attribute name="CountryCodeView">
        <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$countryCodeView"/></xsl:call-template>
      </xsl:attribute>
      <xsl:attribute name="SalutationView">
        <xsl:choose>
          <xsl:when test="$salutationView != 'true' and $salutationView != 'false'">
            <xsl:value-of select="$type = 'Person' or $type = 'Private' or $type = 'CompanyAndPerson' or $type = 'CompanyAndPersonData'"/>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="$salutationView"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="SalutationSeparatetLine">
        <xsl:choose>
          <xsl:when test="$salutationSeparatetLine != 'true' and $salutationSeparatetLine != 'false'">
            <xsl:value-of select="$type = 'Person' or $type = 'Private'"/>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="$salutationSeparatetLine"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="SecondNameView">
        <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$secondNameView"/></xsl:call-template>
      </xsl:attribute>
      <xsl:call-template name="addressAttributes">
        <xsl:with-param name="interneAddress" select="$interneAddress"/>
        <xsl:with-param name="positionView" select="$positionView"/>
      </xsl:call-template>
    </ContactViewOptions>
  </xsl:template>

  <xsl:template name="addressAttributes">
    <xsl:param name="interneAddress"/>
    <xsl:param name="positionView"/>
    <xsl:attribute name="PositionView">
      <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$positionView"/></xsl:call-template>
    </xsl:attribute>
    <xsl:attribute name="InterneAddress">
      <xsl:call-template name="trueOrFalse"><xsl:with-param name="value" select="$interneAddress"/></xsl:call-template>
    </xsl:attribute>
  </xsl:template>

  <!-- Only the exact value "true" passes; anything else is "false". -->
  <xsl:template name="trueOrFalse">
    <xsl:param name="value"/>
    <xsl:choose>
      <xsl:when test="$value = 'true'">true</xsl:when>
      <xsl:otherwise>false</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="globalViewOptions">
    <GlobalViewOptions OutputFilter="all" MergeAddressList="false"/>
  </xsl:template>

  <xsl:template name="contactItem">
    <xsl:param name="id"/>
    <xsl:param name="contactItem"/>
    <ContactItem>
      <xsl:attribute name="id"><xsl:value-of select="$id"/></xsl:attribute>
      <xsl:copy-of select="$contactItem"/>
    </ContactItem>
  </xsl:template>

  <xsl:template name="addressType">
    <xsl:param name="type"/>
    <xsl:if test="$type != ''">
      <AddressType>
        <xsl:choose>
          <xsl:when test="$type = 'CompanyAndPerson'">CompanyAndPersonData</xsl:when>
          <xsl:when test="$type = 'Person'">PersonData</xsl:when>
          <xsl:otherwise>CompanyData</xsl:otherwise>
        </xsl:choose>
      </AddressType>
    </xsl:if>
  </xsl:template>

  <!--
    One element named name holding the mapped value, written only when the value is not empty.
    attribute1 / attribute2 add an attribute from another mapping (xpath) or a fixed content.
  -->
  <xsl:template name="mapValue">
    <xsl:param name="name"/>
    <xsl:param name="xpath"/>
    <xsl:param name="datatype" select="''"/>
    <xsl:param name="attribute1name" select="''"/>
    <xsl:param name="attribute1xpath" select="''"/>
    <xsl:param name="attribute1content" select="''"/>
    <xsl:param name="attribute2name" select="''"/>
    <xsl:param name="attribute2xpath" select="''"/>
    <xsl:param name="attribute2content" select="''"/>
    <xsl:param name="data"/>
    <xsl:variable name="elementValue">
      <xsl:call-template name="mapText">
        <xsl:with-param name="xpath" select="$xpath"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="attribute1value">
      <xsl:choose>
        <xsl:when test="$attribute1content = ''">
          <xsl:call-template name="mapText">
            <xsl:with-param name="xpath" select="$attribute1xpath"/>
            <xsl:with-param name="data" select="$data"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$attribute1content"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="attribute2value">
      <xsl:choose>
        <xsl:when test="$attribute2content = ''">
          <xsl:call-template name="mapText">
            <xsl:with-param name="xpath" select="$attribute2xpath"/>
            <xsl:with-param name="data" select="$data"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$attribute2content"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$elementValue != ''">
      <xsl:element name="{$name}">
        <xsl:if test="$attribute1value != '' and $attribute1name and $attribute1name != ''">
          <xsl:attribute name="{normalize-space($attribute1name)}">
            <xsl:value-of select="translate($attribute1value, '&quot;', '')"/>
          </xsl:attribute>
        </xsl:if>
        <xsl:if test="$attribute2value != '' and $attribute2name != ''">
          <xsl:attribute name="{normalize-space($attribute2name)}">
            <xsl:value-of select="translate($attribute2value, '&quot;', '')"/>
          </xsl:attribute>
        </xsl:if>
        <xsl:value-of select="$elementValue"/>
      </xsl:element>
    </xsl:if>
  </xsl:template>

  <!--
    The text of the matched mapping elements: each non-blank value, separated by the element's separator
    (default one space) when a non-blank value follows. Constants are written as they are.
  -->
  <xsl:template name="mapText">
    <xsl:param name="xpath"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:if test="$xpath and $xpath != '' and $data != ''">
      <xsl:for-each select="$xpath">
        <xsl:if test="not(starts-with(., '&quot;')) and not(@isText = 'true')">
          <xsl:variable name="part">
            <xsl:call-template name="mapNode">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="xpath" select="."/>
              <xsl:with-param name="data" select="$data"/>
              <xsl:with-param name="datatype" select="$datatype"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:if test="normalize-space($part) != ''">
            <xsl:value-of select="$part"/>
            <xsl:if test="position() != last()">
              <xsl:variable name="following">
                <xsl:call-template name="mapFollowing">
                  <xsl:with-param name="xpath" select="$xpath"/>
                  <xsl:with-param name="data" select="$data"/>
                  <xsl:with-param name="datatype" select="''"/>
                  <xsl:with-param name="pos" select="position()"/>
                </xsl:call-template>
              </xsl:variable>
              <xsl:if test="normalize-space($following) != ''">
                <xsl:choose>
                  <xsl:when test="@separator"><xsl:value-of select="@separator"/></xsl:when>
                  <xsl:otherwise><xsl:text> </xsl:text></xsl:otherwise>
                </xsl:choose>
              </xsl:if>
            </xsl:if>
          </xsl:if>
        </xsl:if>
        <xsl:if test=". != '' and (starts-with(., '&quot;') or @isText = 'true')">
          <xsl:call-template name="mapNode">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="xpath" select="."/>
            <xsl:with-param name="data" select="$data"/>
            <xsl:with-param name="datatype" select="$datatype"/>
          </xsl:call-template>
        </xsl:if>
      </xsl:for-each>
    </xsl:if>
  </xsl:template>

  <!-- The values of the mapping elements after position pos, only to test whether any follows. -->
  <xsl:template name="mapFollowing">
    <xsl:param name="xpath"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:param name="pos"/>
    <xsl:if test="$xpath and $xpath != ''">
      <xsl:for-each select="$xpath">
        <xsl:if test="position() &gt; $pos">
          <xsl:call-template name="mapNode">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="xpath" select="."/>
            <xsl:with-param name="data" select="$data"/>
            <xsl:with-param name="datatype" select="$datatype"/>
          </xsl:call-template>
        </xsl:if>
      </xsl:for-each>
    </xsl:if>
  </xsl:template>

  <!-- The value of one mapping element, when its "when" condition holds and its "whenNot" does not. -->
  <xsl:template name="mapNode">
    <xsl:param name="context"/>
    <xsl:param name="xpath"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:variable name="firstCheck">
      <xsl:call-template name="evaluateConditions">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="conditions" select="$xpath/@when"/>
        <xsl:with-param name="relativUrl" select="''"/>
        <xsl:with-param name="model" select="$model"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="secondCheck">
      <xsl:call-template name="evaluateConditionsIfNotEmpty">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="conditions" select="$xpath/@whenNot"/>
        <xsl:with-param name="relativUrl" select="''"/>
        <xsl:with-param name="model" select="$model"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:if test="$firstCheck = 'true' and $secondCheck != 'true'">
      <xsl:call-template name="getValue">
        <xsl:with-param name="xpath" select="$xpath"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
        <xsl:with-param name="xpathRestElements" select="''"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!--
    The value of one mapping element: a constant (in double quotes or isText="true") or the value at
    its path below data, with its functions applied; "date" values become ISO dates, "multiline"
    values keep their line breaks.
  -->
  <xsl:template name="getValue">
    <xsl:param name="xpath"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:param name="xpathRestElements"/>
    <xsl:variable name="xpathNorm"><xsl:value-of select="normalize-space($xpath)"/></xsl:variable>
    <xsl:variable name="value">
      <xsl:choose>
        <xsl:when test="starts-with($xpathNorm, '&quot;')">
          <xsl:call-template name="printQuotedXPath">
            <xsl:with-param name="test" select="$xpathNorm"/>
            <xsl:with-param name="xpathNorm" select="$xpathNorm"/>
            <xsl:with-param name="xpathRestElements" select="$xpathRestElements"/>
            <xsl:with-param name="datatype" select="$datatype"/>
            <xsl:with-param name="data" select="$data"/>
            <xsl:with-param name="xpath" select="$xpath"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:when test="$xpath/@isText = 'true'">
          <xsl:call-template name="applyXPathFunctionValueEvaluate">
            <xsl:with-param name="text" select="string($xpath)"/>
            <xsl:with-param name="functions" select="$xpath"/>
            <xsl:with-param name="lcid" select="''"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise>
          <xsl:variable name="raw">
            <xsl:call-template name="selectPath">
              <xsl:with-param name="nodes" select="$data"/>
              <xsl:with-param name="path" select="string($xpathNorm)"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:call-template name="applyXPathFunctionValueEvaluate">
            <xsl:with-param name="text" select="$raw"/>
            <xsl:with-param name="functions" select="$xpath"/>
            <xsl:with-param name="lcid" select="''"/>
          </xsl:call-template>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$datatype = 'date'">
        <xsl:call-template name="toIsoDate">
          <xsl:with-param name="date" select="$value"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$datatype = 'multiline'">
        <xsl:variable name="marked">
          <xsl:call-template name="markLineBreaks">
            <xsl:with-param name="text" select="$value"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="replaceString">
          <xsl:with-param name="text" select="$marked"/>
          <xsl:with-param name="replace" select="$newline_intern"/>
          <xsl:with-param name="by" select="$newline"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$value"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

</xsl:stylesheet>
