<?xml version="1.0" encoding="utf-8"?>
<!-- CMofGovTaxes.DataPeletDocsTotal: each kind of document of the period, its count, first and last numbers, total and VAT (CMdb.xmlPeletDocsTotal) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <h3><xsl:value-of select="ItemInfo/sBusinessName"/> <xsl:value-of select="ItemInfo/sHPNumber"/> <xsl:value-of select="ItemInfo/sAddress"/></h3>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each></tr>
          <xsl:for-each select="Table">
            <tr class="Line"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
