<?xml version="1.0" encoding="utf-8"?>
<!-- The workers board of a day (CWorkersBoard.sXml): a row for each worker, a cell for each interval, grey outside their shifts;
     an activity's cell spans its hours and opens its order (window.external.ShowOrder), its double click its timings by attendant (ActivityTiming).
     The workers' button opens the report of the board's kind of workers, the attendants (RptServiceWorkers, iWorkerType 1 as CWorkersBoard reads them). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/root">
    <html>
      <head>
        <title>WorkersBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table { border-collapse: collapse; }
          td, th { border: 1px solid #999; padding: 2px 4px; }
          td.NotInUse { background-color: #ddd; }
          td.Booked { background-color: #c8dcf0; cursor: pointer; }
        </style>
      </head>
      <body>
        <button id="btPrev" onclick="window.external.ChangeDate(-1)">&lt;</button>
        <button id="btNext" onclick="window.external.ChangeDate(1)">&gt;</button>
        <button id="btServiceWorkers" onclick="window.external.RaiseEvent('RptServiceWorkers', '1')">Workers</button>
        <table id="Board">
          <xsl:for-each select="Table">
            <tr id="Worker_{iItemId}_{iWorkerId}">
              <td style="color: {sColor}"><xsl:value-of select="sName"/></td>
              <xsl:for-each select="Hour">
                <xsl:choose>
                  <xsl:when test="iItemId != '0'">
                    <td class="Booked" id="Cell_{iItemId}_{iAddsLineId}_{iIndex}" colspan="{iColspan}"
                        onclick="window.external.ShowOrder({iItemId}, {iOrderId})" ondblclick="window.external.ActivityTiming({iItemId}, {iAddsLineId}, {iOrderId})">
                      <xsl:value-of select="iHour"/>:<xsl:value-of select="format-number(iMinutes, '00')"/>
                      <xsl:text> </xsl:text><xsl:value-of select="sActivityDesc"/>, <xsl:value-of select="sClientName"/> (<xsl:value-of select="iOrderId"/>)
                    </td>
                  </xsl:when>
                  <xsl:otherwise>
                    <td colspan="{iColspan}">
                      <xsl:if test="bNotInUse = '1'"><xsl:attribute name="class">NotInUse</xsl:attribute></xsl:if>
                      <xsl:value-of select="iHour"/>:<xsl:value-of select="format-number(iMinutes, '00')"/>
                    </td>
                  </xsl:otherwise>
                </xsl:choose>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
