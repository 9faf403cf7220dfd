<?xml version="1.0" encoding="utf-8"?>
<!-- A report whose XML is a NewDataSet of Table rows (CStatRpts.xmlIncome_Detailed, _GroupByOrder_By, _PropertyOwner2, xmlRptOcc...): its name (its "Excel" link: ExportToExcel), a column a field, and its Total row -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <a href="#" onclick="window.external.ExportToExcel('{sRptName}'); return false;">Excel</a>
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
