<?xml version="1.0" encoding="utf-8"?>
<!--
  Shared string helpers: line-break markers, tab markers, replace, trim, case and date conversion.
  Imported by ScriptFunctions.xsl, so every stylesheet that imports ScriptFunctions.xsl sees them.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">

  <!-- A real line break, and the markers that stand for breaks and tabs while text is processed. -->
  <xsl:variable name="newline"><xsl:text>&#10;</xsl:text></xsl:variable>
  <xsl:variable name="newline_intern"><xsl:text>&#182;</xsl:text></xsl:variable>
  <xsl:variable name="newlinefix_intern"><xsl:text>&#164;</xsl:text></xsl:variable>
  <xsl:variable name="tab"><xsl:text>&#9;</xsl:text></xsl:variable>
  <xsl:variable name="tab_intern"><xsl:text>&#8677;</xsl:text></xsl:variable>
  <xsl:variable name="space"><xsl:text> </xsl:text></xsl:variable>

  <!--
    Turns line breaks into newline_intern markers and tabs into tab_intern markers, one break per
    call. Each line is whitespace-normalized. A break followed only by whitespace is dropped unless
    eliminateEndLineBreak is 'false'; leading breaks are dropped unless eliminateStartLineBreak is
    'false'. Text holding CDATA is copied unchanged.
  -->
  <xsl:template name="applyspecChange">
    <xsl:param name="string"/>
    <xsl:param name="eliminateStartLineBreak"/>
    <xsl:param name="eliminateEndLineBreak"/>
    <xsl:choose>
      <xsl:when test="contains($string, '![CDATA[')">
        <xsl:copy-of select="$string"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:variable name="text">
          <xsl:choose>
            <xsl:when test="$eliminateStartLineBreak = 'false'">
              <xsl:call-template name="replaceString">
                <xsl:with-param name="text" select="$string"/>
                <xsl:with-param name="replace" select="$tab"/>
                <xsl:with-param name="by" select="$tab_intern"/>
              </xsl:call-template>
            </xsl:when>
            <xsl:otherwise>
              <xsl:variable name="tabbed">
                <xsl:call-template name="replaceString">
                  <xsl:with-param name="text" select="$string"/>
                  <xsl:with-param name="replace" select="$tab"/>
                  <xsl:with-param name="by" select="$tab_intern"/>
                </xsl:call-template>
              </xsl:variable>
              <xsl:call-template name="trimStartLineBreaks">
                <xsl:with-param name="string" select="$tabbed"/>
              </xsl:call-template>
            </xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:choose>
          <xsl:when test="contains($text, '&#10;')">
            <xsl:variable name="rest">
              <xsl:value-of select="normalize-space(substring-before($text, '&#10;'))"/>
              <xsl:if test="normalize-space(substring-after($text, '&#10;')) != '' or $eliminateEndLineBreak = 'false'">
                <xsl:value-of select="$newline_intern"/>
                <xsl:value-of select="substring-after($text, '&#10;')"/>
              </xsl:if>
            </xsl:variable>
            <xsl:call-template name="applyspecChange">
              <xsl:with-param name="string" select="$rest"/>
              <xsl:with-param name="eliminateStartLineBreak" select="$eliminateStartLineBreak"/>
              <xsl:with-param name="eliminateEndLineBreak" select="$eliminateEndLineBreak"/>
            </xsl:call-template>
          </xsl:when>
          <xsl:when test="contains($text, '&#13;')">
            <xsl:variable name="rest">
              <xsl:value-of select="normalize-space(substring-before($text, '&#13;'))"/>
              <xsl:if test="normalize-space(substring-after($text, '&#13;')) != '' or $eliminateEndLineBreak = 'false'">
                <xsl:value-of select="$newline_intern"/>
                <xsl:value-of select="substring-after($text, '&#13;')"/>
              </xsl:if>
            </xsl:variable>
            <xsl:call-template name="applyspecChange">
              <xsl:with-param name="string" select="$rest"/>
              <xsl:with-param name="eliminateStartLineBreak" select="$eliminateStartLineBreak"/>
              <xsl:with-param name="eliminateEndLineBreak" select="$eliminateEndLineBreak"/>
            </xsl:call-template>
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="$text"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!--
    The reverse of applyspecChange: markers become real tabs and line breaks again. Blank text, or
    text made only of newline_intern markers, writes nothing.
  -->
  <xsl:template name="applyspecChangeReplace">
    <xsl:param name="string"/>
    <xsl:param name="eliminateStartLineBreak"/>
    <xsl:choose>
      <xsl:when test="contains($string, '![CDATA[')">
        <xsl:copy-of select="$string"/>
      </xsl:when>
      <xsl:when test="$string and translate(normalize-space($string), $newline_intern, '') != ''">
        <xsl:variable name="newlined">
          <xsl:variable name="tabbed">
            <xsl:variable name="trimmed">
              <xsl:choose>
                <xsl:when test="$eliminateStartLineBreak = 'false'">
                  <xsl:value-of select="$string"/>
                </xsl:when>
                <xsl:otherwise>
                  <xsl:call-template name="trimStartLineBreaks">
                    <xsl:with-param name="string" select="$string"/>
                  </xsl:call-template>
                </xsl:otherwise>
              </xsl:choose>
            </xsl:variable>
            <xsl:call-template name="replaceString">
              <xsl:with-param name="text" select="$trimmed"/>
              <xsl:with-param name="replace" select="$tab_intern"/>
              <xsl:with-param name="by" select="$tab"/>
            </xsl:call-template>
          </xsl:variable>
          <xsl:call-template name="replaceString">
            <xsl:with-param name="text" select="$tabbed"/>
            <xsl:with-param name="replace" select="$newline_intern"/>
            <xsl:with-param name="by" select="$newline"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:call-template name="applyNewlineFix">
          <xsl:with-param name="string" select="$newlined"/>
        </xsl:call-template>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- Drops leading newline_intern markers and line breaks, one per call. -->
  <xsl:template name="trimStartLineBreaks">
    <xsl:param name="string"/>
    <xsl:choose>
      <xsl:when test="starts-with(normalize-space($string), $newline_intern)">
        <xsl:call-template name="trimStartLineBreaks">
          <xsl:with-param name="string" select="substring-after($string, $newline_intern)"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="starts-with($string, '&#10;')">
        <xsl:call-template name="trimStartLineBreaks">
          <xsl:with-param name="string" select="substring-after($string, '&#10;')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="starts-with($string, '&#13;')">
        <xsl:call-template name="trimStartLineBreaks">
          <xsl:with-param name="string" select="substring-after($string, '&#13;')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$string"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Drops trailing whitespace one character per call. -->
  <xsl:template name="trimEnd">
    <xsl:param name="string"/>
    <xsl:choose>
      <xsl:when test="string-length($string) != 0 and normalize-space($string) != '' and normalize-space(substring($string, 1, string-length($string) - 1)) = normalize-space($string)">
        <xsl:call-template name="trimEnd">
          <xsl:with-param name="string" select="substring($string, 1, string-length($string) - 1)"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$string"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Line breaks that must survive normalization are written as newlinefix_intern. -->
  <xsl:template name="applyNewlineFix">
    <xsl:param name="string"/>
    <xsl:call-template name="replaceString">
      <xsl:with-param name="text" select="$string"/>
      <xsl:with-param name="replace" select="$newlinefix_intern"/>
      <xsl:with-param name="by" select="$newline"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template name="toUpper">
    <xsl:param name="text"/>
    <xsl:value-of select="translate($text, 'abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ', 'ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ')"/>
  </xsl:template>

  <xsl:template name="toLower">
    <xsl:param name="text"/>
    <xsl:value-of select="translate($text, 'ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ', 'abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ')"/>
  </xsl:template>

  <!-- Replaces every occurrence of replace in text with by. An empty replace writes text unchanged. -->
  <xsl:template name="replaceString">
    <xsl:param name="text"/>
    <xsl:param name="replace"/>
    <xsl:param name="by"/>
    <xsl:choose>
      <xsl:when test="$replace and $replace != '' and $text and $text != '' and contains($text, $replace)">
        <xsl:value-of select="substring-before($text, $replace)"/>
        <xsl:value-of select="$by"/>
        <xsl:call-template name="replaceString">
          <xsl:with-param name="text" select="substring-after($text, $replace)"/>
          <xsl:with-param name="replace" select="$replace"/>
          <xsl:with-param name="by" select="$by"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Text holding "T" or "-" is taken as ISO already; only dotted dates are converted. -->
  <xsl:template name="toIsoDate">
    <xsl:param name="date"/>
    <xsl:choose>
      <xsl:when test="contains($date, 'T') or contains($date, '-')">
        <xsl:value-of select="$date"/>
      </xsl:when>
      <xsl:when test="contains($date, '.')">
        <xsl:call-template name="dottedToIsoDate">
          <xsl:with-param name="date" select="$date"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$date"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "31.12.2023 14:30" gives "2023-12-31T14:30:00". -->
  <xsl:template name="dottedToIsoDate">
    <xsl:param name="date"/>
    <xsl:choose>
      <xsl:when test="$date != '' and $date != '01.01.4501 00:00:00' and contains($date, '.') and string-length($date) &lt;= 19">
        <xsl:value-of select="substring($date, 7, 4)"/>
        <xsl:text>-</xsl:text>
        <xsl:value-of select="substring($date, 4, 2)"/>
        <xsl:text>-</xsl:text>
        <xsl:value-of select="substring($date, 1, 2)"/>
        <xsl:choose>
          <xsl:when test="string-length($date) &lt;= 11">
            <xsl:text>T00:00:00</xsl:text>
          </xsl:when>
          <xsl:when test="string-length($date) &lt;= 17">
            <xsl:text>T</xsl:text>
            <xsl:value-of select="substring($date, 12, 5)"/>
            <xsl:text>:00</xsl:text>
          </xsl:when>
          <xsl:when test="string-length($date) &lt;= 19">
            <xsl:text>T</xsl:text>
            <xsl:value-of select="substring($date, 12, 8)"/>
          </xsl:when>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$date"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "2023-12-31T14:30" gives "31.12.2023 14:30:00". -->
  <xsl:template name="isoToDottedDate">
    <xsl:param name="date"/>
    <xsl:choose>
      <xsl:when test="$date and $date != '' and (contains($date, '-') or contains($date, '-')) and string-length($date) &lt;= 20">
        <xsl:value-of select="substring($date, 9, 2)"/>
        <xsl:text>.</xsl:text>
        <xsl:value-of select="substring($date, 6, 2)"/>
        <xsl:text>.</xsl:text>
        <xsl:value-of select="substring($date, 1, 4)"/>
        <xsl:choose>
          <xsl:when test="string-length($date) &lt;= 10">
            <xsl:text> 00:00:00</xsl:text>
          </xsl:when>
          <xsl:when test="string-length($date) &lt;= 16">
            <xsl:text> </xsl:text>
            <xsl:value-of select="substring($date, 12, 5)"/>
            <xsl:text>:00</xsl:text>
          </xsl:when>
          <xsl:when test="string-length($date) &lt;= 19">
            <xsl:text> </xsl:text>
            <xsl:value-of select="substring($date, 12, 8)"/>
          </xsl:when>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$date"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

</xsl:stylesheet>
