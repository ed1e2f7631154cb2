<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:XPD="http://www.staruml.com" exclude-result-prefixes="XPD">
  <xsl:output method="xml" encoding="utf-8"/>
  <xsl:key name="obj" match="XPD:OBJ" use="@guid"/>

  <xsl:template match="/">
    <Diagram>
      <xsl:for-each select="//XPD:OBJ[@type = 'UMLActivityDiagram' or @type = 'UMLStatechartDiagram']">
        <xsl:variable name="page" select="@guid"/>
        <Page>
          <ID><xsl:value-of select="$page"/></ID>
          <Name><xsl:value-of select="XPD:ATTR[@name = 'Name']"/></Name>
        </Page>
        <xsl:for-each select="XPD:OBJ[@name = 'DiagramView']/XPD:OBJ">
          <xsl:variable name="model" select="key('obj', XPD:REF[@name = 'Model'])"/>
          <xsl:variable name="type">
            <xsl:apply-templates select="$model" mode="type"/>
          </xsl:variable>
          <xsl:if test="$type != ''">
            <State>
              <ID><xsl:value-of select="$model/@guid"/></ID>
              <PageID><xsl:value-of select="$page"/></PageID>
              <Type><xsl:value-of select="$type"/></Type>
              <Name>
                <xsl:if test="$type = 'State'">
                  <xsl:value-of select="$model/XPD:ATTR[@name = 'Name']"/>
                </xsl:if>
              </Name>
            </State>
          </xsl:if>
          <xsl:if test="@type = 'UMLTransitionView'">
            <xsl:variable name="from" select="$model/XPD:REF[@name = 'Source']"/>
            <xsl:variable name="to" select="$model/XPD:REF[@name = 'Target']"/>
            <xsl:variable name="label" select="XPD:OBJ[@name = 'NameLabel']/XPD:ATTR"/>
            <Flow>
              <ID><xsl:value-of select="$model/@guid"/></ID>
              <PageID><xsl:value-of select="$page"/></PageID>
              <Name><xsl:value-of select="$model/XPD:ATTR[@name = 'Name']"/></Name>
              <FromID><xsl:value-of select="$from"/></FromID>
              <ToID><xsl:value-of select="$to"/></ToID>
              <FromName><xsl:apply-templates select="key('obj', $from)" mode="name"/></FromName>
              <ToName><xsl:apply-templates select="key('obj', $to)" mode="name"/></ToName>
              <Points><xsl:value-of select="XPD:ATTR[@name = 'Points']"/></Points>
              <LabelPos>
                <xsl:if test="$label[@name = 'Left'] and $label[@name = 'Top']">
                  <xsl:value-of select="concat($label[@name = 'Left'], ',', $label[@name = 'Top'])"/>
                </xsl:if>
              </LabelPos>
            </Flow>
          </xsl:if>
        </xsl:for-each>
      </xsl:for-each>
    </Diagram>
  </xsl:template>

  <!-- The state type of a model object; nothing for other objects. -->
  <xsl:template match="XPD:OBJ[@type = 'UMLActionState' or @type = 'UMLState']" mode="type">State</xsl:template>
  <xsl:template match="XPD:OBJ[@type = 'UMLPseudostate' and not(XPD:ATTR[@name = 'PseudostateKind'] != 'pkInitial')]" mode="type">Initial State</xsl:template>
  <xsl:template match="XPD:OBJ[@type = 'UMLFinalState']" mode="type">Final State</xsl:template>
  <xsl:template match="XPD:OBJ" mode="type"/>

  <!-- The name of a joined state: the literal type for initial and final states. -->
  <xsl:template match="XPD:OBJ" mode="name">
    <xsl:variable name="type">
      <xsl:apply-templates select="." mode="type"/>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$type = 'State'"><xsl:value-of select="XPD:ATTR[@name = 'Name']"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="$type"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
