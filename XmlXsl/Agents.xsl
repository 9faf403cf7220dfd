<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts Agents: a row an agent (Table) with its orders of the period (Orders); the agent's invoice of its orders
     (btCheckOut_Agent_Merakezet: item;agent;item*order~...), an order's (btCheckOut_Agent: item;order) -->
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
              <td><a href="#"><xsl:attribute name="onclick">window.external.RaiseEvent('btCheckOut_Agent_Merakezet', '<xsl:value-of select="iItemId"/>;<xsl:value-of select="iAgentId"/>;<xsl:for-each select="/*/Orders[iAgentId = current()/iAgentId]"><xsl:if test="position() &gt; 1">~</xsl:if><xsl:value-of select="iItemId"/>*<xsl:value-of select="iOrderId"/></xsl:for-each>'); return false;</xsl:attribute>invoice</a></td>
            </tr>
            <xsl:for-each select="/*/Orders[iAgentId = current()/iAgentId]">
              <tr>
                <td/><td><xsl:value-of select="iOrderId"/></td><td><xsl:value-of select="substring(dtStart, 1, 10)"/></td><td><xsl:value-of select="cPrice"/></td>
                <td><a href="#" onclick="window.external.RaiseEvent('btCheckOut_Agent', '{iItemId};{iOrderId}'); return false;">invoice</a></td>
              </tr>
            </xsl:for-each>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
