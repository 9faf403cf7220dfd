<?xml version="1.0" encoding="utf-8"?>
<!-- frmReports xmlIncome_Detailed_GroupByOrder: CStatRpts.xmlIncome_Detailed_GroupByOrder, a row the income of an order in the period; its order opens
     the order's income (btRptIncome_OrderId: ;item;order;start;end) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:choose>
                <xsl:when test="name() = 'iOrderId'"><a href="#" onclick="window.external.RaiseEvent('btRptIncome_OrderId', ';{../iItemId};{.};{substring(../dtStart, 1, 10)};{substring(../dtEnd, 1, 10)}'); return false;"><xsl:value-of select="."/></a></xsl:when>
                <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
              </xsl:choose></td></xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
