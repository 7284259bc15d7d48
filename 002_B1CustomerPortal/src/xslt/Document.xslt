<?xml version="1.0" encoding="utf-8"?>
<!-- A sales document (invoice, quote or draft, order, return) as the enabler gives it
     (/object/display/oXxx/{DocEntry}.aspx): its header and its lines. Prices and totals show
     unless showPrice is "false", the unit of measure when showUOM is "true", foreign-currency
     amounts when isForeignCurrency is true. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" />
  <xsl:param name="localeResx" />
  <xsl:param name="currencyCode" />
  <xsl:param name="isForeignCurrency" select="false()" />
  <xsl:param name="showUOM" select="'false'" />
  <xsl:param name="showPrice" select="'true'" />
  <xsl:param name="isDraft" select="false()" />
  <xsl:param name="branchName" />

  <xsl:template match="/">
    <xsl:apply-templates select="BOM/BO" />
  </xsl:template>

  <xsl:template match="BO">
    <xsl:variable name="doc" select="Documents/row" />
    <table class="doc-header">
      <tr><th>Number</th><td class="DocNum"><xsl:value-of select="$doc/DocNum" /><xsl:if test="$isDraft"> (draft)</xsl:if></td></tr>
      <tr><th>Date</th><td><xsl:value-of select="$doc/DocDate" /></td></tr>
      <tr><th>Due date</th><td><xsl:value-of select="$doc/DocDueDate" /></td></tr>
      <tr><th>Customer</th><td><xsl:value-of select="$doc/CardCode" /> - <xsl:value-of select="$doc/CardName" /></td></tr>
      <tr><th>Customer reference</th><td><xsl:value-of select="$doc/NumAtCard" /></td></tr>
      <xsl:if test="$branchName != ''">
        <tr><th>Branch</th><td><xsl:value-of select="$branchName" /></td></tr>
      </xsl:if>
    </table>
    <table class="doc-lines">
      <tr>
        <th>Item</th><th>Description</th><th>Quantity</th>
        <xsl:if test="$showUOM = 'true'"><th>Unit</th></xsl:if>
        <xsl:if test="$showPrice != 'false'"><th>Price</th><th>Total</th></xsl:if>
      </tr>
      <xsl:for-each select="Document_Lines/row">
        <tr>
          <td><xsl:value-of select="ItemCode" /></td>
          <td><xsl:value-of select="ItemDescription" /></td>
          <td><xsl:value-of select="Quantity" /></td>
          <xsl:if test="$showUOM = 'true'"><td><xsl:value-of select="UoMCode" /></td></xsl:if>
          <xsl:if test="$showPrice != 'false'">
            <td><xsl:value-of select="Price" /></td>
            <td>
              <xsl:choose>
                <xsl:when test="$isForeignCurrency"><xsl:value-of select="RowTotalFC" /></xsl:when>
                <xsl:otherwise><xsl:value-of select="LineTotal" /></xsl:otherwise>
              </xsl:choose>
            </td>
          </xsl:if>
        </tr>
      </xsl:for-each>
    </table>
    <xsl:if test="$showPrice != 'false'">
      <p class="doc-total">Total:
        <xsl:choose>
          <xsl:when test="$isForeignCurrency"><xsl:value-of select="$doc/DocTotalFc" /></xsl:when>
          <xsl:otherwise><xsl:value-of select="$doc/DocTotal" /></xsl:otherwise>
        </xsl:choose>
        <xsl:text> </xsl:text><xsl:value-of select="$currencyCode" />
      </p>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
