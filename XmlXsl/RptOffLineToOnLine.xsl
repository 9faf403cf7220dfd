<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts RptOffLineToOnLine: CLocalMdb.XmlRptOffLineToOnLine, each transfer (Trans) to the online service and its entities (Table), their old and new keys -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Trans">
            <tr style="font-weight:bold"><td><xsl:value-of select="iTransId"/></td><td colspan="3"><xsl:value-of select="dtTrans"/></td></tr>
            <xsl:for-each select="Table"><tr class="Line"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr></xsl:for-each>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
