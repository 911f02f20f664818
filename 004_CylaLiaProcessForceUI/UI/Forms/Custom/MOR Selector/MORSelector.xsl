<?xml version="1.0" encoding="utf-8"?>
<!-- The selected manufacturing orders (the record set's rows, Recordset/Rows/Row/Fields/Field with
     its Alias and Value) as the rows of a data table: one cell per field, under the field's name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8"/>
  <xsl:template match="/">
    <DataTable>
      <Rows>
        <xsl:for-each select="Recordset/Rows/Row">
          <Row>
            <Cells>
              <xsl:for-each select="Fields/Field">
                <Cell><ColumnUid><xsl:value-of select="Alias"/></ColumnUid><Value><xsl:value-of select="Value"/></Value></Cell>
              </xsl:for-each>
            </Cells>
          </Row>
        </xsl:for-each>
      </Rows>
    </DataTable>
  </xsl:template>
</xsl:stylesheet>
