<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts CheckInLabes: CStatRpts.RptCheckInLabels of each day, a page (NewDataSet) of labels a sheet, a row (Line) of labels (Table): the room, the guest and the stay -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <xsl:for-each select="NewDataSet">
          <table border="1" cellspacing="0" style="page-break-after:always">
            <xsl:for-each select="Line">
              <tr><xsl:for-each select="Table">
                <td class="Label"><xsl:value-of select="sRoomName"/><br/><xsl:value-of select="sFullName"/><br/><xsl:value-of select="dtStart"/> - <xsl:value-of select="dtEnd"/></td>
              </xsl:for-each></tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
