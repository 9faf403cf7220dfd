<?xml version="1.0" encoding="utf-8"?>
<!-- The orders report (COpenForms FindReservation, ResHistory: CMdb.xmlOrdersRpt; Form1Ext btMoreOrdersMarketingMgr: CXmlRpt_RptOrders;
     btCouponDuplicates): a row an order (NewDataSet/Table), as the plain table shows it -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Table.xsl"/>
</xsl:stylesheet>
