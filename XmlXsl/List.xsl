<?xml version="1.0" encoding="utf-8"?>
<!-- A list to choose from (frmList): the rows of its query (NewDataSet/Table), each its columns; a row's first column is its key -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" encoding="utf-8" />
  <xsl:template match="/NewDataSet">
    <table class="Board" cellspacing="0" cellpadding="2">
      <xsl:for-each select="Table">
        <tr id="{*[1]}" onclick="bt_Click(this.id)" style="cursor:pointer">
          <xsl:for-each select="*">
            <td><xsl:value-of select="." /></td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
