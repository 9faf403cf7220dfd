<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts: the dining room's reports (dinningRoom, DailyDinningRoom, kitchen; CDinningRoomRpt2.GetXml): a table a day, a row a room, adults and children of each meal, and the day's totals -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <xsl:variable name="Meals" select="MealsList/Meal"/>
        <xsl:for-each select="DayDevide">
          <xsl:variable name="Day" select="."/>
          <h3><xsl:value-of select="dtDate"/></h3>
          <table border="1" cellspacing="0">
            <tr><th>Room</th><th>Client</th><xsl:for-each select="$Meals"><th><xsl:value-of select="sDesc"/></th></xsl:for-each></tr>
            <xsl:for-each select="Room">
              <tr class="Room"><td><xsl:value-of select="iRoomId"/></td><td><xsl:value-of select="sClientName"/></td>
                <xsl:for-each select="Meals/Meal"><td><xsl:value-of select="iAdults"/>+<xsl:value-of select="iChilds"/></td></xsl:for-each></tr>
            </xsl:for-each>
            <tr class="Total"><td colspan="2">Total</td>
              <xsl:for-each select="$Meals">
                <xsl:variable name="i" select="position()"/>
                <td><xsl:value-of select="sum($Day/Room/Meals/Meal[$i]/iAdults)"/>+<xsl:value-of select="sum($Day/Room/Meals/Meal[$i]/iChilds)"/></td>
              </xsl:for-each></tr>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
