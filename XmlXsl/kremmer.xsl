<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts kremmer: CStatRpts.xmlIncomeRptGroupBy, the income of each room (rooms and extras) month by month, and the total -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <tr><th></th><xsl:for-each select="Income/Total/Table"><th><xsl:value-of select="iMonth"/></th></xsl:for-each></tr>
          <xsl:for-each select="Income/SubItem">
            <tr class="Line"><td><xsl:value-of select="sSubItemName"/></td>
              <xsl:for-each select="Table"><td><xsl:value-of select="cLina + cAdds"/></td></xsl:for-each></tr>
          </xsl:for-each>
          <tr class="Total" style="font-weight:bold"><td><xsl:value-of select="Income/Total/iRoomsQty"/></td>
            <xsl:for-each select="Income/Total/Table"><td><xsl:value-of select="cLina + cAdds"/></td></xsl:for-each></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
