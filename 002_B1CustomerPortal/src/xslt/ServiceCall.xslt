<?xml version="1.0" encoding="utf-8"?>
<!-- A service call as its query gives it (format=dataset: NewDataSet/Table): each column of the
     call as a labelled row. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" />
  <xsl:param name="localeResx" />
  <xsl:param name="currencyCode" />
  <xsl:param name="branchName" />

  <xsl:template match="/">
    <table class="doc-header">
      <xsl:for-each select="NewDataSet/Table[1]/*">
        <tr><th><xsl:value-of select="local-name()" /></th><td><xsl:value-of select="." /></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
