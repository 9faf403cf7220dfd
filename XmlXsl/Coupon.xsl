<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext btPrintDynamicCoupon: a coupon (CDynamicCoupon.sXML): the property's header, the opening lines, the coupon's kind, number and
     validity, its client and guest, its extras with their quantities, the bottom lines and the terms -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/root">
    <html>
      <body dir="rtl">
        <xsl:if test="bItemLogo = 1"><img src="{sLogoPath}" width="{iLogoWidth}"/></xsl:if>
        <h3><xsl:value-of select="ResFormHeader/sItemName"/></h3>
        <div><xsl:value-of select="ResFormHeader/sAddress"/><xsl:text> </xsl:text><xsl:value-of select="ResFormHeader/sTel"/></div>
        <xsl:for-each select="OpeningLine"><div><xsl:value-of select="sOpeningLine"/></div></xsl:for-each>
        <h2><xsl:value-of select="sCoupnDesc"/><xsl:text> </xsl:text><xsl:value-of select="CouponNo/sCouponNo"/></h2>
        <table>
          <tr><td>dtValidEnd</td><td><xsl:value-of select="dtValidEnd"/></td></tr>
          <tr><td>sClientName</td><td><xsl:value-of select="sClientName"/></td></tr>
          <tr><td>sGuestClientName</td><td><xsl:value-of select="sGuestClientName"/></td></tr>
          <tr><td>sdtCreated</td><td><xsl:value-of select="sdtCreated"/><xsl:text> </xsl:text><xsl:value-of select="sClerkName"/></td></tr>
        </table>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Extra">
            <tr class="Line"><td><xsl:value-of select="sExtra"/></td><td><xsl:value-of select="iQty"/></td></tr>
          </xsl:for-each>
        </table>
        <xsl:for-each select="BottomLine | BottomLine2"><div><xsl:value-of select="sBottomLine"/></div></xsl:for-each>
        <xsl:for-each select="TermLines"><div style="font-size:smaller"><xsl:value-of select="sTermLines"/></div></xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
