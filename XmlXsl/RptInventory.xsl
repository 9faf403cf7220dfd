<?xml version="1.0" encoding="utf-8"?>
<!-- The stock report (CLocalMdb.XmlRptInventory): a table a department (Dept) of its extras in stock (Table), their cost, value and quantity, and the totals -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <div><xsl:value-of select="dtPrint"/></div>
        <xsl:for-each select="Dept">
          <h3><xsl:value-of select="sDeptDesc"/></h3>
          <table border="1" cellspacing="0">
            <xsl:for-each select="Table">
              <tr class="Line"><td><xsl:value-of select="iExtraId"/></td><td><xsl:value-of select="sExtraDesc"/></td><td><xsl:value-of select="sBarCode"/></td><td><xsl:value-of select="cPrice"/></td><td><xsl:value-of select="cAmount"/></td><td class="iQty"><xsl:value-of select="iQty"/></td></tr>
            </xsl:for-each>
            <tr class="Total" style="font-weight:bold"><td colspan="4"/><td><xsl:value-of select="cTotalSubDeptAmount"/></td><td><xsl:value-of select="iTotalSubDeptQty"/></td></tr>
          </table>
        </xsl:for-each>
        <div class="Total" style="font-weight:bold"><xsl:value-of select="cTotalAmount"/></div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
