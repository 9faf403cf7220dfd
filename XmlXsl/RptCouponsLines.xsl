<?xml version="1.0" encoding="utf-8"?>
<!-- Form1Ext RptCouponLines, RptCouponLines_ByCouponNo, RptCouponLines_Client: the coupons (EZReports.xmlRptCouponLines: NewDataSet/Table), as the plain table shows them -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Table.xsl"/>
</xsl:stylesheet>
