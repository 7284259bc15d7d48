<?xml version="1.0" encoding="utf-8"?>
<!-- The signed-in customer's business partner (/object/display/oBusinessPartners/{CardCode}.aspx)
     with the portal user's names. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" />
  <xsl:param name="localeResx" />
  <xsl:param name="currencyCode" />
  <xsl:param name="isForeignCurrency" select="false()" />
  <xsl:param name="B1DISPLAYNAME" />
  <xsl:param name="B1USERNAME" />

  <xsl:template match="/">
    <xsl:variable name="bp" select="BOM/BO/BusinessPartners/row" />
    <table class="doc-header">
      <tr><th>Name</th><td><xsl:value-of select="$B1DISPLAYNAME" /></td></tr>
      <tr><th>User name</th><td><xsl:value-of select="$B1USERNAME" /></td></tr>
      <tr><th>Customer</th><td><xsl:value-of select="$bp/CardCode" /> - <xsl:value-of select="$bp/CardName" /></td></tr>
      <tr><th>Phone</th><td><xsl:value-of select="$bp/Phone1" /></td></tr>
      <tr><th>E-mail</th><td><xsl:value-of select="$bp/EmailAddress" /></td></tr>
      <tr><th>Currency</th><td><xsl:value-of select="$currencyCode" /></td></tr>
    </table>
  </xsl:template>
</xsl:stylesheet>
