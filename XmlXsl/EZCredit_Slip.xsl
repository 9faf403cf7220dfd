<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext CCSlipDefaultPrint: a credit card charge's slip where no slip printer prints it (root/Slip, as CProcs.PosPrint_CCSlip000 reads it):
     the business and terminal, the card, the amount and payments, the approval, and a line to sign -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <xsl:for-each select="Slip">
          <h3><xsl:value-of select="sBussinessName"/><xsl:text> </xsl:text><xsl:value-of select="sBussinessNumber"/></h3>
          <div><xsl:value-of select="sItemName"/></div>
          <div><xsl:value-of select="dtNow"/><xsl:text> </xsl:text><xsl:value-of select="sTermId"/></div>
          <table>
            <tr><td>sCCType</td><td><xsl:value-of select="sCCType"/></td></tr>
            <tr><td>sCCNumber</td><td><xsl:value-of select="sCCNumber"/></td></tr>
            <tr><td>sExpr</td><td><xsl:value-of select="sExpr"/></td></tr>
            <tr><td>cAmount</td><td><xsl:value-of select="format-number(cAmount, '#,##0.00')"/></td></tr>
            <xsl:if test="iPayments &gt; 1">
              <tr><td>iPayments</td><td><xsl:value-of select="iPayments"/>: <xsl:value-of select="cFirstPayment"/> + <xsl:value-of select="cOtherPayment"/></td></tr>
            </xsl:if>
            <tr><td>sValidationNumber</td><td><xsl:value-of select="sValidationNumber"/><xsl:text> </xsl:text><xsl:value-of select="sAuthorizationNumber"/></td></tr>
            <tr><td>sRemark</td><td><xsl:value-of select="sRemark"/></td></tr>
          </table>
          <p>____________________</p>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
