<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext PrintBon with no slip printer: the slip of an extra (CData.xmlBon: NewDataSet/Table), its name, quantities, date, remark, client and room -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <xsl:for-each select="Table">
          <h3><xsl:value-of select="sItemName"/></h3>
          <table>
            <xsl:for-each select="*[not(self::sItemName)]">
              <tr class="Line"><td><xsl:value-of select="name()"/></td><td><xsl:value-of select="."/></td></tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
