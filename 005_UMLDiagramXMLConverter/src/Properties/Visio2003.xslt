<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:v="http://schemas.microsoft.com/visio/2003/core" exclude-result-prefixes="v">
  <xsl:output method="xml" encoding="utf-8"/>
  <xsl:key name="master" match="v:Master" use="@ID"/>
  <xsl:key name="shape" match="v:Page//v:Shape" use="concat(ancestor::v:Page/@ID, '/', @ID)"/>

  <xsl:template match="/">
    <Diagram>
      <xsl:for-each select="/v:VisioDocument/v:Pages/v:Page[not(@Background = '1')]">
        <xsl:variable name="p" select="."/>
        <xsl:variable name="page" select="@ID"/>
        <Page>
          <ID><xsl:value-of select="$page"/></ID>
          <Name><xsl:value-of select="@Name | @NameU[not(../@Name)]"/></Name>
        </Page>
        <xsl:for-each select="v:Shapes//v:Shape[@Master]">
          <xsl:variable name="type" select="key('master', @Master)/@NameU"/>
          <xsl:if test="$type = 'Initial State' or $type = 'State' or $type = 'Action State' or $type = 'Final State'">
            <State>
              <ID><xsl:value-of select="@ID"/></ID>
              <PageID><xsl:value-of select="$page"/></PageID>
              <Type><xsl:value-of select="$type"/></Type>
              <Name>
                <xsl:if test="$type = 'State' or $type = 'Action State'">
                  <xsl:call-template name="text"/>
                </xsl:if>
              </Name>
            </State>
          </xsl:if>
          <xsl:if test="$type = 'Transition'">
            <xsl:variable name="from" select="$p/v:Connects/v:Connect[@FromSheet = current()/@ID and @FromCell = 'BeginX']/@ToSheet"/>
            <xsl:variable name="to" select="$p/v:Connects/v:Connect[@FromSheet = current()/@ID and @FromCell = 'EndX']/@ToSheet"/>
            <Flow>
              <ID><xsl:value-of select="@ID"/></ID>
              <PageID><xsl:value-of select="$page"/></PageID>
              <Name><xsl:value-of select="normalize-space(v:Text)"/></Name>
              <FromID><xsl:value-of select="$from"/></FromID>
              <ToID><xsl:value-of select="$to"/></ToID>
              <FromName><xsl:apply-templates select="key('shape', concat($page, '/', $from))"/></FromName>
              <ToName><xsl:apply-templates select="key('shape', concat($page, '/', $to))"/></ToName>
              <Points/>
              <LabelPos/>
            </Flow>
          </xsl:if>
        </xsl:for-each>
      </xsl:for-each>
    </Diagram>
  </xsl:template>

  <!-- The name of a joined state: the literal type for initial and final states. -->
  <xsl:template match="v:Shape">
    <xsl:variable name="type" select="key('master', @Master)/@NameU"/>
    <xsl:choose>
      <xsl:when test="$type = 'Initial State' or $type = 'Final State'"><xsl:value-of select="$type"/></xsl:when>
      <xsl:otherwise><xsl:call-template name="text"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="text">
    <xsl:value-of select="normalize-space(v:Shapes/v:Shape[@NameU = 'Name' or @Name = 'Name']/v:Text)"/>
  </xsl:template>
</xsl:stylesheet>
