<?xml version="1.0" encoding="utf-8"?>
<!--
  Value functions and conditions shared by the converters.

  Function attributes: every attribute whose name starts with "f" on a mapping or script element is a
  function applied to the value, in attribute order (fReplace1, fReplace2 ... allow repeats):
  fSubstring, fSubstringBefore[OrEmpty], fSubstringAfter[OrEmpty], fCase (upper, lower, lowerUnicode,
  upperUnicode), fReplace ("search,replacement"), fFormattingNumber, fFormattingNumeric, fFormattingDate,
  fTrim ("length,position,marker"), fTrimURL ("file|folder,left|right,levels") and fSelectLine ("start,end").

  Conditions ("when" holds, "whenNot" does not): parts joined by $andCondition or $orCondition, each part
  "left = right", "left != right" or a single operand that must not be empty. An operand in quotes is a
  literal; otherwise it is a path below the data node (contact mapping) or a data model node id (script).

  The unicode case and formatting functions call the script object (System.Xml.Xsl.CompiledQuery.Script1),
  which the caller passes as extension object for the namespace urn:JalneTro.ScriptFunctions.
-->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:user="urn:JalneTro.ScriptFunctions"
                exclude-result-prefixes="user">

  <xsl:import href="GlobalFunctions.xsl"/>

  <xsl:variable name="orCondition"><xsl:text> or </xsl:text></xsl:variable>
  <xsl:variable name="andCondition"><xsl:text> and </xsl:text></xsl:variable>

  <!-- Applies the function attributes of functions to text and writes the result. -->
  <xsl:template name="applyXPathFunctionValueEvaluate">
    <xsl:param name="text"/>
    <xsl:param name="functions"/>
    <xsl:param name="lcid"/>
    <xsl:variable name="result">
      <xsl:call-template name="functions">
        <xsl:with-param name="text" select="$text"/>
        <xsl:with-param name="functions" select="$functions"/>
        <xsl:with-param name="lcid" select="$lcid"/>
        <xsl:with-param name="count" select="''"/>
        <xsl:with-param name="last" select="''"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:value-of select="substring-before($result, '##ENDFUNCTION##')"/>
  </xsl:template>

  <!--
    Applies the functions after position count, each result feeding the next call. The full chain ends
    with "##ENDFUNCTION##", so the caller takes the text before the first marker.
  -->
  <xsl:template name="functions">
    <xsl:param name="text"/>
    <xsl:param name="functions"/>
    <xsl:param name="lcid"/>
    <xsl:param name="count"/>
    <xsl:param name="last"/>
    <xsl:if test="not(starts-with($functions, '&quot;'))">
      <xsl:for-each select="$functions/@*[starts-with(name(), 'f')]">
        <xsl:if test="not($count) or position() &gt; $count">
          <xsl:variable name="result">
            <xsl:choose>
              <xsl:when test="starts-with(name(), 'fSubstringBefore')">
                <xsl:call-template name="fSubstringBefore">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="substring" select="."/>
                  <xsl:with-param name="functionName" select="name()"/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fSubstringAfter')">
                <xsl:call-template name="fSubstringAfter">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="substring" select="."/>
                  <xsl:with-param name="functionName" select="name()"/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fSubstring')">
                <xsl:call-template name="fSubstring">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="substring" select="."/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fCase')">
                <xsl:if test=". = 'upper'">
                  <xsl:call-template name="toUpper">
                    <xsl:with-param name="text" select="$text"/>
                  </xsl:call-template>
                </xsl:if>
                <xsl:if test=". = 'lower'">
                  <xsl:call-template name="toLower">
                    <xsl:with-param name="text" select="$text"/>
                  </xsl:call-template>
                </xsl:if>
                <xsl:if test=". = 'lowerUnicode'">
                  <xsl:value-of select="user:ToLowerCase(string($text))"/>
                </xsl:if>
                <xsl:if test=". = 'upperUnicode'">
                  <xsl:value-of select="user:ToUpperCase(string($text))"/>
                </xsl:if>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fReplace')">
                <xsl:call-template name="replaceString">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="replace" select="substring-before(., ',')"/>
                  <xsl:with-param name="by" select="substring-after(., ',')"/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fFormattingNumber') or starts-with(name(), 'fFormatingNumber')">
                <xsl:call-template name="fFormattingNumber">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fFormattingNumeric')">
                <xsl:call-template name="fFormattingNumeric">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                  <xsl:with-param name="lcid" select="$lcid"/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fFormattingDate') or starts-with(name(), 'fFormatingDate')">
                <xsl:call-template name="fFormattingDate">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                  <xsl:with-param name="lcid" select="$lcid"/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fTrimURL')">
                <xsl:call-template name="fTrimURL">
                  <xsl:with-param name="url" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fTrim')">
                <xsl:call-template name="fTrim">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                </xsl:call-template>
              </xsl:when>
              <xsl:when test="starts-with(name(), 'fSelectLine')">
                <xsl:call-template name="fSelectLine">
                  <xsl:with-param name="text" select="$text"/>
                  <xsl:with-param name="options" select="."/>
                </xsl:call-template>
              </xsl:when>
            </xsl:choose>
          </xsl:variable>
          <xsl:call-template name="functions">
            <xsl:with-param name="text" select="$result"/>
            <xsl:with-param name="functions" select="$functions"/>
            <xsl:with-param name="lcid" select="$lcid"/>
            <xsl:with-param name="count" select="position()"/>
            <xsl:with-param name="last" select="last()"/>
          </xsl:call-template>
        </xsl:if>
      </xsl:for-each>
    </xsl:if>
    <xsl:call-template name="endFunction">
      <xsl:with-param name="last" select="$last"/>
      <xsl:with-param name="count" select="$count"/>
      <xsl:with-param name="lcid" select="$lcid"/>
      <xsl:with-param name="functions" select="$functions"/>
      <xsl:with-param name="text" select="$text"/>
    </xsl:call-template>
  </xsl:template>

  <!-- Ends a chain: the last function was applied, or there are no functions at all. -->
  <xsl:template name="endFunction">
    <xsl:param name="last"/>
    <xsl:param name="count"/>
    <xsl:param name="lcid"/>
    <xsl:param name="functions"/>
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="starts-with($functions, '&quot;') or ($last and $count and $last = $count)">
        <xsl:value-of select="$text"/>
        <xsl:text>##ENDFUNCTION##</xsl:text>
      </xsl:when>
      <xsl:when test="not($functions/@*[starts-with(name(), 'f')])">
        <xsl:value-of select="$text"/>
        <xsl:text>##ENDFUNCTION##</xsl:text>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="fFormattingNumber">
    <xsl:param name="text"/>
    <xsl:param name="options"/>
    <xsl:choose>
      <xsl:when test="contains($options, ',')">
        <xsl:value-of select="user:FormatedNumber(normalize-space($text), normalize-space(substring-before($options, ',')), normalize-space(substring-after($options, ',')))"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="user:FormatedNumber(normalize-space($text), normalize-space($options))"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="fFormattingDate">
    <xsl:param name="text"/>
    <xsl:param name="options"/>
    <xsl:param name="lcid"/>
    <xsl:variable name="lcidOrDefault">
      <xsl:choose>
        <xsl:when test="not($lcid) or normalize-space($lcid) = ''">2055</xsl:when>
        <xsl:otherwise><xsl:value-of select="$lcid"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:value-of select="user:FormatedDate(normalize-space($text), normalize-space($options), string($lcidOrDefault))"/>
  </xsl:template>

  <xsl:template name="fFormattingNumeric">
    <xsl:param name="text"/>
    <xsl:param name="options"/>
    <xsl:param name="lcid"/>
    <xsl:value-of select="user:FormattingNumeric(normalize-space($text), normalize-space($options), string($lcid))"/>
  </xsl:template>

  <!-- "start" or "start,length", 1-based, on the normalized text; a blank value keeps the text. -->
  <xsl:template name="fSubstring">
    <xsl:param name="text"/>
    <xsl:param name="substring"/>
    <xsl:choose>
      <xsl:when test="normalize-space($substring) = ''">
        <xsl:value-of select="$text"/>
      </xsl:when>
      <xsl:when test="contains($substring, ',')">
        <xsl:value-of select="substring(normalize-space($text), number(normalize-space(substring-before($substring, ','))), number(normalize-space(substring-after($substring, ','))))"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="substring(normalize-space($text), number(normalize-space($substring)))"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="fSubstringBefore">
    <xsl:param name="text"/>
    <xsl:param name="substring"/>
    <xsl:param name="functionName"/>
    <xsl:choose>
      <xsl:when test="$substring = '' or not(contains($text, $substring))">
        <xsl:if test="not(starts-with($functionName, 'fSubstringBeforeOrEmpty'))">
          <xsl:value-of select="$text"/>
        </xsl:if>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="substring-before($text, $substring)"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="fSubstringAfter">
    <xsl:param name="text"/>
    <xsl:param name="substring"/>
    <xsl:param name="functionName"/>
    <xsl:choose>
      <xsl:when test="$substring = '' or not(contains($text, $substring))">
        <xsl:if test="not(starts-with($functionName, 'fSubstringAfterOrEmpty'))">
          <xsl:value-of select="$text"/>
        </xsl:if>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="substring-after($text, $substring)"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "length,position,marker": shortens the text to length, marker included, cut at left, middle or right. -->
  <xsl:template name="fTrim">
    <xsl:param name="text"/>
    <xsl:param name="options"/>
    <xsl:variable name="templen">
      <xsl:choose>
        <xsl:when test="contains($options, ',') and contains(substring-after($options, ','), ',')">
          <xsl:value-of select="normalize-space(substring-after(substring-after($options, ','), ','))"/>
        </xsl:when>
        <xsl:otherwise>...</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="tlen">
      <xsl:choose>
        <xsl:when test="not(contains($options, ',')) or string(number(normalize-space(substring-before($options, ',')))) = 'NaN'">
          <xsl:choose>
            <xsl:when test="normalize-space($options) = '' or string(number(normalize-space($options))) = 'NaN'">1000</xsl:when>
            <xsl:otherwise><xsl:value-of select="number(normalize-space($options)) - string-length($templen)"/></xsl:otherwise>
          </xsl:choose>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="number(normalize-space(substring-before($options, ','))) - string-length($templen)"/>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="pos">
      <xsl:choose>
        <xsl:when test="contains($options, 'middle') or contains($options, 'Middle') or contains($options, 'mid') or contains($options, 'center')">middle</xsl:when>
        <xsl:when test="contains($options, 'left') or contains($options, 'Left')">left</xsl:when>
        <xsl:otherwise>right</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="string-length($text) &gt; number($tlen) + string-length($templen)">
        <xsl:choose>
          <xsl:when test="$pos = 'left'">
            <xsl:value-of select="concat($templen, substring($text, string-length($text) - number($tlen) + 1, number($tlen) + 1))"/>
          </xsl:when>
          <xsl:when test="$pos = 'middle'">
            <xsl:value-of select="concat(substring($text, 1, number($tlen) div 2), $templen, substring($text, string-length($text) - number($tlen) div 2 + 1, floor(number($tlen) div 2)))"/>
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="concat(substring($text, 1, number($tlen)), $templen)"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "folder" keeps directory levels (left or right, third field = count); otherwise the file name. -->
  <xsl:template name="fTrimURL">
    <xsl:param name="url"/>
    <xsl:param name="options"/>
    <xsl:variable name="levels">
      <xsl:choose>
        <xsl:when test="contains($options, ',') and contains(substring-after($options, ','), ',') and string(number(normalize-space(substring-after(substring-after($options, ','), ',')))) != 'NaN'">
          <xsl:value-of select="number(normalize-space(substring-after(substring-after($options, ','), ',')))"/>
        </xsl:when>
        <xsl:otherwise>1</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="contains($options, 'folder') or contains($options, 'Folder')">
        <xsl:choose>
          <xsl:when test="contains($options, 'left') or contains($options, 'Left')">
            <xsl:value-of select="user:getLeftURLDirs(string($url), string($levels))"/>
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="user:getRightURLDirs(string($url), string($levels))"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="user:getFilename(string($url))"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- "start,end" selects lines of the text; "start," or "start,*" runs to the end. -->
  <xsl:template name="fSelectLine">
    <xsl:param name="text"/>
    <xsl:param name="options"/>
    <xsl:variable name="result">
      <xsl:variable name="lines">
        <xsl:variable name="start">
          <xsl:choose>
            <xsl:when test="not(contains($options, ',')) or string(number(normalize-space(substring-before($options, ',')))) = 'NaN'">
              <xsl:choose>
                <xsl:when test="contains($options, ',') or string(number($options)) = 'NaN'">1</xsl:when>
                <xsl:otherwise><xsl:value-of select="number($options)"/></xsl:otherwise>
              </xsl:choose>
            </xsl:when>
            <xsl:otherwise>
              <xsl:value-of select="number(normalize-space(substring-before($options, ',')))"/>
            </xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:variable name="end">
          <xsl:choose>
            <xsl:when test="contains($options, ',') and string(number(normalize-space(substring-after($options, ',')))) != 'NaN'">
              <xsl:value-of select="number(normalize-space(substring-after($options, ',')))"/>
            </xsl:when>
            <xsl:when test="contains($options, ',') and contains('?|*|~', normalize-space(substring-after($options, ',')))">10000</xsl:when>
          </xsl:choose>
        </xsl:variable>
        <xsl:call-template name="linesRange">
          <xsl:with-param name="text" select="$text"/>
          <xsl:with-param name="start" select="$start"/>
          <xsl:with-param name="end" select="$end"/>
          <xsl:with-param name="count" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:call-template name="replaceString">
        <xsl:with-param name="text" select="$lines"/>
        <xsl:with-param name="replace">#n#</xsl:with-param>
        <xsl:with-param name="by" select="$newline_intern"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:call-template name="copyOf">
      <xsl:with-param name="content" select="$result"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template name="copyOf">
    <xsl:param name="content"/>
    <xsl:copy-of select="$content"/>
  </xsl:template>

  <!-- Writes the lines numbered start to end, one line per call; count numbers the current line. -->
  <xsl:template name="linesRange">
    <xsl:param name="text"/>
    <xsl:param name="start"/>
    <xsl:param name="end"/>
    <xsl:param name="count"/>
    <xsl:variable name="current">
      <xsl:choose>
        <xsl:when test="not($count) or normalize-space($count) = '' or string(number(normalize-space($count))) = 'NaN'">0</xsl:when>
        <xsl:otherwise><xsl:value-of select="number(normalize-space($count))"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:if test="$text and $text != ''">
      <xsl:variable name="last">
        <xsl:choose>
          <xsl:when test="normalize-space($end) = '' or string(number(normalize-space($end))) = 'NaN' or not(number($end) &gt;= number($start))">
            <xsl:value-of select="number(normalize-space($start))"/>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="number(normalize-space($end))"/></xsl:otherwise>
        </xsl:choose>
      </xsl:variable>
      <xsl:variable name="content">
        <xsl:call-template name="applyspecChange">
          <xsl:with-param name="string" select="$text"/>
          <xsl:with-param name="eliminateStartLineBreak">false</xsl:with-param>
          <xsl:with-param name="eliminateEndLineBreak" select="''"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:choose>
        <xsl:when test="contains($content, $newline_intern)">
          <xsl:if test="number($current) &gt;= number($start) and number($current) &lt;= number($last)">
            <xsl:value-of select="substring-before($content, $newline_intern)"/>
          </xsl:if>
          <xsl:call-template name="linesRange">
            <xsl:with-param name="text" select="concat('#n#', substring-after($content, $newline_intern))"/>
            <xsl:with-param name="start" select="$start"/>
            <xsl:with-param name="end" select="$end"/>
            <xsl:with-param name="count" select="number($current) + 1"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:when test="number($current) &gt;= number($start) and number($current) &lt;= number($last)">
          <xsl:call-template name="applyspecChangeReplace">
            <xsl:with-param name="string" select="$content"/>
            <xsl:with-param name="eliminateStartLineBreak">false</xsl:with-param>
          </xsl:call-template>
        </xsl:when>
      </xsl:choose>
    </xsl:if>
  </xsl:template>

  <!-- Writes "true", "false" or an error text. No condition, or an empty one, is true. -->
  <xsl:template name="evaluateConditions">
    <xsl:param name="context"/>
    <xsl:param name="conditions"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="model"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:choose>
      <xsl:when test="not($conditions) or $conditions[. = '']">true</xsl:when>
      <xsl:when test="not(contains($conditions[1], $orCondition)) and not(contains($conditions[1], $andCondition))">
        <xsl:call-template name="evaluateSingleCondition">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="conditionsElement" select="$conditions"/>
          <xsl:with-param name="condition" select="$conditions"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="contains($conditions[1], $andCondition)">
        <xsl:call-template name="evaluateAndConditions">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="andConditions" select="$conditions"/>
          <xsl:with-param name="andConditionsElement" select="$conditions"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="contains($conditions[1], $orCondition)">
        <xsl:call-template name="evaluateOrConditions">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="orConditions" select="$conditions"/>
          <xsl:with-param name="orConditionsElement" select="$conditions"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>false</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- As evaluateConditions, but no condition, or an empty one, is false. -->
  <xsl:template name="evaluateConditionsIfNotEmpty">
    <xsl:param name="context"/>
    <xsl:param name="conditions"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="model"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:choose>
      <xsl:when test="not($conditions) or $conditions[. = '']">false</xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="evaluateConditions">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="conditions" select="$conditions"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Every part must be true; the first false part ends the chain. -->
  <xsl:template name="evaluateAndConditions">
    <xsl:param name="context"/>
    <xsl:param name="andConditions"/>
    <xsl:param name="andConditionsElement"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="model"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:variable name="result">
      <xsl:call-template name="evaluateSingleCondition">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="conditionsElement" select="$andConditionsElement"/>
        <xsl:with-param name="condition">
          <xsl:choose>
            <xsl:when test="contains($andConditions, $andCondition)"><xsl:value-of select="substring-before($andConditions, $andCondition)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$andConditions"/></xsl:otherwise>
          </xsl:choose>
        </xsl:with-param>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
        <xsl:with-param name="model" select="$model"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$result = 'false'">false</xsl:when>
      <xsl:when test="contains($andConditions, $andCondition) and normalize-space(substring-after($andConditions, $andCondition)) != ''">
        <xsl:call-template name="evaluateAndConditions">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="andConditions" select="normalize-space(substring-after($andConditions, $andCondition))"/>
          <xsl:with-param name="andConditionsElement" select="$andConditionsElement"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$result = 'true'">true</xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="concat('Error:EvaluationAndCondition! [', $result, ']')"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- One true part is enough; the first true part ends the chain. -->
  <xsl:template name="evaluateOrConditions">
    <xsl:param name="context"/>
    <xsl:param name="orConditions"/>
    <xsl:param name="orConditionsElement"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="model"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:variable name="result">
      <xsl:call-template name="evaluateSingleCondition">
        <xsl:with-param name="context" select="$context"/>
        <xsl:with-param name="conditionsElement" select="$orConditionsElement"/>
        <xsl:with-param name="condition">
          <xsl:choose>
            <xsl:when test="contains($orConditions, $orCondition)"><xsl:value-of select="substring-before($orConditions, $orCondition)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="$orConditions"/></xsl:otherwise>
          </xsl:choose>
        </xsl:with-param>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
        <xsl:with-param name="model" select="$model"/>
        <xsl:with-param name="data" select="$data"/>
        <xsl:with-param name="datatype" select="$datatype"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$result = 'true'">true</xsl:when>
      <xsl:when test="contains($orConditions, $orCondition) and normalize-space(substring-after($orConditions, $orCondition)) != ''">
        <xsl:call-template name="evaluateOrConditions">
          <xsl:with-param name="context" select="$context"/>
          <xsl:with-param name="orConditions" select="normalize-space(substring-after($orConditions, $orCondition))"/>
          <xsl:with-param name="orConditionsElement" select="$orConditionsElement"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="model" select="$model"/>
          <xsl:with-param name="data" select="$data"/>
          <xsl:with-param name="datatype" select="$datatype"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$result = 'false'">false</xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="concat('Error:EvaluationOrCondition! [', $result, ']')"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- One comparison: "left = right", "left != right" or a single operand that must not be empty. -->
  <xsl:template name="evaluateSingleCondition">
    <xsl:param name="context"/>
    <xsl:param name="conditionsElement"/>
    <xsl:param name="condition"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="model"/>
    <xsl:param name="data"/>
    <xsl:param name="datatype"/>
    <xsl:variable name="test" select="normalize-space($condition)"/>
    <xsl:variable name="operator">
      <xsl:choose>
        <xsl:when test="contains($test, '!=')">!=</xsl:when>
        <xsl:when test="contains($test, '=')">=</xsl:when>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="left">
      <xsl:call-template name="conditionOperand">
        <xsl:with-param name="operand">
          <xsl:choose>
            <xsl:when test="$operator = ''"><xsl:value-of select="$test"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="normalize-space(substring-before($test, $operator))"/></xsl:otherwise>
          </xsl:choose>
        </xsl:with-param>
        <xsl:with-param name="relativUrl" select="$relativUrl"/>
        <xsl:with-param name="data" select="$data"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="right">
      <xsl:if test="$operator != ''">
        <xsl:call-template name="conditionOperand">
          <xsl:with-param name="operand" select="normalize-space(substring-after($test, $operator))"/>
          <xsl:with-param name="relativUrl" select="$relativUrl"/>
          <xsl:with-param name="data" select="$data"/>
        </xsl:call-template>
      </xsl:if>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$operator = '!='"><xsl:value-of select="string($left) != string($right)"/></xsl:when>
      <xsl:when test="$operator = '='"><xsl:value-of select="string($left) = string($right)"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="normalize-space($left) != ''"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!--
    The value of one condition operand: a quoted literal, a path below the data node when data is a
    node, or else the data model node with that id (Contact.Recipient.Selected. is taken relative to
    relativUrl inside lists).
  -->
  <xsl:template name="conditionOperand">
    <xsl:param name="operand"/>
    <xsl:param name="relativUrl"/>
    <xsl:param name="data"/>
    <xsl:choose>
      <xsl:when test="starts-with($operand, &quot;'&quot;) or starts-with($operand, '&quot;')">
        <xsl:value-of select="translate($operand, concat(&quot;'&quot;, '&quot;'), '')"/>
      </xsl:when>
      <xsl:when test="$data">
        <xsl:call-template name="selectPath">
          <xsl:with-param name="nodes" select="$data"/>
          <xsl:with-param name="path" select="$operand"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:variable name="url">
          <xsl:choose>
            <xsl:when test="$relativUrl != '' and starts-with($operand, 'Contact.Recipient.Selected.')">
              <xsl:value-of select="concat($relativUrl, substring-after($operand, 'Contact.Recipient.Selected.'))"/>
            </xsl:when>
            <xsl:otherwise><xsl:value-of select="$operand"/></xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:value-of select="(//DataModel//*[@id = string($url)])[1]"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The value of a path below nodes: steps by element name, "@name" for attributes, "." and "..". -->
  <xsl:template name="selectPath">
    <xsl:param name="nodes"/>
    <xsl:param name="path"/>
    <xsl:variable name="step" select="normalize-space(substring-before(concat($path, '/'), '/'))"/>
    <xsl:variable name="rest" select="substring-after($path, '/')"/>
    <xsl:variable name="next" select="$nodes/*[name() = $step] | $nodes/@*[concat('@', name()) = $step] | $nodes/self::node()[$step = '.'] | $nodes/parent::node()[$step = '..']"/>
    <xsl:choose>
      <xsl:when test="normalize-space($rest) != ''">
        <xsl:call-template name="selectPath">
          <xsl:with-param name="nodes" select="$next"/>
          <xsl:with-param name="path" select="$rest"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$next"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Writes each line (split at newline_intern) normalized, with lineprefix in front. -->
  <xsl:template name="printWithLineBreak">
    <xsl:param name="string"/>
    <xsl:param name="lineprefix"/>
    <xsl:if test="normalize-space($string) != ''">
      <xsl:choose>
        <xsl:when test="contains($string, $newline_intern)">
          <xsl:value-of select="$lineprefix"/>
          <xsl:value-of select="normalize-space(substring-before($string, $newline_intern))"/>
          <xsl:value-of select="$newline_intern"/>
          <xsl:call-template name="printWithLineBreak">
            <xsl:with-param name="string" select="substring-after($string, $newline_intern)"/>
            <xsl:with-param name="lineprefix" select="$lineprefix"/>
          </xsl:call-template>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="$lineprefix"/>
          <xsl:value-of select="normalize-space($string)"/>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:if>
  </xsl:template>

  <!-- A value in double quotes is a constant: the quotes are dropped and the functions applied. -->
  <xsl:template name="printQuotedXPath">
    <xsl:param name="test"/>
    <xsl:param name="xpathNorm"/>
    <xsl:param name="xpathRestElements"/>
    <xsl:param name="datatype"/>
    <xsl:param name="data"/>
    <xsl:param name="xpath"/>
    <xsl:if test="$xpathNorm != '' and starts-with($xpathNorm, '&quot;')">
      <xsl:call-template name="applyXPathFunctionValueEvaluate">
        <xsl:with-param name="text" select="translate($xpathNorm, '&quot;', '')"/>
        <xsl:with-param name="functions" select="$xpath"/>
        <xsl:with-param name="lcid" select="''"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

</xsl:stylesheet>
