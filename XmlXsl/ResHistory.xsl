<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext btShowResHistory: the changes of an order's reservation lines, the latest first (CData.xmlResHistory: NewDataSet/Table), as the plain table shows them -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Table.xsl"/>
</xsl:stylesheet>
