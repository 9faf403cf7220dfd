<?xml version="1.0" encoding="utf-8"?>
<!-- The header of the cleanings, meals and night cleaning boards (CRoomCalendar.GetXml_Header): the rooms board's header, and the
     button that schedules the coming reservations' cleanings anew (btReSchedCleanings) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="CalendarRooms_Header.xsl" />
  <xsl:template match="/NewDataSet">
    <xsl:apply-imports />
    <input type="button" id="btReSchedCleanings" value="Reschedule cleanings" onclick="bt_Click(this.id)" />
  </xsl:template>
</xsl:stylesheet>
