<?xml version="1.0" encoding="utf-8"?>
<!-- Model comparer report "All Differences": lists each section of the serialized comparison (EDMXModelDiffReport)
     with its items; an item shows its attributes and, nested, its child elements. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://www.garbelio.com/edmxtools/ModelComparer/" exclude-result-prefixes="r">
  <xsl:output method="html" encoding="utf-8" omit-xml-declaration="yes" />
  <xsl:template match="/r:ModelComparison">
    <h1>All Differences</h1>
    <xsl:variable name="sections" select="r:*[*]" />
    <xsl:if test="not($sections)"><p>No differences.</p></xsl:if>
    <xsl:for-each select="$sections">
      <h2><xsl:value-of select="local-name()" /> (<xsl:value-of select="count(*)" />)</h2>
      <ul><xsl:apply-templates select="*" /></ul>
    </xsl:for-each>
  </xsl:template>
  <xsl:template match="*">
    <li>
      <xsl:for-each select="@*"><xsl:value-of select="local-name()" />: <b><xsl:value-of select="." /></b><xsl:text> </xsl:text></xsl:for-each>
      <xsl:if test="not(*) and normalize-space(.)"><xsl:value-of select="local-name()" />: <xsl:value-of select="." /></xsl:if>
      <xsl:if test="*"><xsl:if test="not(@*)"><xsl:value-of select="local-name()" /></xsl:if><ul><xsl:apply-templates select="*" /></ul></xsl:if>
    </li>
  </xsl:template>
</xsl:stylesheet>
