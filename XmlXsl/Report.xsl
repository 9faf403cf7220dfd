<?xml version="1.0" encoding="utf-8"?>
<!-- A report of the reports screen (frmReports) that has no sheet of its own: its name, and each row (an element of plain values) under its header -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/*">
    <html>
      <body dir="rtl">
        <h2><xsl:value-of select="sRptName"/></h2>
        <table border="1" cellspacing="0">
          <xsl:for-each select="/*//*[* and not(*/*)]">
            <xsl:if test="name() != name(preceding::*[* and not(*/*)][1])">
              <tr><xsl:for-each select="*"><th><xsl:value-of select="name()"/></th></xsl:for-each></tr>
            </xsl:if>
            <tr class="Line"><xsl:for-each select="*"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
