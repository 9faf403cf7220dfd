<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext RptCouponLines, RptCouponLines_ByCouponNo, RptCouponLines_Client: the coupons (EZReports.xmlRptCouponLines: NewDataSet/Table), as the plain table shows them,
     a row with the orders that used its number (btCouponDuplicates: ;type;number;item) and its coupon to print (btPrintDynamicCoupon: ;item;key) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <a href="#" onclick="window.external.ExportToExcel('{sRptName}'); return false;">Excel</a>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each><th/><th/></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              <td><a href="#" onclick="window.external.RaiseEvent('btCouponDuplicates', ';{iCouponId};{sCouponNo};{iItemId}'); return false;">orders</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('btPrintDynamicCoupon', ';{iItemId};{iCouponInternalKey}'); return false;">print</a></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
