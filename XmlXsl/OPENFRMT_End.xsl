<?xml version="1.0" encoding="utf-8"?>
<!-- COpenFrmt.DlgSuccessTotal: the open format files made (the business, the folder, the period, the software) and the count of each kind of record -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/root">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="InvoiceBusinessName"/> - <xsl:value-of select="sHPNumber"/></h2>
        <p><xsl:value-of select="sPath"/></p>
        <p><xsl:value-of select="sdtStart"/> - <xsl:value-of select="sdtEnd"/></p>
        <p><xsl:value-of select="sSoftware"/> (<xsl:value-of select="sRishumTochnaNumber"/>) <xsl:value-of select="sdtNow"/> <xsl:value-of select="sTime"/></p>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Record">
            <tr class="Record"><td><xsl:value-of select="sRecCode"/></td><td><xsl:value-of select="sDesc"/></td><td><xsl:value-of select="iCount"/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
