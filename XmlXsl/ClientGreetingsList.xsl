<?xml version="1.0" encoding="utf-8"?>
<!-- The CRM panel (CGreetings.Load): a line a greeting (welcome, goodbye, birthday, spa, anniversary, the holidays, free text),
     whether its mail (bActive) and SMS (bActiveSMS) are on, and a button that opens its clients (Greetings_Click(this), which the
     program turns into window.external.Greetings_Click(this.id), the id being the greeting's name); at the head office the list
     of properties (ddlItems, filled by the page's AddOption), whose change goes to window.external.ddl_Change(this.id). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/NewDataSet">
    <div class="ClientGreetingsList" style="height: {iHeight}px; overflow: auto;">
      <xsl:if test="iLang = '0'"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
      <xsl:if test="iDefaultItemId"><select id="ddlItems" onchange="ddl_Change(this.id)"></select></xsl:if>
      <table id="tblGreetings">
        <xsl:for-each select="Welcome|ByeBye|Birthday|SPA|Anniversary|RoshHashna|Passover|FreeText">
          <tr id="tr{name()}">
            <td><input type="button" id="{name()}" value="{name()}" onclick="Greetings_Click(this)"/></td>
            <td class="bActive"><input type="checkbox" disabled="disabled"><xsl:if test="bActive = '1'"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if></input></td>
            <td class="bActiveSMS"><input type="checkbox" disabled="disabled"><xsl:if test="bActiveSMS = '1'"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if></input></td>
            <td class="iCount"><xsl:value-of select="count(Table)"/></td>
          </tr>
        </xsl:for-each>
      </table>
      <div id="divCustomers"></div>
    </div>
  </xsl:template>
</xsl:stylesheet>
