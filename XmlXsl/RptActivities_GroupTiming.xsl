<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts RptActivities_GroupTiming: CStatRpts.xmlRptActivities, each day (Day) and activity (Level2) and its bookings (Table) with the total time -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/root">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <xsl:for-each select="Day">
          <h3><xsl:value-of select="dtDate"/></h3>
          <table border="1" cellspacing="0">
            <xsl:for-each select="Level2">
              <tr style="font-weight:bold"><td colspan="4"><xsl:value-of select="sLevel2Desc"/></td><td><xsl:value-of select="sTotalDuration"/></td></tr>
              <xsl:for-each select="Table"><tr class="Line"><td><xsl:value-of select="tmStart"/></td><td><xsl:value-of select="sClientName"/></td><td><xsl:value-of select="sExtraDesc"/></td><td><xsl:value-of select="sAttendantName"/></td><td><xsl:value-of select="iQty"/></td></tr></xsl:for-each>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
