<?xml version="1.0" encoding="utf-8"?>
<!-- A B1 marketing document (BOM/BO/Documents with its Document_Lines) as an HTML table; the
     document viewers include it with their own title. currencyFormat is the portal currency's
     symbol and number format (format-number pattern). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" omit-xml-declaration="yes" />
  <xsl:param name="localeResx" />
  <xsl:param name="currencyFormat" select="'###,###,##0.00'" />
  <xsl:param name="isDraft" select="false()" />

  <xsl:template name="money">
    <xsl:param name="value" />
    <xsl:choose>
      <xsl:when test="string(number($value)) != 'NaN'"><xsl:value-of select="format-number(number($value), $currencyFormat)" /></xsl:when>
      <xsl:otherwise><xsl:value-of select="$value" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="document">
    <xsl:param name="title" />
    <xsl:for-each select="/BOM/BO/Documents/row">
      <div class="document">
        <h3><xsl:value-of select="$title" /><xsl:text> </xsl:text><xsl:value-of select="DocNum" />
          <xsl:if test="$isDraft = true()"> (draft)</xsl:if></h3>
        <table class="document-header">
          <tr><th>Customer</th><td><xsl:value-of select="CardCode" /><xsl:text> </xsl:text><xsl:value-of select="CardName" /></td></tr>
          <tr><th>Date</th><td><xsl:value-of select="DocDate" /></td></tr>
          <tr><th>Due</th><td><xsl:value-of select="DocDueDate" /></td></tr>
          <tr><th>Reference</th><td><xsl:value-of select="NumAtCard" /></td></tr>
          <tr><th>Status</th><td><xsl:value-of select="DocumentStatus" /></td></tr>
        </table>
        <table class="document-lines">
          <tr><th>Item</th><th>Description</th><th>Quantity</th><th>Price</th><th>Total</th></tr>
          <xsl:for-each select="/BOM/BO/Document_Lines/row">
            <tr>
              <td><xsl:value-of select="ItemCode" /></td>
              <td><xsl:value-of select="ItemDescription" /></td>
              <td><xsl:value-of select="Quantity" /></td>
              <td><xsl:call-template name="money"><xsl:with-param name="value" select="Price" /></xsl:call-template></td>
              <td><xsl:call-template name="money"><xsl:with-param name="value" select="LineTotal" /></xsl:call-template></td>
            </tr>
          </xsl:for-each>
          <tr class="total"><th colspan="4">Total</th>
            <td><xsl:call-template name="money"><xsl:with-param name="value" select="DocTotal" /></xsl:call-template></td></tr>
        </table>
        <p class="comments"><xsl:value-of select="Comments" /></p>
      </div>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
