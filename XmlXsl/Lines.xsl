<?xml version="1.0" encoding="utf-8"?>
<!-- A report of Lines of Cols (CRptForcast.sXml: a Day header a column; the column reports' Section/Header, Line and Totals) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <xsl:if test="Day">
            <tr><th></th><xsl:for-each select="Day"><th><xsl:value-of select="dt"/><br/><xsl:value-of select="dw"/></th></xsl:for-each></tr>
          </xsl:if>
          <xsl:for-each select="Section/Header">
            <tr><xsl:for-each select="Col"><th><xsl:value-of select="sValue"/></th></xsl:for-each></tr>
          </xsl:for-each>
          <xsl:for-each select="Line | Section/Line">
            <tr class="Line" style="{Style}">
              <xsl:for-each select="Col[not(bHide = 1)]">
                <td colspan="{iColspan}" style="{sStyle}"><xsl:value-of select="Value | sValue"/></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
          <xsl:for-each select="Section/Totals/Line">
            <tr class="Total" style="font-weight:bold"><xsl:for-each select="Col"><td><xsl:value-of select="sValue"/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
