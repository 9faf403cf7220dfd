<?xml version="1.0" encoding="utf-8"?>
<!-- The reservations of the rooms board's period that have no room yet (CalendarRooms.GetNonRoomXml): a row for each that arrive on one day, a cell
     "item_row_date" a day (NonRoomCell_Click) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <table id="tblNonRoom" class="Board" cellspacing="0" cellpadding="0">
      <xsl:for-each select="Room">
        <tr>
          <td class="RoomName" style="width:{/NewDataSet/iRoomNameColWidth}px"><xsl:value-of select="sRoomType" /></td>
          <xsl:for-each select="Day">
            <td id="{../iItemId}_{../iRoomId}_{dtDate}" iOrderId="{iOrderId}" bCoupon="{bCoupon}" bCouponRecieved="{bCouponRecieved}" onclick="NonRoomCell_Click(this.id)">
              <xsl:attribute name="class">
                <xsl:choose>
                  <xsl:when test="Vacancy = '1'">BoardCell_Free</xsl:when>
                  <xsl:otherwise>ShortBoardCell_Status_<xsl:value-of select="number(concat('0', iRoomStatus))" /></xsl:otherwise>
                </xsl:choose>
              </xsl:attribute>
              <xsl:value-of select="sClientName" />
            </td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
