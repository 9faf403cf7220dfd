<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext btShowKupaRpt: a count of a cash box (CKupaRptHeader.sXML: NewDataSet/Table of KupaRpt), as the plain table shows it -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Table.xsl"/>
</xsl:stylesheet>
