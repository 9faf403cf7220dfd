<?xml version="1.0" encoding="utf-8"?>
<!-- frmReports xmlRptMarketingMgr: CStatRpts.xmlRptMarketingMgr of the period (dtStart, dtEnd); an orders' row (bMarketing 0) opens those orders
     (btMoreOrdersMarketingMgr: ;item;status;start;end), an inquiries' status (iStatusId) their updates (btMoreMarketingMgr: ;;status;start;end); then the clerks -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              <td><xsl:choose>
                <xsl:when test="iStatusId"><a href="#" onclick="window.external.RaiseEvent('btMoreMarketingMgr', ';;{iStatusId};{/*/dtStart};{/*/dtEnd}'); return false;">more</a></xsl:when>
                <xsl:otherwise><a href="#" onclick="window.external.RaiseEvent('btMoreOrdersMarketingMgr', ';{iItemId};{iStatus};{/*/dtStart};{/*/dtEnd}'); return false;">more</a></xsl:otherwise>
              </xsl:choose></td>
            </tr>
          </xsl:for-each>
          <xsl:for-each select="Clerk">
            <tr><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
