<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts RptResSummary: CStatRpts.xmlRptResSummary of each order (root): its client and stay, its rooms by date, extras, activities, meals and operation remarks -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <xsl:for-each select="root">
          <h3><xsl:value-of select="iOrderId"/> - <xsl:value-of select="sClientName"/> (<xsl:value-of select="dtStart"/> - <xsl:value-of select="dtCheckOut"/>)</h3>
          <table border="1" cellspacing="0">
            <xsl:for-each select="SubItem_GroupByDate | Activities/Activity | Extras/Extra | Meals/Meal">
              <tr class="Line"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
            </xsl:for-each>
          </table>
          <xsl:for-each select="sOperationRemark/Line[. != '']"><div><xsl:value-of select="."/></div></xsl:for-each>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
