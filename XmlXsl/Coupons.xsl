<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts Coupons: a row a coupon made in the period (dtStart, dtEnd); its invoice (btCoupons_CreateInvoice: item^key;client;start;end),
     its number's lines (RptCouponLines_ByCouponNo), its status's (RptCouponLines: ;status;item) and its client's (RptCouponLines_Client: item;client); above them, the coupons' sale (CouponsSaleSeries) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <a href="#" onclick="window.external.RaiseEvent('CouponsSaleSeries', ''); return false;">sale</a>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each><th/><th/><th/><th/></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              <td><a href="#" onclick="window.external.RaiseEvent('btCoupons_CreateInvoice', '{iItemId}^{iCouponInternalKey};{iClientId};{/*/dtStart};{/*/dtEnd}'); return false;">invoice</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('RptCouponLines_ByCouponNo', '{sCouponNo}'); return false;">coupon</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('RptCouponLines', ';{iStatus};{iItemId}'); return false;">status</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('RptCouponLines_Client', '{iItemId};{iClientId}'); return false;">client</a></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
