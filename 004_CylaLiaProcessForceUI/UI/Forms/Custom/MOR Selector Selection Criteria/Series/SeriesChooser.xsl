<?xml version="1.0" encoding="utf-8"?>
<!-- The manufacturing order series (the record set of Series, SeriesName) as the rows of the series
     chooser's grid: its number (1, 2, ...), its tick (not ticked), its series key and its name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8"/>
  <xsl:template match="/">
    <DataTable>
      <Rows>
        <xsl:for-each select="BOM/BO/Recordset/row">
          <Row>
            <Cells>
              <Cell><ColumnUid>number</ColumnUid><Value><xsl:value-of select="position()"/></Value></Cell>
              <Cell><ColumnUid>choose</ColumnUid><Value>N</Value></Cell>
              <Cell><ColumnUid>code</ColumnUid><Value><xsl:value-of select="Series"/></Value></Cell>
              <Cell><ColumnUid>series</ColumnUid><Value><xsl:value-of select="SeriesName"/></Value></Cell>
            </Cells>
          </Row>
        </xsl:for-each>
      </Rows>
    </DataTable>
  </xsl:template>
</xsl:stylesheet>
