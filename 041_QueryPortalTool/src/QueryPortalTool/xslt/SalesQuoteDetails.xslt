<?xml version="1.0" encoding="utf-8"?>
<!-- The Sales Quote viewer's document (SalesQuoteDetails.aspx). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="document.xslt" />
  <xsl:param name="avaTaxEnabled" select="false()" />
  <xsl:param name="avaTaxTaxCode" />
  <xsl:template match="/">
    <xsl:call-template name="document">
      <xsl:with-param name="title" select="'Sales Quote'" />
    </xsl:call-template>
  </xsl:template>
</xsl:stylesheet>
