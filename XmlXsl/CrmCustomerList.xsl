<?xml version="1.0" encoding="utf-8"?>
<!-- The clients of one greeting (CGreetings.CustomersHtml, a GuestList): a line a client, with the e-mail address that the
     mail goes to (bShowMail) and the mobile number that the SMS goes to (bShowSMS). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>
  <xsl:template match="/GuestList">
    <table class="CrmCustomerList">
      <xsl:if test="iLang = '0'"><xsl:attribute name="dir">rtl</xsl:attribute></xsl:if>
      <xsl:for-each select="Guests/Guest">
        <tr id="{iItemId};{iClientId}">
          <td class="sFullName"><xsl:value-of select="sFullName"/></td>
          <td class="sEmailAdd"><xsl:if test="bShowMail = '1'"><xsl:value-of select="sEmailAdd"/></xsl:if></td>
          <td class="sTel"><xsl:if test="bShowSMS = '1'"><xsl:value-of select="sTel"/></xsl:if></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
