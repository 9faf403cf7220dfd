<?xml version="1.0" encoding="utf-8"?>
<!-- The cleanings board printed (CalendarRooms btPrint in cleanings mode: CRoomCalendar.GetXml after FillCleanings): each room, clean or the cleaning it needs, and its guest -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <table class="Board" cellspacing="0" cellpadding="2" border="1">
      <xsl:for-each select="Room">
        <tr>
          <td class="RoomName"><xsl:value-of select="sName" /></td>
          <td><xsl:value-of select="sRoomType" /></td>
          <td>
            <xsl:choose>
              <xsl:when test="bClean = '1'">Clean</xsl:when>
              <xsl:otherwise><xsl:value-of select="sCleanDesc" /></xsl:otherwise>
            </xsl:choose>
          </td>
          <td><xsl:value-of select="Day[iOrderId &gt; 0][last()]/sClientName" /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
