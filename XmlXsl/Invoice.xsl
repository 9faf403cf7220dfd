<?xml version="1.0" encoding="utf-8"?>
<!-- A tax document on a full page (CInvoice.Show / Print: CInvoice.sXml): the property, the document's header, its lines, totals and payments -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sItemName"/></h2>
        <xsl:for-each select="InvoiceHeader">
          <h3>
            <span class="iInvoiceType"><xsl:value-of select="iInvoiceType"/></span><xsl:text> </xsl:text><span class="iInvoiceId"><xsl:value-of select="iInvoiceId"/></span>
          </h3>
          <table class="Header">
            <tr><td>dtCreated</td><td><xsl:value-of select="substring(dtCreated, 1, 10)"/></td></tr>
            <tr><td>iOrderId</td><td><xsl:value-of select="iOrderId"/></td></tr>
            <tr><td>iClientId</td><td><xsl:value-of select="iClientId"/></td></tr>
            <tr><td>sRemark</td><td><xsl:value-of select="sRemark"/></td></tr>
          </table>
        </xsl:for-each>
        <table border="1" cellspacing="0" class="Lines">
          <tr><th>sDesc</th><th>iQty</th><th>cUnitPrice</th><th>cPrice</th></tr>
          <xsl:for-each select="InvoiceLines">
            <xsl:sort select="iIndex" data-type="number"/>
            <tr class="Line"><td><xsl:value-of select="sDesc"/></td><td><xsl:value-of select="iQty"/></td>
              <td><xsl:value-of select="format-number(cUnitPrice, '0.00')"/></td><td><xsl:value-of select="format-number(cPrice, '0.00')"/></td></tr>
          </xsl:for-each>
        </table>
        <table class="Total" style="font-weight:bold">
          <tr><td>cAmount</td><td><xsl:value-of select="format-number(InvoiceHeader/cAmount, '0.00')"/></td></tr>
          <tr><td>cVat</td><td><xsl:value-of select="format-number(InvoiceHeader/cVat, '0.00')"/></td></tr>
          <tr><td>cTotal</td><td><xsl:value-of select="format-number(InvoiceHeader/cTotal, '0.00')"/></td></tr>
        </table>
        <table border="1" cellspacing="0" class="Tender">
          <tr><th>iTenderId</th><th>sDetails</th><th>cAmount</th></tr>
          <xsl:for-each select="InvoiceTender">
            <xsl:sort select="iIndex" data-type="number"/>
            <tr class="Line"><td><xsl:value-of select="iTenderId"/></td><td><xsl:value-of select="sDetails"/></td>
              <td><xsl:value-of select="format-number(cAmount, '0.00')"/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
