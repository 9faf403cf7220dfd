<?xml version="1.0" encoding="utf-8"?>
<!-- The guest registration card (CData.xmlGuestRegCard): the property, the order (Order), its line (Line) and the guest (Client) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body>
        <h2><xsl:value-of select="sItemName"/></h2>
        <table border="1" cellspacing="0">
          <tr><td>Order</td><td><xsl:value-of select="Order/iOrderId"/></td></tr>
          <tr><td>Guest</td><td><xsl:value-of select="Client/sFullName"/></td></tr>
          <tr><td>Tel</td><td><xsl:value-of select="Client/sTel1"/></td></tr>
          <tr><td>Address</td><td><xsl:value-of select="Client/sAddress"/></td></tr>
          <tr><td>Room</td><td><xsl:value-of select="Line/iRoomId"/></td></tr>
          <tr><td>From</td><td><xsl:value-of select="substring(Line/dtStart, 1, 10)"/></td></tr>
          <tr><td>To</td><td><xsl:value-of select="substring(Line/dtEnd, 1, 10)"/></td></tr>
          <tr><td>Adults</td><td><xsl:value-of select="Line/iAdults"/></td></tr>
          <tr><td>Children</td><td><xsl:value-of select="Line/iChilds"/></td></tr>
          <tr><td>Signature</td><td>&#160;</td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
