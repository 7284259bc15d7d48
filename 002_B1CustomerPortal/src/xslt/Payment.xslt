<?xml version="1.0" encoding="utf-8"?>
<!-- An incoming payment as the enabler gives it (/object/display/oIncomingPayments/{DocEntry}.aspx):
     its header and the invoices it pays. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" />
  <xsl:param name="localeResx" />
  <xsl:param name="currencyCode" />
  <xsl:param name="isForeignCurrency" select="false()" />
  <xsl:param name="branchName" />

  <xsl:template match="/">
    <xsl:apply-templates select="BOM/BO" />
  </xsl:template>

  <xsl:template match="BO">
    <xsl:variable name="pay" select="Payments/row" />
    <table class="doc-header">
      <tr><th>Number</th><td class="DocNum"><xsl:value-of select="$pay/DocNum" /></td></tr>
      <tr><th>Date</th><td><xsl:value-of select="$pay/DocDate" /></td></tr>
      <tr><th>Customer</th><td><xsl:value-of select="$pay/CardCode" /> - <xsl:value-of select="$pay/CardName" /></td></tr>
      <tr><th>Remarks</th><td><xsl:value-of select="$pay/Remarks" /></td></tr>
      <xsl:if test="$branchName != ''">
        <tr><th>Branch</th><td><xsl:value-of select="$branchName" /></td></tr>
      </xsl:if>
    </table>
    <table class="doc-lines">
      <tr><th>Document</th><th>Applied</th></tr>
      <xsl:for-each select="Payments_Invoices/row">
        <tr>
          <td><xsl:value-of select="DocEntry" /></td>
          <td>
            <xsl:choose>
              <xsl:when test="$isForeignCurrency"><xsl:value-of select="AppliedFC" /></xsl:when>
              <xsl:otherwise><xsl:value-of select="SumApplied" /></xsl:otherwise>
            </xsl:choose>
          </td>
        </tr>
      </xsl:for-each>
    </table>
    <p class="doc-total">Currency: <xsl:value-of select="$currencyCode" /></p>
  </xsl:template>
</xsl:stylesheet>
