<?xml version="1.0" encoding="utf-8"?>
<!-- The day use board of a day (CDayUseBoard.sXml): a row for each room, a cell for each interval; a guest's cell spans their hours
     and opens their order (window.external.ShowOrder). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/root">
    <html>
      <head>
        <title>DayUseBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table { border-collapse: collapse; }
          td, th { border: 1px solid #999; padding: 2px 4px; }
          td.Booked { background-color: #c8f0c8; cursor: pointer; }
          td.DayUse { background-color: #fff3b0; cursor: pointer; }
        </style>
      </head>
      <body>
        <button id="btPrev" onclick="window.external.ChangeDate(-1)">&lt;</button>
        <button id="btNext" onclick="window.external.ChangeDate(1)">&gt;</button>
        <table id="Board">
          <tr><th></th><xsl:for-each select="Hour"><th><xsl:value-of select="iHour"/>:<xsl:value-of select="format-number(iMinutes, '00')"/></th></xsl:for-each></tr>
          <xsl:for-each select="Table">
            <tr id="Room_{iItemId}_{iRoomId}">
              <td><xsl:value-of select="sDesc"/></td>
              <xsl:for-each select="Hour">
                <xsl:choose>
                  <xsl:when test="bIsEmpty = '0'">
                    <td class="Booked" id="Cell_{iItemId}_{iReservationsLineId}_{iHour}" colspan="{iColspan}" title="{sTitle}"
                        onclick="window.external.ShowOrder({iItemId}, {iOrderId}, {iReservationsLineId})">
                      <xsl:if test="bDayUse = '1'"><xsl:attribute name="class">DayUse</xsl:attribute></xsl:if>
                      <xsl:value-of select="sClientName"/> (<xsl:value-of select="iOrderId"/>)
                    </td>
                  </xsl:when>
                  <xsl:otherwise><td colspan="{iColspan}"></td></xsl:otherwise>
                </xsl:choose>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
