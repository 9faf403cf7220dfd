<?xml version="1.0" encoding="utf-8"?>
<!-- A worker's shifts (CWorkersSchedulerBoard.sXml): a row for each day, a cell for each interval; a click on a shift cancels it,
     on an empty hour adds a shift there (window.external.HourClick(day, hour, line)). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/root">
    <html>
      <head>
        <title>WorkersSchedulerBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table { border-collapse: collapse; }
          td { border: 1px solid #999; padding: 2px 4px; cursor: pointer; }
          td.Shift { background-color: #c8f0c8; }
        </style>
      </head>
      <body>
        <table id="Board">
          <xsl:for-each select="Table">
            <xsl:variable name="iDay" select="position() - 1"/>
            <tr id="Day_{$iDay}">
              <td><xsl:value-of select="dtDate"/></td>
              <xsl:for-each select="Hour">
                <td colspan="{iColspan}" onclick="window.external.HourClick({$iDay}, {iHour}, {iLineId})">
                  <xsl:if test="bIsEmpty = '0'"><xsl:attribute name="class">Shift</xsl:attribute></xsl:if>
                  <xsl:value-of select="iHour"/>:<xsl:value-of select="format-number(iMinutes, '00')"/>
                </td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
