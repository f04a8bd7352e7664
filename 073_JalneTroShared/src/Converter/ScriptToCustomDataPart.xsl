<?xml version="1.0" encoding="utf-8"?>
<!--
  Runs a document script against the data model and writes one custom data node per script node.

  Input: the Script element with the DataModel put first:
    <Script version="2">
      <DataModel><Contact><Text id="Contact.Recipient.Selected.Person.LastName">Muster</Text>...</Contact></DataModel>
      <CustomDataNode id="Greeting">
        <Line><Text>Dear</Text><Element id="Contact.Recipient.Selected.Person.LastName" prefix=" "/></Line>
        <Condition when="Contact.Recipient.Selected.Company.Name != ''"><Line>...</Line></Condition>
      </CustomDataNode>
    </Script>
  Element / Link write a data model value (by id, f* functions applied; prefix, suffix, separator, indent),
  Text a fixed text (Translation children chosen by lcid), Condition its content when "when" holds and
  "whenNot" does not, List its content once per recipient, Image an image, Snippet a snippet block.
  Lines are separated by a line break when later content follows (version 2 also looks into Conditions).
  Output: <CustomContentSection> with one Text, Image or Bookmark per CustomDataNode, ids "CustomElements.<id>".
  Parameters: Cmd ("Design" writes placeholders) and LCID.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <xsl:import href="../Stylesheet/ScriptFunctions.xsl"/>
  <xsl:import href="../Stylesheet/CustomXmlPart.xsl"/>

  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>

  <xsl:param name="Cmd"/>
  <xsl:param name="LCID"/>

  <xsl:variable name="designmodus" select="$Cmd = 'Design'"/>
  <xsl:variable name="lcid_norm"><xsl:value-of select="normalize-space($LCID)"/></xsl:variable>

  <xsl:template match="/">
    <xsl:call-template name="customElements">
      <xsl:with-param name="context" select="."/>
    </xsl:call-template>
  </xsl:template>

  <!-- One plain custom part element per CustomDataNode, inside one content section. -->
  <xsl:template name="customElements">
    <xsl:param name="context"/>
    <xsl:call-template name="customPartSection">
      <xsl:with-param name="unserializedElementFormat">true</xsl:with-param>
      <xsl:with-param name="sectionName" select="''"/>
      <xsl:with-param name="customPartElements">
        <xsl:for-each select="$context//CustomDataNode">
          <xsl:call-template name="customPartElement">
            <xsl:with-param name="current" select="."/>
            <xsl:with-param name="unserializedElementFormat">true</xsl:with-param>
            <xsl:with-param name="typ">
              <xsl:choose>
                <xsl:when test="*[name() = 'Image']">image</xsl:when>
                <xsl:when test="*[name() = 'Snippet']">bookmark</xsl:when>
                <xsl:otherwise>text</xsl:otherwise>
              </xsl:choose>
            </xsl:with-param>
            <xsl:with-param name="id" select="@id"/>
            <xsl:with-param name="label" select="''"/>
            <xsl:with-param name="content">
              <xsl:call-template name="nodeContent">
                <xsl:with-param name="content" select="."/>
              </xsl:call-template>
            </xsl:with-param>
            <xsl:with-param name="contentEliminateStartLineBreak">false</xsl:with-param>
            <xsl:with-param name="locked" select="''"/>
            <xsl:with-param name="tracked" select="@tracked"/>
            <xsl:with-param name="isChecked" select="''"/>
            <xsl:with-param name="isDocumentParam" select="''"/>
            <xsl:with-param name="row" select="''"/>
            <xsl:with-param name="column" select="''"/>
            <xsl:with-param name="columnSpan" select="''"/>
            <xsl:with-param name="multiline" select="''"/>
            <xsl:with-param name="multilineRows" select="''"/>
            <xsl:with-param name="tooltip" select="''"/>
            <xsl:with-param name="required" select="''"/>
            <xsl:with-param name="regex" select="''"/>
            <xsl:with-param name="validationMessage" select="''"/>
            <xsl:with-param name="isInputEnabled" select="''"/>
            <xsl:with-param name="visible" select="''"/>
            <xsl:with-param name="selectedContent" select="''"/>
            <xsl:with-param name="isSearchEnabled" select="''"/>
            <xsl:with-param name="isEditable" select="''"/>
            <xsl:with-param name="keys" select="''"/>
            <xsl:with-param name="view" select="''"/>
            <xsl:with-param name="isNowDefault" select="''"/>
            <xsl:with-param name="dateformat" select="''"/>
            <xsl:with-param name="calendar" select="''"/>
            <xsl:with-param name="name" select="@name"/>
            <xsl:with-param name="update" select="@update"/>
            <xsl:with-param name="xpath" select="''"/>
            <xsl:with-param name="designmodus" select="$designmodus"/>
            <xsl:with-param name="nameprefix">CustomElements.</xsl:with-param>
          </xsl:call-template>
        </xsl:for-each>
      </xsl:with-param>
      <xsl:with-param name="groups" select="''"/>
      <xsl:with-param name="windowWidth" select="''"/>
      <xsl:with-param name="windowHeight" select="''"/>
      <xsl:with-param name="minWindowWidth" select="''"/>
      <xsl:with-param name="maxWindowWidth" select="''"/>
      <xsl:with-param name="minWindowHeight" select="''"/>
      <xsl:with-param name="maxWindowHeight" select="''"/>
    </xsl:call-template>
  </xsl:template>

  <!-- Image nodes render their children directly; all others render line by line. -->
  <xsl:template name="nodeContent">
    <xsl:param name="content"/>
    <xsl:choose>
      <xsl:when test="$content/*[name() = 'Image']">
        <xsl:call-template name="renderLine">
          <xsl:with-param name="line" select="$content"/>
          <xsl:with-param name="relativUrl" select="''"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="renderContent">
          <xsl:with-param name="rootTag" select="$content"/>
          <xsl:with-param name="relativUrl" select="''"/>
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Lines, conditions, lists, snippets and single elements of a node, in order. -->
  <xsl:template name="renderContent">
    <xsl:param name="rootTag"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="childCount" select="count($rootTag/*)"/>
    <xsl:for-each select="$rootTag/*">
      <xsl:choose>
        <xsl:when test="name() = 'Line'">
          <xsl:variable name="lineContent">
            <xsl:call-template name="renderLine">
              <xsl:with-param name="line" select="."/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:choose>
            <xsl:when test="normalize-space($lineContent) != ''">
              <xsl:call-template name="replaceString">
                <xsl:with-param name="text" select="@prefix"/>
                <xsl:with-param name="replace" select="$tab"/>
                <xsl:with-param name="by" select="$tab_intern"/>
              </xsl:call-template>
              <xsl:copy-of select="$lineContent"/>
              <xsl:call-template name="replaceString">
                <xsl:with-param name="text" select="@suffix"/>
                <xsl:with-param name="replace" select="$tab"/>
                <xsl:with-param name="by" select="$tab_intern"/>
              </xsl:call-template>
              <xsl:variable name="version">
                <xsl:variable name="inherited" select="normalize-space(ancestor::CustomDataNode[@version][1]/@version)"/>
                <xsl:choose>
                  <xsl:when test="$inherited = ''"><xsl:value-of select="normalize-space((//Script[@version])[1]/@version)"/></xsl:when>
                  <xsl:otherwise><xsl:value-of select="$inherited"/></xsl:otherwise>
                </xsl:choose>
              </xsl:variable>
              <xsl:variable name="lineBody">
                <xsl:choose>
                  <xsl:when test="$version = '2'">
                    <xsl:call-template name="followingContent">
                      <xsl:with-param name="context" select="."/>
                      <xsl:with-param name="line" select="."/>
                      <xsl:with-param name="relativUrl" select="$relativUrl"/>
                    </xsl:call-template>
                  </xsl:when>
                  <xsl:otherwise>
                    <xsl:for-each select="following-sibling::*">
                      <xsl:call-template name="renderLine">
                        <xsl:with-param name="line" select="."/>
                        <xsl:with-param name="relativUrl" select="$relativUrl"/>
                      </xsl:call-template>
                    </xsl:for-each>
                  </xsl:otherwise>
                </xsl:choose>
              </xsl:variable>
              <xsl:call-template name="lineBreak">
                <xsl:with-param name="line" select="."/>
                <xsl:with-param name="lineBody" select="$lineBody"/>
                <xsl:with-param name="version" select="$version"/>
                <xsl:with-param name="lineContent" select="$lineContent"/>
                <xsl:with-param name="relativUrl" select="$relativUrl"/>
                <xsl:with-param name="rootTag" select="$rootTag"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="@emptyLine = 'true'">
              <xsl:value-of select="$newlinefix_intern"/>
            </xsl:when>
          </xsl:choose>
        </xsl:when>
        <xsl:when test="name() = 'Condition'">
          <xsl:variable name="firstResult">
            <xsl:call-template name="evaluateConditions">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="conditions" select="@when"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
              <xsl:with-param name="model" select="''"/>
              <xsl:with-param name="data" select="''"/>
              <xsl:with-param name="datatype" select="''"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:variable name="secondResult">
            <xsl:call-template name="evaluateConditionsIfNotEmpty">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="conditions" select="@whenNot"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
              <xsl:with-param name="model" select="''"/>
              <xsl:with-param name="data" select="''"/>
              <xsl:with-param name="datatype" select="''"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:if test="$firstResult = 'true' and $secondResult != 'true'">
            <xsl:call-template name="renderContent">
              <xsl:with-param name="rootTag" select="."/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
          </xsl:if>
        </xsl:when>
        <xsl:when test="name() = 'List'">
          <xsl:call-template name="list">
            <xsl:with-param name="nodeList" select="."/>
            <xsl:with-param name="list" select="."/>
          </xsl:call-template>
        </xsl:when>
        <xsl:when test="name() = 'Snippet'">
          <xsl:call-template name="snippet">
            <xsl:with-param name="contextNode" select="."/>
            <xsl:with-param name="snippet" select="."/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise>
          <xsl:if test="name() = 'Element'">
            <xsl:call-template name="element">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="element" select="."/>
              <xsl:with-param name="line" select="$rootTag"/>
              <xsl:with-param name="pos" select="position()"/>
              <xsl:with-param name="last" select="$childCount"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
          </xsl:if>
          <xsl:call-template name="text">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="element" select="."/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
          <xsl:call-template name="condition">
            <xsl:with-param name="contextNode" select="."/>
            <xsl:with-param name="condition" select="."/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
          <xsl:call-template name="link">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="element" select="."/>
            <xsl:with-param name="line" select="$rootTag"/>
            <xsl:with-param name="pos" select="position()"/>
            <xsl:with-param name="last" select="$childCount"/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
          <xsl:call-template name="snippet">
            <xsl:with-param name="contextNode" select="."/>
            <xsl:with-param name="snippet" select="."/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:for-each>
  </xsl:template>

  <!-- Version 2: the content that follows a line, Conditions included when they hold. -->
  <xsl:template name="followingContent">
    <xsl:param name="context"/>
    <xsl:param name="line"/>
    <xsl:param name="relativUrl"/>
    <xsl:for-each select="$line/following-sibling::*">
      <xsl:choose>
        <xsl:when test="name() = 'Line'">
          <xsl:call-template name="renderLine">
            <xsl:with-param name="line" select="."/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:when test="name() = 'Condition'">
          <xsl:variable name="firstResult">
            <xsl:call-template name="evaluateConditions">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="conditions" select="@when"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
              <xsl:with-param name="model" select="''"/>
              <xsl:with-param name="data" select="''"/>
              <xsl:with-param name="datatype" select="''"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:variable name="secondResult">
            <xsl:call-template name="evaluateConditionsIfNotEmpty">
              <xsl:with-param name="context" select="."/>
              <xsl:with-param name="conditions" select="@whenNot"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
              <xsl:with-param name="model" select="''"/>
              <xsl:with-param name="data" select="''"/>
              <xsl:with-param name="datatype" select="''"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:if test="$firstResult = 'true' and $secondResult != 'true'">
            <xsl:call-template name="renderContent">
              <xsl:with-param name="rootTag" select="."/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
          </xsl:if>
        </xsl:when>
      </xsl:choose>
    </xsl:for-each>
  </xsl:template>

  <!--
    A line ends with a line break when non-blank content follows it. In version 2 the last line of a
    Condition also looks at the content after the Condition, up through nested Conditions.
  -->
  <xsl:template name="lineBreak">
    <xsl:param name="line"/>
    <xsl:param name="lineBody"/>
    <xsl:param name="version"/>
    <xsl:param name="lineContent"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="rootTag"/>
    <xsl:choose>
      <xsl:when test="normalize-space($lineBody) != ''">
        <xsl:value-of select="$newline_intern"/>
      </xsl:when>
      <xsl:when test="$version = '2' and name($rootTag) = 'Condition'">
        <xsl:call-template name="lineBreak">
          <xsl:with-param name="line" select="$rootTag"/>
          <xsl:with-param name="lineBody">
            <xsl:call-template name="followingContent">
              <xsl:with-param name="context" select="$rootTag"/>
              <xsl:with-param name="line" select="$rootTag"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
          </xsl:with-param>
          <xsl:with-param name="version" select="$version"/>
          <xsl:with-param name="lineContent" select="$lineContent"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="rootTag" select="$rootTag/.."/>
        </xsl:call-template>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- A List: its content once per recipient (Contact.Recipient.N.), optionally filtered by addressing type. -->
  <xsl:template name="list">
    <xsl:param name="nodeList"/>
    <xsl:param name="list"/>
    <xsl:if test="name($list) = 'List'">
      <xsl:variable name="recipients" select="$nodeList/ancestor-or-self::node()[last()]//Text[starts-with(@id, 'Contact.Recipient.') and contains(@id, '.AddressingType') and not(contains(@id, '.Spec'))]"/>
      <xsl:choose>
        <xsl:when test="$list/@filter and $list/@filter != ''">
          <xsl:for-each select="$recipients[$list/@filter = .]">
            <xsl:call-template name="listItem">
              <xsl:with-param name="list" select="$list"/>
              <xsl:with-param name="element" select="."/>
              <xsl:with-param name="position" select="position()"/>
              <xsl:with-param name="last" select="last()"/>
            </xsl:call-template>
          </xsl:for-each>
        </xsl:when>
        <xsl:otherwise>
          <xsl:for-each select="$recipients">
            <xsl:call-template name="listItem">
              <xsl:with-param name="list" select="$list"/>
              <xsl:with-param name="element" select="."/>
              <xsl:with-param name="position" select="position()"/>
              <xsl:with-param name="last" select="last()"/>
            </xsl:call-template>
          </xsl:for-each>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:if>
  </xsl:template>

  <xsl:template name="listItem">
    <xsl:param name="list"/>
    <xsl:param name="element"/>
    <xsl:param name="position"/>
    <xsl:param name="last"/>
    <xsl:if test="not(contains($element/@id, 'Contact.Recipient.Selected.') and $list/@selected = 'false')">
      <xsl:variable name="text">
        <xsl:call-template name="renderContent">
          <xsl:with-param name="rootTag" select="$list"/>
          <xsl:with-param name="relativUrl">
            <xsl:choose>
              <xsl:when test="contains($element/@id, 'Contact.Recipient.Selected.')">Contact.Recipient.Selected.</xsl:when>
              <xsl:otherwise><xsl:value-of select="concat('Contact.Recipient.', substring-before(substring-after($element/@id, 'Contact.Recipient.'), '.'), '.')"/></xsl:otherwise>
            </xsl:choose>
          </xsl:with-param>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="$position &gt; 1 and $text != '' and $list/@separator">
        <xsl:call-template name="replaceString">
          <xsl:with-param name="text" select="$list/@separator"/>
          <xsl:with-param name="replace" select="$tab"/>
          <xsl:with-param name="by" select="$tab_intern"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:value-of select="$text"/>
      <xsl:if test="$position != $last and $list/Line">
        <xsl:value-of select="$newline"/>
      </xsl:if>
    </xsl:if>
  </xsl:template>

  <!-- The elements of one line, each in turn. -->
  <xsl:template name="renderLine">
    <xsl:param name="line"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="last" select="count($line/*)"/>
    <xsl:for-each select="$line/*">
      <xsl:call-template name="renderElement">
        <xsl:with-param name="line" select="$line"/>
        <xsl:with-param name="pos" select="position()"/>
        <xsl:with-param name="last" select="$last"/>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
      </xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <!-- The elements of a line after position pos, only to test whether anything follows. -->
  <xsl:template name="followingElements">
    <xsl:param name="line"/>
    <xsl:param name="pos"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="last" select="count($line/*)"/>
    <xsl:for-each select="$line/*">
      <xsl:if test="position() &gt; $pos">
        <xsl:call-template name="renderElement">
          <xsl:with-param name="line" select="$line"/>
          <xsl:with-param name="pos" select="position()"/>
          <xsl:with-param name="last" select="$last"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:if>
    </xsl:for-each>
  </xsl:template>

  <!-- The context element inside a line: Element, Text, Image, Condition, List, Link or Snippet. -->
  <xsl:template name="renderElement">
    <xsl:param name="line"/>
    <xsl:param name="pos"/>
    <xsl:param name="last"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name() = 'Element'">
      <xsl:call-template name="element">
        <xsl:with-param name="context" select="."/>
        <xsl:with-param name="element" select="."/>
        <xsl:with-param name="line" select="$line"/>
        <xsl:with-param name="pos" select="$pos"/>
        <xsl:with-param name="last" select="$last"/>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:call-template name="text">
      <xsl:with-param name="context" select="."/>
      <xsl:with-param name="element" select="."/>
      <xsl:with-param name="relativUrl" select="$relativUrl"/>
    </xsl:call-template>
    <xsl:call-template name="image">
      <xsl:with-param name="contextNode" select="."/>
      <xsl:with-param name="imageElement" select="."/>
      <xsl:with-param name="relativUrl" select="$relativUrl"/>
      <xsl:with-param name="withEmptyImageDefault" select="''"/>
    </xsl:call-template>
    <xsl:call-template name="condition">
      <xsl:with-param name="contextNode" select="."/>
      <xsl:with-param name="condition" select="."/>
      <xsl:with-param name="relativUrl" select="$relativUrl"/>
    </xsl:call-template>
    <xsl:call-template name="list">
      <xsl:with-param name="nodeList" select="."/>
      <xsl:with-param name="list" select="."/>
    </xsl:call-template>
    <xsl:call-template name="link">
      <xsl:with-param name="context" select="."/>
      <xsl:with-param name="element" select="."/>
      <xsl:with-param name="line" select="$line"/>
      <xsl:with-param name="pos" select="$pos"/>
      <xsl:with-param name="last" select="$last"/>
      <xsl:with-param name="relativUrl" select="$relativUrl"/>
    </xsl:call-template>
    <xsl:call-template name="snippet">
      <xsl:with-param name="contextNode" select="."/>
      <xsl:with-param name="snippet" select="."/>
      <xsl:with-param name="relativUrl" select="$relativUrl"/>
    </xsl:call-template>
  </xsl:template>

  <!--
    An Element or Link: prefix, value and suffix when the value is not empty, then the separator when
    more non-blank content follows in the line.
  -->
  <xsl:template name="element">
    <xsl:param name="context"/>
    <xsl:param name="element"/>
    <xsl:param name="line"/>
    <xsl:param name="pos"/>
    <xsl:param name="last"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name($element) = 'Element' or name($element) = 'Link'">
      <xsl:variable name="url">
        <xsl:call-template name="fieldUrl">
          <xsl:with-param name="element" select="$element"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:variable name="content">
        <xsl:variable name="indent">
          <xsl:call-template name="replaceString">
            <xsl:with-param name="text" select="$element/@indent"/>
            <xsl:with-param name="replace" select="$tab"/>
            <xsl:with-param name="by" select="$tab_intern"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="fieldValue">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="url" select="$url"/>
          <xsl:with-param name="indent" select="$indent"/>
          <xsl:with-param name="element" select="$element"/>
          <xsl:with-param name="datatype" select="''"/>
          <xsl:with-param name="lcid" select="$lcid_norm"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:variable name="linkText">
        <xsl:call-template name="linkText">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="url" select="$url"/>
          <xsl:with-param name="element" select="$element"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="normalize-space($linkText) != '' and $custompart_textElementEmpty != normalize-space($linkText) and $space != normalize-space($linkText)">
        <xsl:if test="$element/@id != '' and normalize-space($content) != '' and $custompart_textElementEmpty != normalize-space($content) and $space != normalize-space($content)">
          <xsl:call-template name="replaceString">
            <xsl:with-param name="text" select="$element/@prefix"/>
            <xsl:with-param name="replace" select="$tab"/>
            <xsl:with-param name="by" select="$tab_intern"/>
          </xsl:call-template>
          <xsl:value-of select="$linkText"/>
          <xsl:call-template name="replaceString">
            <xsl:with-param name="text" select="$element/@suffix"/>
            <xsl:with-param name="replace" select="$tab"/>
            <xsl:with-param name="by" select="$tab_intern"/>
          </xsl:call-template>
          <xsl:variable name="lineText">
            <xsl:call-template name="followingElements">
              <xsl:with-param name="line" select="$line"/>
              <xsl:with-param name="pos" select="$pos"/>
              <xsl:with-param name="relativUrl" select="$relativUrl"/>
            </xsl:call-template>
            <xsl:if test="name($line) = 'Condition'">
              <xsl:variable name="number">
                <xsl:call-template name="conditionPosition">
                  <xsl:with-param name="condition" select="$line"/>
                </xsl:call-template>
              </xsl:variable>
              <xsl:call-template name="followingElements">
                <xsl:with-param name="line" select="$line/ancestor::Line[1]"/>
                <xsl:with-param name="pos" select="$number"/>
                <xsl:with-param name="relativUrl" select="$relativUrl"/>
              </xsl:call-template>
            </xsl:if>
          </xsl:variable>
          <xsl:if test="name($element) != 'Link' and normalize-space($lineText) != '' and $custompart_textElementEmpty != normalize-space($lineText) and $space != normalize-space($lineText)">
            <xsl:call-template name="replaceString">
              <xsl:with-param name="text" select="$element/@separator"/>
              <xsl:with-param name="replace" select="$tab"/>
              <xsl:with-param name="by" select="$tab_intern"/>
            </xsl:call-template>
          </xsl:if>
        </xsl:if>
      </xsl:if>
    </xsl:if>
  </xsl:template>

  <!-- Inside a list, Contact.Recipient.Selected. ids and plain ids are taken relative to the recipient. -->
  <xsl:template name="fieldUrl">
    <xsl:param name="element"/>
    <xsl:param name="relativUrl"/>
    <xsl:choose>
      <xsl:when test="$relativUrl and $relativUrl != ''">
        <xsl:choose>
          <xsl:when test="starts-with($element/@id, 'Contact.Recipient.Selected.')">
            <xsl:value-of select="concat($relativUrl, substring-after($element/@id, 'Contact.Recipient.Selected.'))"/>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="concat($relativUrl, $element/@id)"/></xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$element/@id"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The position of a Condition in its line, counted through nested Conditions; 1000 for anything else. -->
  <xsl:template name="conditionPosition">
    <xsl:param name="condition"/>
    <xsl:choose>
      <xsl:when test="name($condition[1]) = 'Condition'">
        <xsl:choose>
          <xsl:when test="name($condition/..) = 'Condition'">
            <xsl:call-template name="conditionPosition">
              <xsl:with-param name="condition" select="$condition/.."/>
            </xsl:call-template>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="count($condition/preceding-sibling::*) + 1"/></xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>1000</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!--
    The value of a data model node (by id) with the element's functions applied, one line per line
    break, each line after indent. A quoted id is a constant.
  -->
  <xsl:template name="fieldValue">
    <xsl:param name="context"/>
    <xsl:param name="url"/>
    <xsl:param name="indent"/>
    <xsl:param name="element"/>
    <xsl:param name="datatype"/>
    <xsl:param name="lcid"/>
    <xsl:variable name="urlNorm"><xsl:value-of select="normalize-space($url)"/></xsl:variable>
    <xsl:choose>
      <xsl:when test="starts-with($urlNorm, '&quot;')">
        <xsl:call-template name="printQuotedXPath">
          <xsl:with-param name="test" select="$urlNorm"/>
          <xsl:with-param name="xpathNorm" select="$urlNorm"/>
          <xsl:with-param name="xpathRestElements" select="''"/>
          <xsl:with-param name="datatype" select="$datatype"/>
          <xsl:with-param name="data" select="''"/>
          <xsl:with-param name="xpath" select="$element"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:variable name="converted">
          <xsl:call-template name="applyspecChange">
            <xsl:with-param name="string" select="string((//DataModel//*[@id = string($urlNorm)])[1])"/>
            <xsl:with-param name="eliminateStartLineBreak">false</xsl:with-param>
            <xsl:with-param name="eliminateEndLineBreak" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:variable name="functioned">
          <xsl:call-template name="applyXPathFunctionValueEvaluate">
            <xsl:with-param name="text" select="$converted"/>
            <xsl:with-param name="functions" select="$element"/>
            <xsl:with-param name="lcid" select="$lcid"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="printWithLineBreak">
          <xsl:with-param name="string" select="$functioned"/>
          <xsl:with-param name="lineprefix" select="$indent"/>
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The text written for an Element (its value) or a Link (an anchor around it). -->
  <xsl:template name="linkText">
    <xsl:param name="context"/>
    <xsl:param name="url"/>
    <xsl:param name="element"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="value">
      <xsl:call-template name="fieldValue">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="url" select="$url"/>
        <xsl:with-param name="indent">
          <xsl:call-template name="replaceString">
            <xsl:with-param name="text" select="$element/@indent"/>
            <xsl:with-param name="replace" select="$tab"/>
            <xsl:with-param name="by" select="$tab_intern"/>
          </xsl:call-template>
        </xsl:with-param>
        <xsl:with-param name="element" select="$element"/>
        <xsl:with-param name="datatype" select="''"/>
        <xsl:with-param name="lcid" select="$lcid_norm"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="name($element) = 'Link'">
        <xsl:call-template name="anchor">
          <xsl:with-param name="type" select="$element/@type"/>
          <xsl:with-param name="uri" select="$value"/>
          <xsl:with-param name="text">
            <xsl:choose>
              <xsl:when test="$element/@text"><xsl:value-of select="$element/@text"/></xsl:when>
              <xsl:otherwise><xsl:value-of select="$value"/></xsl:otherwise>
            </xsl:choose>
          </xsl:with-param>
          <xsl:with-param name="imageName" select="$element/@imageName"/>
          <xsl:with-param name="imageURL" select="$element/@imageURL"/>
          <xsl:with-param name="imageWidth" select="$element/@imageWidth"/>
          <xsl:with-param name="imageHeight" select="$element/@imageHeight"/>
          <xsl:with-param name="bindingImage" select="$element/@bindingImage"/>
          <xsl:with-param name="imageSize" select="$element/@imageSize"/>
          <xsl:with-param name="imageDataBase64" select="$element/@imageDataBase64"/>
          <xsl:with-param name="imageAltText" select="$element/@imageAltText"/>
          <xsl:with-param name="style" select="$element/@style"/>
          <xsl:with-param name="styleName" select="$element/@styleName"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$value"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- A Link element is written like an Element, as an anchor. -->
  <xsl:template name="link">
    <xsl:param name="context"/>
    <xsl:param name="element"/>
    <xsl:param name="line"/>
    <xsl:param name="pos"/>
    <xsl:param name="last"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name($element) = 'Link'">
      <xsl:call-template name="element">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="element" select="$element"/>
        <xsl:with-param name="line" select="$line"/>
        <xsl:with-param name="pos" select="$pos"/>
        <xsl:with-param name="last" select="$last"/>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- A CDATA-wrapped anchor; mail and profile types build their address from the entry. -->
  <xsl:template name="anchor">
    <xsl:param name="type"/>
    <xsl:param name="uri"/>
    <xsl:param name="text"/>
    <xsl:param name="imageName"/>
    <xsl:param name="imageURL"/>
    <xsl:param name="imageWidth"/>
    <xsl:param name="imageHeight"/>
    <xsl:param name="bindingImage"/>
    <xsl:param name="imageSize"/>
    <xsl:param name="imageDataBase64"/>
    <xsl:param name="imageAltText"/>
    <xsl:param name="style"/>
    <xsl:param name="styleName"/>
    <xsl:variable name="href">
      <xsl:choose>
        <xsl:when test="$type[. != ''] and $uri != ''">
          <xsl:choose>
            <xsl:when test="$type = 'Mail' or $type = 'mail' or $type = 'mailto' or $type = 'Mailto'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">mailto:</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement" select="''"/>
                <xsl:with-param name="hostText">mailto:</xsl:with-param>
                <xsl:with-param name="protocolText" select="''"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$type = 'Xing' or $type = 'XingProfile'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">http://www.xing.com/profiles/</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement">_</xsl:with-param>
                <xsl:with-param name="hostText">www.xing.com/profiles/</xsl:with-param>
                <xsl:with-param name="protocolText">http://</xsl:with-param>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$type = 'Twitter' or $type = 'TwitterProfile'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">https://twitter.com/</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement" select="''"/>
                <xsl:with-param name="hostText">twitter.com/</xsl:with-param>
                <xsl:with-param name="protocolText">https://</xsl:with-param>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$type = 'LinkedIn' or $type = 'LinkedInProfile'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">http://www.linkedin.com/in/</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement" select="''"/>
                <xsl:with-param name="hostText">www.linkedin.com/in/</xsl:with-param>
                <xsl:with-param name="protocolText">http://</xsl:with-param>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$type = 'Google+' or $type = 'Google+Profile'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">https://plus.google.com/</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement" select="''"/>
                <xsl:with-param name="hostText">plus.google.com/</xsl:with-param>
                <xsl:with-param name="protocolText">https://</xsl:with-param>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$type = 'Facebook' or $type = 'FacebookProfile'">
              <xsl:call-template name="profileLink">
                <xsl:with-param name="prefix">https://www.facebook.com/</xsl:with-param>
                <xsl:with-param name="profileUri" select="$uri"/>
                <xsl:with-param name="spaceReplacement" select="''"/>
                <xsl:with-param name="hostText">www.facebook.com/</xsl:with-param>
                <xsl:with-param name="protocolText">https://</xsl:with-param>
              </xsl:call-template>
            </xsl:when>
            <xsl:otherwise><xsl:value-of select="$uri"/></xsl:otherwise>
          </xsl:choose>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$uri"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$href != ''">
      <xsl:text disable-output-escaping="yes">&lt;![CDATA[</xsl:text>
      <a target="_blank" href="{$href}">
        <span>
          <xsl:if test="$style[. != '']"><xsl:attribute name="style"><xsl:value-of select="$style"/></xsl:attribute></xsl:if>
          <xsl:if test="$styleName[. != '']"><xsl:attribute name="class"><xsl:value-of select="$styleName"/></xsl:attribute></xsl:if>
          <xsl:value-of select="$text"/>
        </span>
        <xsl:call-template name="anchorImage">
          <xsl:with-param name="imageURL" select="$imageURL"/>
          <xsl:with-param name="imageWidth" select="$imageWidth"/>
          <xsl:with-param name="imageHeight" select="$imageHeight"/>
          <xsl:with-param name="imageDataBase64" select="$imageDataBase64"/>
          <xsl:with-param name="imageAltText" select="$imageAltText"/>
        </xsl:call-template>
      </a>
      <xsl:text disable-output-escaping="yes">]]&gt;</xsl:text>
    </xsl:if>
  </xsl:template>

  <!-- The entry lower-cased, without host and protocol, after the profile prefix. -->
  <xsl:template name="profileLink">
    <xsl:param name="prefix"/>
    <xsl:param name="profileUri"/>
    <xsl:param name="spaceReplacement"/>
    <xsl:param name="hostText"/>
    <xsl:param name="protocolText"/>
    <xsl:variable name="withoutProtocol">
      <xsl:variable name="withoutHost">
        <xsl:variable name="profileName">
          <xsl:call-template name="toLower">
            <xsl:with-param name="text" select="translate($profileUri, ' ', $spaceReplacement)"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="replaceString">
          <xsl:with-param name="text" select="$profileName"/>
          <xsl:with-param name="replace" select="$hostText"/>
          <xsl:with-param name="by" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:call-template name="replaceString">
        <xsl:with-param name="text" select="$withoutHost"/>
        <xsl:with-param name="replace" select="$protocolText"/>
        <xsl:with-param name="by" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:value-of select="concat($prefix, $withoutProtocol)"/>
  </xsl:template>

  <!-- The image of a link, from a URL or inline base64 data. -->
  <xsl:template name="anchorImage">
    <xsl:param name="imageURL"/>
    <xsl:param name="imageWidth"/>
    <xsl:param name="imageHeight"/>
    <xsl:param name="imageDataBase64"/>
    <xsl:param name="imageAltText"/>
    <xsl:if test="$imageURL[. != ''] or $imageDataBase64[. != '']">
      <img>
        <xsl:attribute name="src">
          <xsl:choose>
            <xsl:when test="$imageDataBase64[. != '']"><xsl:value-of select="concat('data:image/png;base64,', $imageDataBase64)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$imageURL"/></xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
        <xsl:if test="$imageWidth[. != '']"><xsl:attribute name="width"><xsl:value-of select="$imageWidth"/></xsl:attribute></xsl:if>
        <xsl:if test="$imageHeight[. != '']"><xsl:attribute name="height"><xsl:value-of select="$imageHeight"/></xsl:attribute></xsl:if>
        <xsl:if test="$imageAltText[. != '']"><xsl:attribute name="alt"><xsl:value-of select="$imageAltText"/></xsl:attribute></xsl:if>
      </img>
    </xsl:if>
  </xsl:template>

  <!-- A Text element: its own text, or the Translation child whose lcid matches (else the first). -->
  <xsl:template name="text">
    <xsl:param name="context"/>
    <xsl:param name="element"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name($element) = 'Text'">
      <xsl:call-template name="localizedText">
        <xsl:with-param name="element" select="$element"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template name="localizedText">
    <xsl:param name="element"/>
    <xsl:choose>
      <xsl:when test="not($element/Translation)"><xsl:value-of select="$element"/></xsl:when>
      <xsl:when test="not($element/Translation[@lcid])"><xsl:value-of select="$element/Translation[1]"/></xsl:when>
      <xsl:when test="not($element/Translation[@lcid = string($lcid_norm)])"><xsl:value-of select="$element/Translation[1]"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="$element/Translation[@lcid = string($lcid_norm)][1]"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- A Condition inside a line: its elements when "when" holds and "whenNot" does not. -->
  <xsl:template name="condition">
    <xsl:param name="contextNode"/>
    <xsl:param name="condition"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name($condition) = 'Condition'">
      <xsl:variable name="whenResult">
        <xsl:call-template name="evaluateConditions">
          <xsl:with-param name="context" select="$contextNode"/>
          <xsl:with-param name="conditions" select="$condition/@when"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="''"/>
          <xsl:with-param name="data" select="''"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:variable name="secondaryResult">
        <xsl:call-template name="evaluateConditionsIfNotEmpty">
          <xsl:with-param name="context" select="$contextNode"/>
          <xsl:with-param name="conditions" select="$condition/@whenNot"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="''"/>
          <xsl:with-param name="data" select="''"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="$whenResult = 'true' and $secondaryResult != 'true'">
        <xsl:call-template name="renderLine">
          <xsl:with-param name="line" select="$condition"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:if>
      <xsl:call-template name="conditionError">
        <xsl:with-param name="element" select="$condition"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template name="conditionError">
    <xsl:param name="element"/>
    <xsl:if test="contains($element/@when, $orCondition) and contains($element/@when, $andCondition)">
      <xsl:value-of select="concat('ERROR:When-Condition with OR- and AND-Condition is not allowed [', $element/@when, ']')"/>
    </xsl:if>
  </xsl:template>

  <!-- A Snippet: its marker block when "when" holds and "whenNot" does not. -->
  <xsl:template name="snippet">
    <xsl:param name="contextNode"/>
    <xsl:param name="snippet"/>
    <xsl:param name="relativUrl"/>
    <xsl:if test="name($snippet) = 'Snippet'">
      <xsl:variable name="whenResult">
        <xsl:call-template name="evaluateConditions">
          <xsl:with-param name="context" select="$contextNode"/>
          <xsl:with-param name="conditions" select="$snippet/@when"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="''"/>
          <xsl:with-param name="data" select="''"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:variable name="secondaryResult">
        <xsl:call-template name="evaluateConditionsIfNotEmpty">
          <xsl:with-param name="context" select="$contextNode"/>
          <xsl:with-param name="conditions" select="$snippet/@whenNot"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="''"/>
          <xsl:with-param name="data" select="''"/>
          <xsl:with-param name="datatype" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="$whenResult = 'true' and $secondaryResult != 'true'">
        <xsl:value-of select="concat('##StartSnippet::', '#ID:', $snippet/@id, '#TYPE:', $snippet/@type, '#CONTENT:', $snippet, '#EndSnippet##')"/>
      </xsl:if>
    </xsl:if>
  </xsl:template>

  <!--
    An Image: the data model image with its id, unless an earlier image of the same node was shown.
    When its conditions fail, the empty image stands in if no later image will be shown.
  -->
  <xsl:template name="image">
    <xsl:param name="contextNode"/>
    <xsl:param name="imageElement"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="withEmptyImageDefault"/>
    <xsl:if test="name($imageElement) = 'Image'">
      <xsl:variable name="alreadyShown">
        <xsl:call-template name="earlierImageShown">
          <xsl:with-param name="imageElement" select="$imageElement"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="not(contains($alreadyShown, 'true'))">
        <xsl:variable name="whenResult">
          <xsl:call-template name="evaluateConditions">
            <xsl:with-param name="context" select="$contextNode"/>
            <xsl:with-param name="conditions" select="$imageElement/@when"/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
            <xsl:with-param name="model" select="''"/>
            <xsl:with-param name="data" select="''"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:variable name="secondaryResult">
          <xsl:call-template name="evaluateConditionsIfNotEmpty">
            <xsl:with-param name="context" select="$contextNode"/>
            <xsl:with-param name="conditions" select="$imageElement/@whenNot"/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
            <xsl:with-param name="model" select="''"/>
            <xsl:with-param name="data" select="''"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:choose>
          <xsl:when test="$whenResult = 'true' and $secondaryResult != 'true'">
            <xsl:variable name="imageId" select="normalize-space($imageElement/@id)"/>
            <xsl:value-of select="(//Image[@id = $imageId][ancestor::DataModel])[1]"/>
          </xsl:when>
          <xsl:when test="$withEmptyImageDefault != 'false'">
            <xsl:variable name="laterImage">
              <xsl:call-template name="laterImageShown">
                <xsl:with-param name="imageElement" select="$imageElement"/>
                <xsl:with-param name="relativUrl" select="$relativUrl"/>
              </xsl:call-template>
            </xsl:variable>
            <xsl:if test="$laterImage = 'false'">
              <xsl:value-of select="$custompart_emptyImage"/>
            </xsl:if>
          </xsl:when>
        </xsl:choose>
        <xsl:call-template name="conditionError">
          <xsl:with-param name="element" select="$imageElement"/>
        </xsl:call-template>
      </xsl:if>
    </xsl:if>
  </xsl:template>

  <!-- "true" for each earlier image of the same node that was shown (its conditions and those around it hold). -->
  <xsl:template name="earlierImageShown">
    <xsl:param name="imageElement"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="ancestorIds" select="$imageElement/ancestor::CustomDataNode/@id"/>
    <xsl:variable name="earlierImages" select="$imageElement/preceding::Image[ancestor::CustomDataNode/@id = $ancestorIds]"/>
    <xsl:for-each select="$earlierImages">
      <xsl:variable name="image" select="."/>
      <xsl:variable name="shown">
        <xsl:call-template name="imageShown">
          <xsl:with-param name="image" select="$image"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:for-each select="ancestor::Condition">
        <xsl:variable name="groupWhen">
          <xsl:call-template name="evaluateConditions">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="conditions" select="@when"/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
            <xsl:with-param name="model" select="''"/>
            <xsl:with-param name="data" select="''"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:variable name="groupWhenNot">
          <xsl:call-template name="evaluateConditionsIfNotEmpty">
            <xsl:with-param name="context" select="."/>
            <xsl:with-param name="conditions" select="@whenNot"/>
            <xsl:with-param name="relativUrl" select="$relativUrl"/>
            <xsl:with-param name="model" select="''"/>
            <xsl:with-param name="data" select="''"/>
            <xsl:with-param name="datatype" select="''"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:value-of select="$shown = 'true' and $groupWhen = 'true' and $groupWhenNot != 'true'"/>
      </xsl:for-each>
      <xsl:if test="not(ancestor::Condition)">
        <xsl:value-of select="$shown"/>
      </xsl:if>
    </xsl:for-each>
    <xsl:if test="not($earlierImages)">false</xsl:if>
  </xsl:template>

  <!-- "true" when a later image of the same node will be shown, else "false". -->
  <xsl:template name="laterImageShown">
    <xsl:param name="imageElement"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="nodeId" select="generate-id($imageElement/ancestor::CustomDataNode[1])"/>
    <xsl:variable name="shown">
      <xsl:for-each select="$imageElement/following::Image[generate-id(ancestor::CustomDataNode[1]) = $nodeId]">
        <xsl:call-template name="imageShown">
          <xsl:with-param name="image" select="."/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
        </xsl:call-template>
      </xsl:for-each>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="contains($shown, 'true')">true</xsl:when>
      <xsl:otherwise>false</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "true" when the image's own conditions hold and the data model has a real image for it. -->
  <xsl:template name="imageShown">
    <xsl:param name="image"/>
    <xsl:param name="relativUrl"/>
    <xsl:variable name="when">
      <xsl:call-template name="evaluateConditions">
        <xsl:with-param name="context" select="$image"/>
        <xsl:with-param name="conditions" select="$image/@when"/>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
        <xsl:with-param name="model" select="''"/>
        <xsl:with-param name="data" select="''"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="whenNot">
      <xsl:call-template name="evaluateConditionsIfNotEmpty">
        <xsl:with-param name="context" select="$image"/>
        <xsl:with-param name="conditions" select="$image/@whenNot"/>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
        <xsl:with-param name="model" select="''"/>
        <xsl:with-param name="data" select="''"/>
        <xsl:with-param name="datatype" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="imageId" select="normalize-space($image/@id)"/>
    <xsl:variable name="images" select="//Image[@id = $imageId][ancestor::DataModel]"/>
    <xsl:value-of select="$when = 'true' and $whenNot != 'true' and boolean($images) and not($images[. = $custompart_emptyImage])"/>
  </xsl:template>

</xsl:stylesheet>
