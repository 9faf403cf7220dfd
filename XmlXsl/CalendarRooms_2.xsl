<?xml version="1.0" encoding="utf-8"?>
<!-- The rooms board (CRoomCalendar.GetXml): a row a room (hidden where the room is filtered out: bHide), a cell a night (id Cell[room][night]); a reservation's nights show its guest, a room out of order
     its cause, a free night nothing; a cell is clicked (Cell_Click), and a reservation's cell is dragged onto another (DragFromCell, DropOnCell);
     the totals of each night (OccKey, NoRmKey, PosKey) under the rooms -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <table id="tblBoard" class="Board" cellspacing="0" cellpadding="0">
      <xsl:for-each select="Room">
        <tr iItemId="{iItemId}" iSubItemId="{iSubItemId}" iRoomId="{iRoomId}">
          <xsl:if test="bHide = '1'">
            <xsl:attribute name="style">display:none</xsl:attribute>
          </xsl:if>
          <td style="width:{/NewDataSet/iRoomNameColWidth}px" title="{sRoomType}">
            <xsl:attribute name="class">
              <xsl:choose>
                <xsl:when test="bClean = '0'">RoomName_Dirty</xsl:when>
                <xsl:otherwise>RoomName</xsl:otherwise>
              </xsl:choose>
            </xsl:attribute>
            <xsl:value-of select="sName" />
          </td>
          <xsl:if test="not(Day)">
            <!-- a day's board (its nights are painted into the cells by the board itself): a cell for each night of the period -->
            <xsl:call-template name="EmptyCells">
              <xsl:with-param name="iRoom" select="position() - 1" />
              <xsl:with-param name="iDay" select="0" />
              <xsl:with-param name="iDays" select="count(/NewDataSet/Totals/Day) + 1" />
            </xsl:call-template>
          </xsl:if>
          <xsl:for-each select="Day">
            <td id="{CellKey}" name="DragDrop" iItemId="{../iItemId}" iSubItemId="{../iSubItemId}" iRoomId="{../iRoomId}" dtDate="{dtDate}"
                iOrderId="{iOrderId}" iResLineId="{iResLineId}" iReservationsLineId="{iReservationsLineId}" iRoomStatus="{iRoomStatus}"
                bPaid="{bPaid}" bCoupon="{bCoupon}" bCouponRecieved="{bCouponRecieved}"
                onclick="Cell_Click(this.id)" ondragenter="return false" ondragover="return false" ondrop="return DropOnCell(this)">
              <xsl:attribute name="class">
                <xsl:choose>
                  <xsl:when test="Vacancy = '1'">BoardCell_Free</xsl:when>
                  <xsl:when test="iOrderId &lt; 0">BoardCell_OOO</xsl:when>
                  <xsl:otherwise>ShortBoardCell_Status_<xsl:value-of select="number(concat('0', iRoomStatus))" /></xsl:otherwise>
                </xsl:choose>
              </xsl:attribute>
              <xsl:if test="Vacancy = '0' and iOrderId &gt; 0">
                <xsl:attribute name="draggable">true</xsl:attribute>
                <xsl:attribute name="ondragstart">return DragFromCell(this)</xsl:attribute>
                <xsl:attribute name="title"><xsl:value-of select="sClientName" /> - <xsl:value-of select="iOrderId" /></xsl:attribute>
              </xsl:if>
              <xsl:value-of select="sClientName" />
            </td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
      <xsl:for-each select="Totals">
        <tr>
          <td class="Totals">%</td>
          <xsl:for-each select="Day">
            <td id="{CellKey}" class="Totals" title="{dtDate}"><xsl:value-of select="iOccupancy" />/<xsl:value-of select="iDayQty" /></td>
          </xsl:for-each>
        </tr>
        <tr>
          <td class="Totals">No room</td>
          <xsl:for-each select="Day">
            <td id="{CellNoRmKey}" class="Totals"></td>
          </xsl:for-each>
        </tr>
        <tr>
          <td class="Totals">Persons</td>
          <xsl:for-each select="Day">
            <td id="{CellPosKey}" class="Totals"><xsl:value-of select="iAdults" /><xsl:if test="iChilds &gt; 0"> + <xsl:value-of select="iChilds" /></xsl:if></td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
  <xsl:template name="EmptyCells">
    <xsl:param name="iRoom" />
    <xsl:param name="iDay" />
    <xsl:param name="iDays" />
    <xsl:if test="$iDay &lt; $iDays">
      <td id="Cell[{$iRoom}][{$iDay}]" name="DragDrop" iItemId="{iItemId}" iSubItemId="{iSubItemId}" iRoomId="{iRoomId}" class="BoardCell_Free"
          onclick="Cell_Click(this.id)" ondragenter="return false" ondragover="return false" ondrop="return DropOnCell(this)"></td>
      <xsl:call-template name="EmptyCells">
        <xsl:with-param name="iRoom" select="$iRoom" />
        <xsl:with-param name="iDay" select="$iDay + 1" />
        <xsl:with-param name="iDays" select="$iDays" />
      </xsl:call-template>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
