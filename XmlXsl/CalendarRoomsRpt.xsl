<?xml version="1.0" encoding="utf-8"?>
<!-- The rooms board printed (CalendarRooms btPrint: CRoomCalendar.GetXml with iPreFilter, iFilterOrderId and the days' Remarks): a row a room, its guests
     by night; iPreFilter 1 the occupied rooms only, 2 the rooms of the reservation iFilterOrderId only -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <table class="Board" cellspacing="0" cellpadding="2" border="1">
      <xsl:for-each select="Room[not(bHide = '1')][/NewDataSet/iPreFilter = '0' or not(/NewDataSet/iPreFilter)
                              or (/NewDataSet/iPreFilter = '1' and Day[Vacancy = '0' and iOrderId &gt; 0])
                              or (/NewDataSet/iPreFilter = '2' and Day[iOrderId = /NewDataSet/iFilterOrderId])]">
        <tr>
          <td class="RoomName"><xsl:value-of select="sName" /> <xsl:value-of select="concat(' ', sRoomType)" /></td>
          <xsl:for-each select="Day">
            <td><xsl:if test="iOrderId &gt; 0"><xsl:value-of select="sClientName" /> (<xsl:value-of select="iOrderId" />)</xsl:if></td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
      <xsl:if test="Remarks">
        <tr>
          <td class="RoomName">Remark</td>
          <xsl:for-each select="Remarks/Day">
            <td><xsl:for-each select="Remark"><div><xsl:value-of select="RemarkLine" /></div></xsl:for-each></td>
          </xsl:for-each>
        </tr>
      </xsl:if>
    </table>
  </xsl:template>
</xsl:stylesheet>
