<?xml version="1.0" encoding="utf-8"?>
<!-- The X and Z reports for a narrow page (Form1Ext CashRegRptZ with "bNarrow"): the same report as RptZ.xsl -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="RptZ.xsl"/>
</xsl:stylesheet>
