<?xml version="1.0" encoding="utf-8"?>
<!-- The reservation form (CData2.xmlReservationForm): the property, the order and its client (Order), its lines (Line), its extras (Adds), and with bShowPaid what is paid -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body>
        <h2><xsl:value-of select="sItemName"/></h2>
        <h3>Order <xsl:value-of select="Order/iOrderId"/><xsl:if test="Order/iStatus = 0"> (cancelled)</xsl:if></h3>
        <p><xsl:value-of select="Order/sFullName"/><br/><xsl:value-of select="Order/sTel1"/><br/><xsl:value-of select="Order/sEmailAdd"/><br/><xsl:value-of select="Order/sAddress"/></p>
        <table border="1" cellspacing="0">
          <tr><th>Room</th><th>From</th><th>To</th><th>Adults</th><th>Children</th><th>Price</th></tr>
          <xsl:for-each select="Line">
            <tr class="Line"><td><xsl:value-of select="iRoomId"/></td><td><xsl:value-of select="substring(dtStart, 1, 10)"/></td><td><xsl:value-of select="substring(dtEnd, 1, 10)"/></td>
              <td><xsl:value-of select="iAdults"/></td><td><xsl:value-of select="iChilds"/></td><td><xsl:value-of select="cPrice"/></td></tr>
          </xsl:for-each>
          <xsl:for-each select="Adds">
            <tr class="Adds"><td colspan="3"><xsl:value-of select="sDesc"/></td><td colspan="2"><xsl:value-of select="iQty"/></td><td><xsl:value-of select="cPrice"/></td></tr>
          </xsl:for-each>
          <tr class="Total"><td colspan="5">Total</td><td><xsl:value-of select="Order/cPrice"/></td></tr>
          <xsl:if test="bShowPaid = 1">
            <tr class="Paid"><td colspan="5">Paid</td><td><xsl:choose><xsl:when test="Order/bPaid = 'true'"><xsl:value-of select="Order/cPrice"/></xsl:when><xsl:otherwise>0</xsl:otherwise></xsl:choose></td></tr>
          </xsl:if>
        </table>
        <p><xsl:value-of select="Order/sRemark"/></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
