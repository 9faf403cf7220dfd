<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext: CStatRpts.xmlRptActivitiesByLines, a client's activities: its name and a row an activity (Table), a column a field -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <tr>
            <xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each>
          </tr>
          <xsl:for-each select="Table">
            <tr class="Line"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
          <xsl:for-each select="Total">
            <tr class="Total" style="font-weight:bold"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
