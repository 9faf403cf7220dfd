<?xml version="1.0" encoding="utf-8"?>
<!-- The attractions board of a day (AttractionsBoard: CAttravtionsBoard_InMemoryList's dvOneDay as Order, dvOneDay_ExtrasView as Extra):
     each order with its persons, then its tickets and sessions; a click opens the order (window.external.ShowOrder). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/root">
    <html>
      <head>
        <title>AttractionsBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table { border-collapse: collapse; }
          td { border: 1px solid #999; padding: 2px 4px; cursor: pointer; }
          tr.Order { font-weight: bold; background-color: #c8dcf0; }
        </style>
      </head>
      <body>
        <button id="btPrev" onclick="window.external.ChangeDate(-1)">&lt;</button>
        <button id="btNext" onclick="window.external.ChangeDate(1)">&gt;</button>
        <table id="Board">
          <xsl:for-each select="Order">
            <xsl:variable name="iItemId" select="iItemId"/>
            <xsl:variable name="iOrderId" select="iOrderId"/>
            <tr class="Order" id="Order_{iItemId}_{iOrderId}" onclick="window.external.ShowOrder({iItemId}, {iOrderId}, {iLineType})">
              <td><xsl:value-of select="iOrderId"/></td>
              <td><xsl:value-of select="sFullName"/></td>
              <td><xsl:value-of select="iQty"/></td>
            </tr>
            <xsl:for-each select="../Extra[iItemId = $iItemId and iOrderId = $iOrderId]">
              <tr class="Extra" onclick="window.external.ShowOrder({iItemId}, {iOrderId}, {iLineType})">
                <td><xsl:value-of select="sTiming"/></td>
                <td><xsl:value-of select="sExtraName"/></td>
                <td><xsl:value-of select="iQty"/></td>
              </tr>
            </xsl:for-each>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
