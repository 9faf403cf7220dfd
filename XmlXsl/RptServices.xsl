<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts RptServices: CLocalMdb.dsRptServices, a row an extra sold in the period (dtStart, dtEnd); its "more" opens the extra's orders (btMoreRptServices),
     its department the sub-department's sales and its extra that extra's (btDrillDown_RestStatSubDept, btDrillDown_RestStatItem: ;dept;key;start;end),
     the head the exceptions (RestRptExceptions) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <a href="#" onclick="window.external.RaiseEvent('RestRptExceptions', ''); return false;">exceptions</a>
        <table border="1" cellspacing="0">
          <tr><xsl:for-each select="Table[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each><th/><th/><th/></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each>
              <td><a href="#" onclick="window.external.RaiseEvent('btMoreRptServices', ';{iExtraId};0;{/*/dtStart};{/*/dtEnd}'); return false;">more</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('btDrillDown_RestStatSubDept', ';{iExtraType};{iSubDeptId};{/*/dtStart};{/*/dtEnd}'); return false;"><xsl:value-of select="sSubDeptDesc"/>&#160;</a></td>
              <td><a href="#" onclick="window.external.RaiseEvent('btDrillDown_RestStatItem', ';{iExtraType};{iExtraId};{/*/dtStart};{/*/dtEnd}'); return false;"><xsl:value-of select="sAdds"/>&#160;</a></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
