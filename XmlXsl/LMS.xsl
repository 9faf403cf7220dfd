<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts LMS: a row an update of an inquiry in the period; its client's marketing cases (btMoreMarketingLines: ;item;order;client) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each><th/></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              <td><a href="#" onclick="window.external.RaiseEvent('btMoreMarketingLines', ';{iItemId};0;{iClientId}'); return false;">client</a></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
