<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext GuestRegCard, btPrintAll_GuestRegCard: a guest's registration card (CData.xmlGuestRegCard): the property, the order and its
     line (room, dates, guests), the client's details, and a line to sign -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sItemName"/></h2>
        <table border="1" cellspacing="0">
          <tr><td>iOrderId</td><td><xsl:value-of select="Order/iOrderId"/></td></tr>
          <tr><td>iRoomId</td><td><xsl:value-of select="Line/iRoomId"/></td></tr>
          <tr><td>dtStart</td><td><xsl:value-of select="substring(Line/dtStart, 1, 10)"/></td></tr>
          <tr><td>dtEnd</td><td><xsl:value-of select="substring(Line/dtEnd, 1, 10)"/></td></tr>
          <tr><td>iAdults</td><td><xsl:value-of select="Line/iAdults"/> <xsl:if test="Line/iChilds &gt; 0"> + <xsl:value-of select="Line/iChilds"/></xsl:if></td></tr>
          <tr><td>sFullName</td><td><xsl:value-of select="Client/sFullName"/></td></tr>
          <tr><td>sID</td><td><xsl:value-of select="Client/sID"/></td></tr>
          <tr><td>sAddress</td><td><xsl:value-of select="Client/sAddress"/></td></tr>
          <tr><td>sTel1</td><td><xsl:value-of select="Client/sTel1"/></td></tr>
          <tr><td>sEmailAdd</td><td><xsl:value-of select="Client/sEmailAdd"/></td></tr>
        </table>
        <p>____________________</p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
