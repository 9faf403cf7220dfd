<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext btOrderInvoices: an order's invoices and receipts (CData.xmlInvoiceRpt), as the invoices report shows them -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Invoices.xsl"/>
</xsl:stylesheet>
