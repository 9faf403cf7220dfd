<?xml version="1.0" encoding="utf-8"?>
<!-- The clients list (CClientList.Load, xmlLoadClientsList): a line a client, whose click tells the program the client
     (ClientList_Click(this), which the program turns into window.external.ClientList_Click(this.id) with the id
     "iItemId;iClientId"); the cell imgMark;iItemId;iClientId holds the mark of the chosen client (CClientList.MarkClient).
     The columns shown follow the flags: the birthday or wedding day, the telephone, address and e-mail of the advanced search. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/NewDataSet">
    <div class="ClientList" style="height: {iHeight}px; overflow: auto;">
      <xsl:if test="iLang = '0'"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
      <xsl:if test="iListCount"><div class="ListCount"><xsl:value-of select="iListCount"/></div></xsl:if>
      <table id="tblClientList">
        <xsl:for-each select="Table">
          <tr id="{iItemId};{iClientId}">
            <xsl:if test="string(iClientId) != ''"><xsl:attribute name="onclick">ClientList_Click(this)</xsl:attribute></xsl:if>
            <td><div id="imgMark;{iItemId};{iClientId}"></div></td>
            <td class="sFullName"><xsl:value-of select="sFullName"/></td>
            <xsl:if test="string(/NewDataSet/bAdvancedSearch) != '1' or string(/NewDataSet/bShowTel) = '1'">
              <td class="sTel1"><xsl:value-of select="sTel1"/></td>
            </xsl:if>
            <xsl:if test="string(/NewDataSet/bShowAddress) = '1'"><td class="sAddress"><xsl:value-of select="sAddress"/></td></xsl:if>
            <xsl:if test="string(/NewDataSet/bShowEmail) = '1'"><td class="sEmailAdd"><xsl:value-of select="sEmailAdd"/></td></xsl:if>
            <xsl:if test="string(/NewDataSet/bShowBirthDay) = '1'"><td class="dtBirth"><xsl:value-of select="dtBirth"/></td></xsl:if>
            <xsl:if test="string(/NewDataSet/bShowMarriage) = '1'"><td class="dtMarriage"><xsl:value-of select="dtMarriage"/></td></xsl:if>
            <xsl:if test="string(/NewDataSet/bFilterClients) = '0'"><td class="CalcDtLastOrder"><xsl:value-of select="CalcDtLastOrder"/></td></xsl:if>
            <xsl:if test="string(/NewDataSet/bFilterClients) = '1'"><td class="dtCreated"><xsl:value-of select="dtCreated"/></td></xsl:if>
          </tr>
        </xsl:for-each>
      </table>
    </div>
  </xsl:template>
</xsl:stylesheet>
