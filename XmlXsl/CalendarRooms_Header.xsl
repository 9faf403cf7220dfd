<?xml version="1.0" encoding="utf-8"?>
<!-- The rooms board's header (CRoomCalendar.GetXml_Header): the period and its moves, the filters (kind of room, rooms' group), and the days -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <div class="Toolbar" id="ActionBtns">
      <input type="button" id="Prev" value="&lt;" onclick="bt_Click(this.id)" />
      <input type="button" id="btToday" value="Today" onclick="bt_Click(this.id)" />
      <input type="button" id="Next" value="&gt;" onclick="bt_Click(this.id)" />
      <select id="ddlPeriodMode" onchange="ddl_Change(this.id)">
        <option value="0">3 days</option>
        <option value="1">Week</option>
        <option value="4">2 weeks</option>
        <option value="2">Month</option>
        <option value="5">Day</option>
      </select>
      <select id="ddlSubItemId" onchange="ddl_Change(this.id)">
        <option value="0">Room type</option>
        <xsl:for-each select="SubItems/SubItem">
          <option value="{iSubItemId}"><xsl:value-of select="sSubItemName" /></option>
        </xsl:for-each>
      </select>
      <input type="button" id="btFindSI" value="..." onclick="bt_Click(this.id)" />
      <select id="ddlRoomsGroup" onchange="ddl_Change(this.id)">
        <option value="0">Rooms group</option>
        <xsl:for-each select="RoomsGroup/RoomGroup">
          <option value="{iRoomGroup}"><xsl:value-of select="sRoomGroupName" /></option>
        </xsl:for-each>
      </select>
      <input type="button" id="btFindRoomsGroup" value="..." onclick="bt_Click(this.id)" />
      <input type="button" id="btFilter" value="Filter" onclick="bt_Click(this.id)" />
      <input type="button" id="btPrint" value="Print" onclick="bt_Click(this.id)" />
      <span id="GDateButtons" style="display:none"></span>
    </div>
    <table class="Board" cellspacing="0" cellpadding="0">
      <tr>
        <td id="HeaderGuest" class="RoomName" style="width:{iRoomNameColWidth}px">
          <xsl:value-of select="iDay" />/<xsl:value-of select="iMonth" />/<xsl:value-of select="iYear" />
        </td>
        <xsl:for-each select="Day">
          <td id="HeaderDay;{DATE}" onclick="bt_Click(this.id)" title="{sHoliday}">
            <xsl:attribute name="class">
              <xsl:choose>
                <xsl:when test="bHoliday = '1'">HeaderDay_Holiday</xsl:when>
                <xsl:otherwise>HeaderDay</xsl:otherwise>
              </xsl:choose>
            </xsl:attribute>
            <div><xsl:value-of select="WD" /></div>
            <div><xsl:value-of select="D" /><xsl:if test="M">/<xsl:value-of select="M" /></xsl:if></div>
          </td>
        </xsl:for-each>
      </tr>
    </table>
  </xsl:template>
</xsl:stylesheet>
