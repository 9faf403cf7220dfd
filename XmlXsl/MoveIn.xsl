<?xml version="1.0" encoding="utf-8"?>
<!-- CShowMoveIn: the lines of the bookkeeping export (movein) and the total of each account -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/NewDataSet">
    <html>
      <body dir="rtl">
        <h2>MoveIn</h2>
        <table border="1" cellspacing="0">
          <tr><th>Code</th><th>Ref 1</th><th>Ref 2</th><th>Date</th><th>Currency</th><th>Details</th>
              <th>Debit</th><th>Credit</th><th>Debit amount</th><th>Credit amount</th><th>Qty</th></tr>
          <xsl:for-each select="Table">
            <tr class="Line">
              <td><xsl:value-of select="sLineCode"/></td><td><xsl:value-of select="sRef1"/></td><td><xsl:value-of select="sRef2"/></td>
              <td><xsl:value-of select="dtRef"/></td><td><xsl:value-of select="sCurrency"/></td><td><xsl:value-of select="sDetails"/></td>
              <td><xsl:value-of select="sAccDebit1"/></td><td><xsl:value-of select="sAccCredit1"/></td>
              <td><xsl:value-of select="cAccDebit1"/></td><td><xsl:value-of select="cAccCredit1"/></td><td><xsl:value-of select="iQty"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <h3>Totals</h3>
        <table border="1" cellspacing="0">
          <xsl:for-each select="Totals/Table">
            <tr class="Total"><td><xsl:value-of select="sAcc"/></td><td><xsl:value-of select="cAcc"/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
