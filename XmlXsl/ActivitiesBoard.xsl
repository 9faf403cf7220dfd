<?xml version="1.0" encoding="utf-8"?>
<!-- The activities board of a day (CActivitiesBoard.sXml): a row for each place of each activity, a cell for each interval; a booked
     cell spans its hours and opens its order (window.external.ShowOrder), its right click prints its group's timing (PrintGroupTiming), its double click opens its timings (ActivityTiming); in it, its room's status
     (ChangeRoomStatus) and x that takes it off (DeleteActivityTiming, with shift: it alone). The workers board's button opens that board of the day. Below: the ordered activities not booked yet
     (their client's name opens the client's activities of all time, RptClientActivitiesHistory), the day's remark. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/root">
    <html>
      <head>
        <title>ActivitiesBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table { border-collapse: collapse; }
          td, th { border: 1px solid #999; padding: 2px 4px; }
          td.Booked { background-color: #c8dcf0; cursor: pointer; }
        </style>
      </head>
      <body>
        <button id="btPrev" onclick="window.external.ChangeDate(-1)">&lt;</button>
        <button id="btNext" onclick="window.external.ChangeDate(1)">&gt;</button>
        <button id="btWorkersBoard" onclick="window.external.WorkersBoard()">Workers</button>
        <table id="Board">
          <tr><th></th><xsl:for-each select="Hour"><th><xsl:value-of select="iHour"/>:<xsl:value-of select="format-number(iMinutes, '00')"/></th></xsl:for-each></tr>
          <xsl:for-each select="Table/QtyLine">
            <tr id="Actv_{../iActivityItemId}_{../iActivityId}_{iQtyLine}">
              <td><xsl:value-of select="../sDesc"/></td>
              <xsl:for-each select="Hour">
                <xsl:choose>
                  <xsl:when test="bIsEmpty = '0'">
                    <td class="Booked" id="Cell_{iItemId}_{iAddsLineId}_{iIndex}" colspan="{iColspan}" title="{sTitle}"
                        style="border-color: {sWorkerColor}" onclick="window.external.ShowOrder({iItemId}, {iOrderId})"
                        oncontextmenu="window.external.PrintGroupTiming({iAddsLineId}); return false;" ondblclick="window.external.ActivityTiming({iItemId}, {iAddsLineId}, {iOrderId})">
                      <xsl:value-of select="sClientName"/> (<xsl:value-of select="iOrderId"/>)
                      <a class="RoomStatus" onclick="window.external.ChangeRoomStatus({iItemId}, {iAddsLineId}, {iIndex}); event.cancelBubble = true;">[<xsl:value-of select="iRoomStatus"/>]</a>
                      <a class="Delete" onclick="window.external.DeleteActivityTiming({iItemId}, {iAddsLineId}, {iIndex}, event.shiftKey); event.cancelBubble = true;">x</a>
                    </td>
                  </xsl:when>
                  <xsl:otherwise><td colspan="{iColspan}"></td></xsl:otherwise>
                </xsl:choose>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
          <tr class="Totals"><td></td><xsl:for-each select="Totals/Hour"><td><xsl:value-of select="iQty"/></td></xsl:for-each></tr>
        </table>
        <table id="NotScheduled">
          <xsl:for-each select="NewDataSet/Table">
            <tr onclick="window.external.ShowOrder({iItemId}, {iOrderId})">
              <td><a class="Client" onclick="window.external.RaiseEvent('RptClientActivitiesHistory', '{iItemId};{iClientId}'); event.cancelBubble = true;"><xsl:value-of select="sClientName"/></a>
                (<xsl:value-of select="iOrderId"/>)</td>
              <td><xsl:value-of select="sExtraDesc"/></td>
              <td><xsl:value-of select="iActivitiesQty"/> / <xsl:value-of select="iQty"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <div id="DayRemark"><xsl:for-each select="DayRemark"><div><xsl:value-of select="Line"/></div></xsl:for-each></div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
