<?xml version="1.0" encoding="utf-8"?>
<!-- frmReports xmlIncome_Detailed_PropertyOwner2: CStatRpts.xmlIncome_Detailed_PropertyOwner2, a row a room line of an owner's room (Table), its extras (ExtrasList);
     a line's invoice to its owner (btMonthlyPropertyOwner_CreateInvoice: item^order^line^amount^desc;owner), a monthly line's month marked paid
     (btMonthlyPayment_MarkPaid: item^line^1^month^0^1) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Table">
            <tr class="Line">
              <td><xsl:value-of select="sPropOwnerName"/></td><td><xsl:value-of select="sRoomName"/></td><td><xsl:value-of select="iOrderId"/></td>
              <td><xsl:value-of select="sClientName"/></td><td><xsl:value-of select="iNights"/></td><td><xsl:value-of select="cPropertyOwner"/></td>
              <td><a href="#" onclick="window.external.RaiseEvent('btMonthlyPropertyOwner_CreateInvoice', '{iItemId}^{iOrderId}^{iReservationLineId}^{cPropertyOwner}^{sRoomName};{iPropOwnerId}'); return false;">invoice</a></td>
              <td><xsl:if test="iMonthIndex &gt;= 0"><a href="#" onclick="window.external.RaiseEvent('btMonthlyPayment_MarkPaid', '{iItemId}^{iReservationLineId}^1^{iMonthIndex}^0^1'); return false;">paid</a></xsl:if></td>
            </tr>
          </xsl:for-each>
          <xsl:for-each select="ExtrasList">
            <tr><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
