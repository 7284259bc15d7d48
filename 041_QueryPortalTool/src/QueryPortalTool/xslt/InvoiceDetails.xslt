<?xml version="1.0" encoding="utf-8"?>
<!-- The Invoice viewer's document (InvoiceDetails.aspx). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="document.xslt" />
  <xsl:template match="/">
    <xsl:call-template name="document">
      <xsl:with-param name="title" select="'Invoice'" />
    </xsl:call-template>
  </xsl:template>
</xsl:stylesheet>
