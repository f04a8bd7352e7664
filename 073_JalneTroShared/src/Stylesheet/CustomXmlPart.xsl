<?xml version="1.0" encoding="utf-8"?>
<!--
  Writes custom data nodes and the content section that holds them, in the serialized form
  (CustomDataNode with xsi:type) or, with unserializedElementFormat 'true', in the plain form
  (Text, Image, CheckBox, Bookmark ... with lower-case attributes). Uses the markers of GlobalFunctions.xsl.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
                exclude-result-prefixes="xsi">

  <xsl:variable name="custompart_textElementTyp">text</xsl:variable>
  <xsl:variable name="custompart_labelElementTyp">label</xsl:variable>
  <xsl:variable name="custompart_ckbElementTyp">checkbox</xsl:variable>
  <xsl:variable name="custompart_imageElementTyp">image</xsl:variable>
  <xsl:variable name="custompart_timeElementTyp">time</xsl:variable>
  <xsl:variable name="custompart_cbbElementTyp">combobox</xsl:variable>
  <xsl:variable name="custompart_bookmarkElementTyp">bookmark</xsl:variable>
  <xsl:variable name="custompart_xpathElementTyp">xpath</xsl:variable>
  <!-- Content of a text node without text. -->
  <xsl:variable name="custompart_textElementEmpty"><xsl:text>&#160;</xsl:text></xsl:variable>
  <!-- A transparent and a grey 1x1 GIF: the empty image and the image shown in design mode. -->
  <xsl:variable name="custompart_emptyImage">R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7</xsl:variable>
  <xsl:variable name="custompart_defaultImage">R0lGODlhAQABAIAAAMzMzP///ywAAAAAAQABAAACAkQBADs=</xsl:variable>
  <xsl:variable name="custompart_comboBoxSeparator_intern"><xsl:text>&#166;</xsl:text></xsl:variable>
  <xsl:variable name="custompart_contentSectionNameParameter">Scripting</xsl:variable>

  <!-- The content section wrapping the written elements. -->
  <xsl:template name="customPartSection">
    <xsl:param name="unserializedElementFormat"/>
    <xsl:param name="sectionName"/>
    <xsl:param name="customPartElements"/>
    <xsl:param name="groups"/>
    <xsl:param name="windowWidth"/>
    <xsl:param name="windowHeight"/>
    <xsl:param name="minWindowWidth"/>
    <xsl:param name="maxWindowWidth"/>
    <xsl:param name="minWindowHeight"/>
    <xsl:param name="maxWindowHeight"/>
    <xsl:variable name="elementName">
      <xsl:choose>
        <xsl:when test="string-length($sectionName) != 0 and $sectionName != ''"><xsl:value-of select="$sectionName"/></xsl:when>
        <xsl:otherwise>CustomContentSection</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$elementName}">
      <xsl:if test="$unserializedElementFormat != 'true'">
        <xsl:attribute name="Name"><xsl:value-of select="$custompart_contentSectionNameParameter"/></xsl:attribute>
      </xsl:if>
      <xsl:if test="string-length($windowWidth) != 0"><xsl:attribute name="WindowWidth"><xsl:value-of select="$windowWidth"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($windowHeight) != 0"><xsl:attribute name="WindowHeight"><xsl:value-of select="$windowHeight"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($minWindowWidth) != 0"><xsl:attribute name="MinWindowWidth"><xsl:value-of select="$minWindowWidth"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($maxWindowWidth) != 0"><xsl:attribute name="MaxWindowWidth"><xsl:value-of select="$maxWindowWidth"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($minWindowHeight) != 0"><xsl:attribute name="MinWindowHeight"><xsl:value-of select="$minWindowHeight"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($maxWindowHeight) != 0"><xsl:attribute name="MaxWindowHeight"><xsl:value-of select="$maxWindowHeight"/></xsl:attribute></xsl:if>
      <xsl:choose>
        <xsl:when test="$unserializedElementFormat = 'true'">
          <xsl:copy-of select="$customPartElements"/>
        </xsl:when>
        <xsl:otherwise>
          <DataNodes>
            <xsl:copy-of select="$customPartElements"/>
          </DataNodes>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:if test="string-length($groups) != 0">
        <xsl:value-of select="$groups"/>
      </xsl:if>
    </xsl:element>
  </xsl:template>

  <!-- One custom data node: works out type, id, label and content, then writes the node of that type. -->
  <xsl:template name="customPartElement">
    <xsl:param name="current"/>
    <xsl:param name="unserializedElementFormat"/>
    <xsl:param name="typ"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="isChecked"/>
    <xsl:param name="isDocumentParam"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="multiline"/>
    <xsl:param name="multilineRows"/>
    <xsl:param name="tooltip"/>
    <xsl:param name="required"/>
    <xsl:param name="regex"/>
    <xsl:param name="validationMessage"/>
    <xsl:param name="isInputEnabled"/>
    <xsl:param name="visible"/>
    <xsl:param name="selectedContent"/>
    <xsl:param name="isSearchEnabled"/>
    <xsl:param name="isEditable"/>
    <xsl:param name="keys"/>
    <xsl:param name="view"/>
    <xsl:param name="isNowDefault"/>
    <xsl:param name="dateformat"/>
    <xsl:param name="calendar"/>
    <xsl:param name="name"/>
    <xsl:param name="update"/>
    <xsl:param name="xpath"/>
    <xsl:param name="designmodus"/>
    <xsl:param name="nameprefix"/>
    <xsl:variable name="elementType">
      <xsl:choose>
        <xsl:when test="$typ = 'Text' or $typ = 'text' or $typ = 'TextNode'"><xsl:value-of select="$custompart_textElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'Label' or $typ = 'label' or $typ = 'LabelNode'"><xsl:value-of select="$custompart_labelElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'CheckBox' or $typ = 'checkbox' or $typ = 'CheckBoxNode'"><xsl:value-of select="$custompart_ckbElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'Image' or $typ = 'image' or $typ = 'ImageNode'"><xsl:value-of select="$custompart_imageElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'Time' or $typ = 'time' or $typ = 'DateTimeNode'"><xsl:value-of select="$custompart_timeElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'ComboBox' or $typ = 'combobox' or $typ = 'ComboBoxNode'"><xsl:value-of select="$custompart_cbbElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'Bookmark' or $typ = 'bookmark'"><xsl:value-of select="$custompart_bookmarkElementTyp"/></xsl:when>
        <xsl:when test="$typ = 'XPath' or $typ = 'xpath' or $typ = 'XPathNode'"><xsl:value-of select="$custompart_xpathElementTyp"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$custompart_textElementTyp"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="elementId">
      <xsl:choose>
        <xsl:when test="$id[. != '']"><xsl:value-of select="concat($nameprefix, $id)"/></xsl:when>
        <xsl:when test="string-length($label) != 0 and $label != ''"><xsl:value-of select="translate(concat($nameprefix, $label), ' ', '')"/></xsl:when>
        <xsl:when test="$current/Id[. != '']"><xsl:value-of select="concat($nameprefix, 'Id')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="translate(concat($nameprefix, name($content)), ' ', '')"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="elementLabel">
      <xsl:choose>
        <xsl:when test="string-length($isDocumentParam) != 0 and $isDocumentParam = 'true'"><xsl:value-of select="$label"/></xsl:when>
        <xsl:when test="string-length($label) != 0 and $label != ''">
          <xsl:choose>
            <xsl:when test="string-length($nameprefix) != 0"><xsl:value-of select="concat($nameprefix, $label)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$label"/></xsl:otherwise>
          </xsl:choose>
        </xsl:when>
        <xsl:when test="$id[. != '']"><xsl:value-of select="concat($nameprefix, $id)"/></xsl:when>
        <xsl:when test="$current/Id[. != '']"><xsl:value-of select="concat($nameprefix, 'Id')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="concat($nameprefix, name($content))"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="isContentEmpty">
      <xsl:choose>
        <xsl:when test="$content != '' and normalize-space(translate($content, $newline_intern, '')) != ''">false</xsl:when>
        <xsl:otherwise>true</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="elementContent">
      <xsl:choose>
        <xsl:when test="not($designmodus) and ($view = 'false' or $isContentEmpty = 'true')">
          <xsl:if test="$elementType = $custompart_imageElementTyp">
            <xsl:value-of select="$custompart_emptyImage"/>
          </xsl:if>
        </xsl:when>
        <xsl:when test="not($designmodus) or $isContentEmpty = 'false'">
          <xsl:choose>
            <xsl:when test="$current/Id[. != ''] and substring($elementId, string-length($elementId) - 2, 3) = '.Id'">
              <xsl:call-template name="applyspecChange">
                <xsl:with-param name="string" select="$current/Id"/>
                <xsl:with-param name="eliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
                <xsl:with-param name="eliminateEndLineBreak" select="''"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:when test="$typ = 'Text' or $typ = 'text' or $typ = 'TextNode'">
              <xsl:call-template name="applyspecChange">
                <xsl:with-param name="string" select="$content"/>
                <xsl:with-param name="eliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
                <xsl:with-param name="eliminateEndLineBreak" select="''"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:otherwise>
              <xsl:value-of select="$content"/>
            </xsl:otherwise>
          </xsl:choose>
        </xsl:when>
        <xsl:when test="$elementType = $custompart_cbbElementTyp or $elementType = $custompart_ckbElementTyp">
          <xsl:value-of select="$content"/>
        </xsl:when>
        <xsl:when test="$elementType = $custompart_textElementTyp">
          <xsl:text>#</xsl:text>
          <xsl:call-template name="lastToken">
            <xsl:with-param name="content" select="$elementLabel"/>
          </xsl:call-template>
          <xsl:text>#</xsl:text>
        </xsl:when>
        <xsl:when test="$elementType = $custompart_imageElementTyp">
          <xsl:value-of select="$custompart_defaultImage"/>
        </xsl:when>
        <xsl:when test="$elementType = $custompart_timeElementTyp">2012-04-27T00:00:01.0000001+01:00</xsl:when>
        <xsl:otherwise>#JalneTro Daten#</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="lockedValue">
      <xsl:choose>
        <xsl:when test="string-length($locked) = 0 or $locked = ''">false</xsl:when>
        <xsl:otherwise><xsl:value-of select="$locked"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="trackedValue">
      <xsl:choose>
        <xsl:when test="$tracked[. != '']"><xsl:value-of select="$tracked"/></xsl:when>
        <xsl:otherwise>false</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="visibleValue">
      <xsl:choose>
        <xsl:when test="string-length($visible) = 0 or $visible = ''">true</xsl:when>
        <xsl:otherwise><xsl:value-of select="$visible"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$elementType = 'text'">
        <xsl:call-template name="textNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="contentEliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="tracked" select="$trackedValue"/>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="multiline" select="$multiline"/>
          <xsl:with-param name="multilineRows" select="$multilineRows"/>
          <xsl:with-param name="tooltip" select="$tooltip"/>
          <xsl:with-param name="required" select="$required"/>
          <xsl:with-param name="regex" select="$regex"/>
          <xsl:with-param name="validationMessage" select="$validationMessage"/>
          <xsl:with-param name="unserializedElementFormat" select="$unserializedElementFormat"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'label'">
        <xsl:call-template name="labelNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="tooltip" select="$tooltip"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'checkbox'">
        <xsl:call-template name="checkBoxNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="tracked" select="$trackedValue"/>
          <xsl:with-param name="isChecked">
            <xsl:choose>
              <xsl:when test="string-length($isChecked) = 0 or $isChecked = ''">false</xsl:when>
              <xsl:otherwise><xsl:value-of select="$isChecked"/></xsl:otherwise>
            </xsl:choose>
          </xsl:with-param>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="tooltip" select="$tooltip"/>
          <xsl:with-param name="isInputEnabled" select="$isInputEnabled"/>
          <xsl:with-param name="unserializedElementFormat" select="$unserializedElementFormat"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'image'">
        <xsl:call-template name="imageNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="unserializedElementFormat" select="$unserializedElementFormat"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'time'">
        <xsl:call-template name="dateTimeNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="tracked" select="$trackedValue"/>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="tooltip" select="$tooltip"/>
          <xsl:with-param name="isNowDefault" select="$isNowDefault"/>
          <xsl:with-param name="dateformat" select="$dateformat"/>
          <xsl:with-param name="calendar" select="$calendar"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'combobox'">
        <xsl:call-template name="comboBoxNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="content" select="$elementContent"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="tracked" select="$trackedValue"/>
          <xsl:with-param name="row" select="$row"/>
          <xsl:with-param name="column" select="$column"/>
          <xsl:with-param name="columnSpan" select="$columnSpan"/>
          <xsl:with-param name="visible" select="$visibleValue"/>
          <xsl:with-param name="tooltip" select="$tooltip"/>
          <xsl:with-param name="selectedContent" select="$selectedContent"/>
          <xsl:with-param name="keys" select="$keys"/>
          <xsl:with-param name="isSearchEnabled" select="$isSearchEnabled"/>
          <xsl:with-param name="isEditable" select="$isEditable"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'bookmark'">
        <xsl:call-template name="bookmarkNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="name" select="$name"/>
          <xsl:with-param name="update" select="$update"/>
          <xsl:with-param name="snippets" select="$elementContent"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$elementType = 'xpath'">
        <xsl:call-template name="xpathNode">
          <xsl:with-param name="type" select="$elementType"/>
          <xsl:with-param name="id" select="$elementId"/>
          <xsl:with-param name="label" select="$elementLabel"/>
          <xsl:with-param name="locked" select="$lockedValue"/>
          <xsl:with-param name="tracked" select="$trackedValue"/>
          <xsl:with-param name="visible">false</xsl:with-param>
          <xsl:with-param name="xpath" select="$xpath"/>
        </xsl:call-template>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- Text node, plain form. -->
  <xsl:template name="textNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="multiline"/>
    <xsl:param name="multilineRows"/>
    <xsl:param name="tooltip"/>
    <xsl:param name="required"/>
    <xsl:param name="regex"/>
    <xsl:param name="validationMessage"/>
    <xsl:param name="unserializedElementFormat"/>
    <Text id="{$id}" locked="{$locked}" tracked="{$tracked}" label="{$label}">
      <xsl:if test="string-length($row) != 0"><xsl:attribute name="row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($column) != 0"><xsl:attribute name="column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="columnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
      <xsl:attribute name="visible"><xsl:value-of select="$visible"/></xsl:attribute>
      <xsl:if test="string-length($multiline) != 0 and $multiline = 'true'"><xsl:attribute name="multiline"><xsl:value-of select="$multiline"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($multilineRows) != 0"><xsl:attribute name="multilineRows"><xsl:value-of select="$multilineRows"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($required) != 0 and $required = 'true'"><xsl:attribute name="Required"><xsl:value-of select="$required"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($regex) != 0"><xsl:attribute name="Regex"><xsl:value-of select="$regex"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($validationMessage) != 0"><xsl:attribute name="ValidationMessage"><xsl:value-of select="$validationMessage"/></xsl:attribute></xsl:if>
      <xsl:call-template name="printCustomPartElement">
        <xsl:with-param name="type" select="$type"/>
        <xsl:with-param name="content" select="$content"/>
        <xsl:with-param name="contentEliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
      </xsl:call-template>
    </Text>
  </xsl:template>

  <!-- Text content: markers become line breaks again; empty content is custompart_textElementEmpty. -->
  <xsl:template name="printCustomPartElement">
    <xsl:param name="type"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:variable name="elementContent">
      <xsl:choose>
        <xsl:when test="normalize-space(translate($content, $newline_intern, '')) != ''">
          <xsl:call-template name="applyspecChangeReplace">
            <xsl:with-param name="string" select="$content"/>
            <xsl:with-param name="eliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise><xsl:value-of select="$custompart_textElementEmpty"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:call-template name="applyChangeWatcher">
      <xsl:with-param name="type" select="$type"/>
      <xsl:with-param name="content" select="$elementContent"/>
      <xsl:with-param name="contentEliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template name="labelNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="locked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="tooltip"/>
    <CustomDataNode xsi:type="LabelNode" Id="{$id}" Locked="{$locked}" Label="{$label}">
      <xsl:if test="string-length($row) != 0"><xsl:attribute name="Row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($column) != 0"><xsl:attribute name="Column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="ColumnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
      <xsl:attribute name="Visible"><xsl:value-of select="$visible"/></xsl:attribute>
      <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
      <xsl:call-template name="applyChangeWatcher">
        <xsl:with-param name="type" select="$type"/>
        <xsl:with-param name="content" select="$content"/>
        <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
      </xsl:call-template>
    </CustomDataNode>
  </xsl:template>

  <xsl:template name="checkBoxNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="isChecked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="tooltip"/>
    <xsl:param name="isInputEnabled"/>
    <xsl:param name="unserializedElementFormat"/>
    <xsl:choose>
      <xsl:when test="$unserializedElementFormat != 'true'">
        <CustomDataNode xsi:type="CheckBoxNode" Id="{$id}" Locked="{$locked}" Tracked="{$tracked}" Label="{$label}">
          <xsl:if test="string-length($row) != 0"><xsl:attribute name="Row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($column) != 0"><xsl:attribute name="Column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="ColumnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($isInputEnabled) != 0 and $isInputEnabled = 'true'"><xsl:attribute name="IsInputEnabled"><xsl:value-of select="$isInputEnabled"/></xsl:attribute></xsl:if>
          <xsl:attribute name="Visible"><xsl:value-of select="$visible"/></xsl:attribute>
          <xsl:attribute name="IsChecked"><xsl:value-of select="$isChecked"/></xsl:attribute>
          <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
          <xsl:call-template name="applyChangeWatcher">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="$content"/>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </CustomDataNode>
      </xsl:when>
      <xsl:otherwise>
        <CheckBox id="{$id}" locked="{$locked}" tracked="{$tracked}" label="{$label}">
          <xsl:if test="string-length($row) != 0"><xsl:attribute name="row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($column) != 0"><xsl:attribute name="column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="columnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
          <xsl:attribute name="visible"><xsl:value-of select="$visible"/></xsl:attribute>
          <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
          <xsl:call-template name="applyChangeWatcher">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="$content"/>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </CheckBox>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="imageNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="locked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="unserializedElementFormat"/>
    <xsl:choose>
      <xsl:when test="$unserializedElementFormat != 'true'">
        <CustomDataNode>
          <xsl:if test="$unserializedElementFormat != 'true'">
            <xsl:attribute name="xsi:type">TextNode</xsl:attribute>
          </xsl:if>
          <xsl:attribute name="Id"><xsl:value-of select="$id"/></xsl:attribute>
          <xsl:attribute name="Locked"><xsl:value-of select="$locked"/></xsl:attribute>
          <xsl:attribute name="Label"><xsl:value-of select="$label"/></xsl:attribute>
          <xsl:if test="string-length($row) != 0"><xsl:attribute name="Row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($column) != 0"><xsl:attribute name="Column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="ColumnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
          <xsl:attribute name="Visible"><xsl:value-of select="$visible"/></xsl:attribute>
          <xsl:call-template name="applyChangeWatcher">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="$content"/>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </CustomDataNode>
      </xsl:when>
      <xsl:otherwise>
        <Image id="{$id}" locked="{$locked}" label="{$label}">
          <xsl:if test="string-length($row) != 0"><xsl:attribute name="row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($column) != 0"><xsl:attribute name="column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
          <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="columnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
          <xsl:attribute name="visible"><xsl:value-of select="$visible"/></xsl:attribute>
          <xsl:call-template name="applyChangeWatcher">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="$content"/>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </Image>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="dateTimeNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="tooltip"/>
    <xsl:param name="isNowDefault"/>
    <xsl:param name="dateformat"/>
    <xsl:param name="calendar"/>
    <CustomDataNode xsi:type="DateTimeNode" Id="{$id}" Locked="{$locked}" Tracked="{$tracked}" Label="{$label}">
      <xsl:if test="string-length($row) != 0"><xsl:attribute name="Row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($column) != 0"><xsl:attribute name="Column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="ColumnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
      <xsl:attribute name="Visible"><xsl:value-of select="$visible"/></xsl:attribute>
      <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($isNowDefault) != 0 and $isNowDefault = 'true'"><xsl:attribute name="IsNowDefault"><xsl:value-of select="$isNowDefault"/></xsl:attribute></xsl:if>
      <xsl:attribute name="DateFormat"><xsl:value-of select="$dateformat"/></xsl:attribute>
      <xsl:attribute name="Calendar"><xsl:value-of select="$calendar"/></xsl:attribute>
      <xsl:if test="string-length($isNowDefault) = 0 or $isNowDefault != 'true'">
        <xsl:call-template name="namedElement">
          <xsl:with-param name="elementName">DateTime</xsl:with-param>
          <xsl:with-param name="type" select="$type"/>
          <xsl:with-param name="content" select="$content"/>
          <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
        </xsl:call-template>
      </xsl:if>
    </CustomDataNode>
  </xsl:template>

  <xsl:template name="comboBoxNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="content"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="row"/>
    <xsl:param name="column"/>
    <xsl:param name="columnSpan"/>
    <xsl:param name="visible"/>
    <xsl:param name="tooltip"/>
    <xsl:param name="selectedContent"/>
    <xsl:param name="keys"/>
    <xsl:param name="isSearchEnabled"/>
    <xsl:param name="isEditable"/>
    <CustomDataNode xsi:type="ComboBoxNode" Id="{$id}" Locked="{$locked}" Tracked="{$tracked}" Label="{$label}">
      <xsl:if test="string-length($row) != 0"><xsl:attribute name="Row"><xsl:value-of select="$row"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($column) != 0"><xsl:attribute name="Column"><xsl:value-of select="$column"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($columnSpan) != 0"><xsl:attribute name="ColumnSpan"><xsl:value-of select="$columnSpan"/></xsl:attribute></xsl:if>
      <xsl:attribute name="Visible"><xsl:value-of select="$visible"/></xsl:attribute>
      <xsl:if test="string-length($tooltip) != 0 and normalize-space($tooltip) != ''"><xsl:attribute name="Tooltip"><xsl:value-of select="$tooltip"/></xsl:attribute></xsl:if>
      <xsl:attribute name="SelectedValue"><xsl:value-of select="$selectedContent"/></xsl:attribute>
      <xsl:if test="string-length($isSearchEnabled) != 0 and $isSearchEnabled = 'true'"><xsl:attribute name="IsSearchEnabled"><xsl:value-of select="$isSearchEnabled"/></xsl:attribute></xsl:if>
      <xsl:if test="string-length($isEditable) != 0 and $isEditable = 'true'"><xsl:attribute name="IsEditable"><xsl:value-of select="$isEditable"/></xsl:attribute></xsl:if>
      <ListItems>
        <xsl:call-template name="comboBoxItems">
          <xsl:with-param name="type" select="$type"/>
          <xsl:with-param name="content" select="$content"/>
          <xsl:with-param name="keys" select="$keys"/>
          <xsl:with-param name="count">1</xsl:with-param>
        </xsl:call-template>
      </ListItems>
    </CustomDataNode>
  </xsl:template>

  <xsl:template name="bookmarkNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="name"/>
    <xsl:param name="update"/>
    <xsl:param name="snippets"/>
    <Bookmark id="{$id}" name="{$name}">
      <xsl:if test="$update and normalize-space($update) != ''">
        <xsl:attribute name="update"><xsl:value-of select="$update"/></xsl:attribute>
      </xsl:if>
      <Snippets>
        <xsl:call-template name="snippets">
          <xsl:with-param name="snippets" select="$snippets"/>
          <xsl:with-param name="type" select="$type"/>
        </xsl:call-template>
      </Snippets>
    </Bookmark>
  </xsl:template>

  <xsl:template name="xpathNode">
    <xsl:param name="type"/>
    <xsl:param name="id"/>
    <xsl:param name="label"/>
    <xsl:param name="locked"/>
    <xsl:param name="tracked"/>
    <xsl:param name="visible"/>
    <xsl:param name="xpath"/>
    <CustomDataNode xsi:type="XPathNode" Id="{$id}" XPath="{$xpath}" Locked="{$locked}" Tracked="{$tracked}" Label="{$label}" Visible="{$visible}"/>
  </xsl:template>

  <!-- One Snippet element per "##StartSnippet::#ID:..#TYPE:..#CONTENT:..#EndSnippet##" block. -->
  <xsl:template name="snippets">
    <xsl:param name="snippets"/>
    <xsl:param name="type"/>
    <xsl:variable name="snippetContent">
      <xsl:choose>
        <xsl:when test="contains($snippets, '##StartSnippet::')"><xsl:value-of select="substring-before(substring-after($snippets, '#CONTENT:'), '#EndSnippet##')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$snippets"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="snippetType">
      <xsl:choose>
        <xsl:when test="contains($snippets, '##StartSnippet::')"><xsl:value-of select="substring-before(substring-after($snippets, '#TYPE:'), '#CONTENT:')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$snippets"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="snippetId">
      <xsl:choose>
        <xsl:when test="contains($snippets, '##StartSnippet::')"><xsl:value-of select="substring-before(substring-after($snippets, '#ID:'), '#TYPE:')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$snippets"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$snippets and $snippets != ''">
      <Snippet>
        <xsl:if test="normalize-space($snippetId) != ''"><xsl:attribute name="id"><xsl:value-of select="$snippetId"/></xsl:attribute></xsl:if>
        <xsl:if test="normalize-space($snippetType) != ''"><xsl:attribute name="type"><xsl:value-of select="$snippetType"/></xsl:attribute></xsl:if>
        <xsl:if test="normalize-space($snippetContent) != ''">
          <xsl:call-template name="applyChangeWatcher">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="$snippetContent"/>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </xsl:if>
      </Snippet>
    </xsl:if>
    <xsl:if test="$snippets and normalize-space($snippets) != '' and contains(substring-after($snippets, '#EndSnippet##'), '##StartSnippet::')">
      <xsl:call-template name="snippets">
        <xsl:with-param name="snippets" select="substring-after($snippets, '#EndSnippet##')"/>
        <xsl:with-param name="type" select="$type"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- One combo box Item per entry; content and keys are split in step on the separator. -->
  <xsl:template name="comboBoxItems">
    <xsl:param name="type"/>
    <xsl:param name="content"/>
    <xsl:param name="keys"/>
    <xsl:param name="count"/>
    <xsl:variable name="key">
      <xsl:choose>
        <xsl:when test="contains($keys, $custompart_comboBoxSeparator_intern)"><xsl:value-of select="substring-before($keys, $custompart_comboBoxSeparator_intern)"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$keys"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$content and $content != ''">
      <Item>
        <Key>
          <xsl:choose>
            <xsl:when test="$key = ''">
              <xsl:call-template name="namedElement">
                <xsl:with-param name="elementName">string</xsl:with-param>
                <xsl:with-param name="type" select="$type"/>
                <xsl:with-param name="content" select="concat('key', $count)"/>
                <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:otherwise>
              <xsl:call-template name="namedElement">
                <xsl:with-param name="elementName">string</xsl:with-param>
                <xsl:with-param name="type" select="$type"/>
                <xsl:with-param name="content" select="$key"/>
                <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
              </xsl:call-template>
            </xsl:otherwise>
          </xsl:choose>
        </Key>
        <Value>
          <xsl:call-template name="namedElement">
            <xsl:with-param name="elementName">string</xsl:with-param>
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content">
              <xsl:choose>
                <xsl:when test="contains($content, $custompart_comboBoxSeparator_intern)"><xsl:value-of select="substring-before($content, $custompart_comboBoxSeparator_intern)"/></xsl:when>
                <xsl:otherwise><xsl:value-of select="$content"/></xsl:otherwise>
              </xsl:choose>
            </xsl:with-param>
            <xsl:with-param name="contentEliminateStartLineBreak" select="''"/>
          </xsl:call-template>
        </Value>
      </Item>
    </xsl:if>
    <xsl:if test="contains($content, $custompart_comboBoxSeparator_intern)">
      <xsl:call-template name="comboBoxItems">
        <xsl:with-param name="type" select="$type"/>
        <xsl:with-param name="content" select="substring-after($content, $custompart_comboBoxSeparator_intern)"/>
        <xsl:with-param name="keys" select="substring-after($keys, $custompart_comboBoxSeparator_intern)"/>
        <xsl:with-param name="count" select="$count + 1"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- The text after the last dot: "a.b.c" gives "c". -->
  <xsl:template name="lastToken">
    <xsl:param name="content"/>
    <xsl:choose>
      <xsl:when test="contains($content, '.')">
        <xsl:call-template name="lastToken">
          <xsl:with-param name="content" select="substring-after($content, '.')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$content"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="namedElement">
    <xsl:param name="elementName"/>
    <xsl:param name="type"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:element name="{$elementName}">
      <xsl:call-template name="applyChangeWatcher">
        <xsl:with-param name="type" select="$type"/>
        <xsl:with-param name="content" select="$content"/>
        <xsl:with-param name="contentEliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
      </xsl:call-template>
    </xsl:element>
  </xsl:template>

  <!-- Wraps the content in CDATA, unless it already holds a CDATA section. -->
  <xsl:template name="applyChangeWatcher">
    <xsl:param name="type"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:choose>
      <xsl:when test="contains($content, '![CDATA[')">
        <xsl:copy-of select="$content"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:text disable-output-escaping="yes">&lt;![CDATA[</xsl:text>
        <xsl:call-template name="typedContent">
          <xsl:with-param name="type" select="$type"/>
          <xsl:with-param name="content" select="$content"/>
          <xsl:with-param name="contentEliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
        </xsl:call-template>
        <xsl:text disable-output-escaping="yes">]]&gt;</xsl:text>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The content as the node type needs it: text, image, combo box list, date or plain string. -->
  <xsl:template name="typedContent">
    <xsl:param name="type"/>
    <xsl:param name="content"/>
    <xsl:param name="contentEliminateStartLineBreak"/>
    <xsl:choose>
      <xsl:when test="$type = $custompart_textElementTyp">
        <xsl:choose>
          <xsl:when test="$content = $custompart_textElementEmpty">
            <xsl:value-of select="$content"/>
          </xsl:when>
          <xsl:otherwise>
            <xsl:call-template name="applyspecChangeReplace">
              <xsl:with-param name="string" select="$content"/>
              <xsl:with-param name="eliminateStartLineBreak" select="$contentEliminateStartLineBreak"/>
            </xsl:call-template>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:when test="$type = $custompart_imageElementTyp">
        <xsl:value-of select="$content"/>
      </xsl:when>
      <xsl:when test="$type = $custompart_cbbElementTyp">
        <xsl:if test="$content and $content != ''">
          <xsl:choose>
            <xsl:when test="contains($content, $newline_intern)"><xsl:value-of select="substring-before($content, $newline_intern)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$content"/></xsl:otherwise>
          </xsl:choose>
        </xsl:if>
        <xsl:if test="contains($content, $newline_intern)">
          <xsl:call-template name="comboBoxItems">
            <xsl:with-param name="type" select="$type"/>
            <xsl:with-param name="content" select="substring-after($content, $newline_intern)"/>
            <xsl:with-param name="keys" select="''"/>
            <xsl:with-param name="count" select="''"/>
          </xsl:call-template>
        </xsl:if>
      </xsl:when>
      <xsl:when test="$type = $custompart_timeElementTyp">
        <xsl:choose>
          <xsl:when test="$content and $content != ''"><xsl:value-of select="$content"/></xsl:when>
          <xsl:otherwise>1901-01-01T00:00:00Z</xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$content"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

</xsl:stylesheet>
