<?xml version="1.0" encoding="utf-8"?>
<!-- The invoices report (Form1Ext btInvoices_ByOrder, btClientInvoices; COpenForms FindInvoice; CXmlRpt_Invoices or CData.xmlInvoiceRpt):
     a row a document (NewDataSet/Table of CData.dsInvoiceRpt) with its number, type, date, client, order and amounts, and their total -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <tr><th>iInvoiceId</th><th>iInvoiceType</th><th>dtCreated</th><th>sFullName</th><th>iOrderId</th><th>cAmount</th><th>cVat</th><th>cTotal</th></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <td><xsl:value-of select="iInvoiceId"/></td><td><xsl:value-of select="iInvoiceType"/></td>
              <td><xsl:value-of select="substring(dtCreated, 1, 10)"/></td><td><xsl:value-of select="sFullName"/></td>
              <td><xsl:value-of select="iOrderId"/></td><td><xsl:value-of select="format-number(cAmount, '0.00')"/></td>
              <td><xsl:value-of select="format-number(cVat, '0.00')"/></td><td><xsl:value-of select="format-number(cTotal, '0.00')"/></td>
            </tr>
          </xsl:for-each>
          <tr class="Total" style="font-weight:bold"><td colspan="5"><xsl:value-of select="count(Table)"/></td>
            <td><xsl:value-of select="format-number(sum(Table/cAmount), '0.00')"/></td><td><xsl:value-of select="format-number(sum(Table/cVat), '0.00')"/></td>
            <td><xsl:value-of select="format-number(sum(Table/cTotal), '0.00')"/></td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
