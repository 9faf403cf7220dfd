<?xml version="1.0" encoding="utf-8"?>
<!-- COpenRpts RestRptExceptions: a row an extra cancelled or discounted; its order opens the order's lines as they are (btMoreExceptionalOrders: ;item;order;line type) -->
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
              <td><a href="#" onclick="window.external.RaiseEvent('btMoreExceptionalOrders', ';{iItemId};{iOrderId};{iLineType}'); return false;">order</a></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
