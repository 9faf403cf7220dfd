<?xml version="1.0" encoding="utf-8"?>
<!-- The airport board (CActvAirPortBoard.GetXml): for each pool activity, its waiting list, the resources late to return and those in use.
     A resource in use is returned by a click (window.external.ReturnResource); the clear button frees the whole pool (window.external.ClearAll). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/NewDataSet">
    <html>
      <head>
        <title>ActvAirPortBoard</title>
        <style>
          body { font-family: Arial; font-size: 12px; }
          table.Activity { border-collapse: collapse; margin: 4px; float: left; }
          td, th { border: 1px solid #999; padding: 2px 6px; }
          .Ready { background-color: #c8f0c8; }
          .Late { background-color: #f4b4b4; cursor: pointer; }
          .InUse { background-color: #fff3b0; cursor: pointer; }
        </style>
      </head>
      <body>
        <div id="dtNow"><xsl:value-of select="dtNow"/>
          <button id="btClearAll" onclick="window.external.ClearAll()">X</button>
        </div>
        <xsl:apply-templates select="Activity"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="Activity">
    <table class="Activity" id="Activity_{iActivityId}">
      <tr><th colspan="3"><xsl:value-of select="sActivityDesc"/></th></tr>
      <tr><td colspan="3">
        <xsl:value-of select="iCountResourcesInUse"/> / <xsl:value-of select="iCountResources"/>
        (<xsl:value-of select="iCountWaitingList"/>) <xsl:value-of select="dtNextEstimateStart"/>
      </td></tr>
      <xsl:for-each select="TableNode">
        <tr id="Waiting_{iItemId}_{iAddsLineId}_{iIndex}">
          <xsl:if test="bReady = '1'"><xsl:attribute name="class">Ready</xsl:attribute></xsl:if>
          <td><xsl:value-of select="dtEstimateStart"/></td>
          <td><xsl:value-of select="sClientName"/> (<xsl:value-of select="iOrderId"/>)</td>
          <td><xsl:value-of select="sClientTel1"/></td>
        </tr>
      </xsl:for-each>
      <xsl:for-each select="LateToReturn/TableNode">
        <tr class="Late" id="Late_{iResourceId}" onclick="window.external.ReturnResource({../../iActivityId}, {iResourceId})">
          <td><xsl:value-of select="dtEstimateStart"/></td>
          <td><xsl:value-of select="sClientName"/> (<xsl:value-of select="iOrderId"/>)</td>
          <td><xsl:value-of select="sResourceDesc"/></td>
        </tr>
      </xsl:for-each>
      <xsl:for-each select="CurrInUse/TableNode">
        <tr class="InUse" id="InUse_{iResourceId}" onclick="window.external.ReturnResource({../../iActivityId}, {iResourceId})">
          <xsl:if test="bLate = '1'"><xsl:attribute name="class">Late</xsl:attribute></xsl:if>
          <td><xsl:value-of select="dtEstimateStart"/></td>
          <td colspan="2"><xsl:value-of select="sResourceDesc"/></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
