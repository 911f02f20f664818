// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/Reports/BillOfMaterials/BillOfMaterialReportForm.cs): the rows of the record set
// as the DI record set's XML gives them, one "row" element per row with one element per field in the
// order of the fields (an empty element for a NULL), which the callers read by position.
using System;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace CylaLia.Core.DI.Database
{
    public partial class CTRecordset
    {
        public string GetAsXML()
        {
            var rows = new XElement("Recordset");
            foreach (DataRow row in table.Rows)
            {
                var element = new XElement("row");
                foreach (DataColumn column in table.Columns)
                    element.Add(new XElement(XmlConvert.EncodeLocalName(column.ColumnName), XmlText(row[column])));
                rows.Add(element);
            }
            var document = new XElement("BOM", new XElement("BO", new XElement("AdmInfo", new XElement("Object", "oRecordset")), rows));
            return document.ToString(SaveOptions.DisableFormatting);
        }

        private static string XmlText(object value)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            if (value is DateTime date) return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
