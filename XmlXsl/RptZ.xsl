<?xml version="1.0" encoding="utf-8"?>
<!-- The cash register's X and Z reports (Form1Ext CashRegRptX, CashRegRptZ: EZInvoice.CData.sXmlRptZ): the business, the register and the time,
     each tender in each currency with its lines (or its total) and sum, the cashier's declaration where there is one, and the grand total -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h3><xsl:value-of select="InvoiceBusinessName"/><xsl:text> </xsl:text><xsl:value-of select="HPNumber"/></h3>
        <div><xsl:value-of select="InvoiceSelfAddress"/></div>
        <h2><xsl:value-of select="sRptName"/><xsl:text> </xsl:text><xsl:value-of select="iCashRegNo"/></h2>
        <div><xsl:value-of select="dtCreated"/></div>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Tender/Currency">
            <tr><th colspan="2"><xsl:value-of select="../sTenderId"/><xsl:text> </xsl:text><xsl:value-of select="sCurrency"/></th></tr>
            <xsl:for-each select="CCType/Table">
              <tr class="Line"><td><xsl:value-of select="dtCreated"/></td><td><xsl:value-of select="cAmount2"/></td></tr>
            </xsl:for-each>
            <tr class="Total" style="font-weight:bold"><td><xsl:value-of select="../sTenderId"/></td><td><xsl:value-of select="format-number(cSum, '#,##0.00')"/></td></tr>
          </xsl:for-each>
          <xsl:if test="bCashierDeclaration = 1">
            <tr><td>cCashierDeclaration</td><td><xsl:value-of select="fcCashierDeclaration"/></td></tr>
          </xsl:if>
          <tr class="Total" style="font-weight:bold"><td>cSumTotal</td><td><xsl:value-of select="format-number(sum(Tender/Currency/cSum), '#,##0.00')"/></td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
