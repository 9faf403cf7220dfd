<?xml version="1.0" encoding="utf-8"?>
<!-- CStatRpts.xmlRptWorkersScheduler: the shifts by worker (Attendant) or by day (dtDateNode), with their hours and each group's total -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/root">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <xsl:for-each select="Attendant | dtDateNode">
          <h3><xsl:value-of select="sAttendantName | dtDate"/></h3>
          <table border="1" cellspacing="0">
            <xsl:for-each select="Table">
              <tr class="Line"><td><xsl:value-of select="dtDate | sAttendantName"/></td><td><xsl:value-of select="iHourStart"/></td>
                <td><xsl:value-of select="iHourEnd"/></td><td><xsl:value-of select="iDuration"/></td></tr>
            </xsl:for-each>
            <tr class="Total" style="font-weight:bold"><td colspan="3"></td><td><xsl:value-of select="sum(Table/iDuration)"/></td></tr>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
