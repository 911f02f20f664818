using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.API.UI.Tools.DataTables
{
    /// <summary>
    /// Rows built in code for a form's data table, handed to it as the client's data-only XML
    /// (DataTable/Rows/Row/Cells/Cell(ColumnUid, Value)) that LoadSerializedXML(dxs_DataOnly) reads.
    /// </summary>
    public class DataTable
    {
        public DataTableRow[] Rows { get; set; } = new DataTableRow[0];

        public string Toxml()
        {
            var rows = new XElement("Rows", Rows.Select(r => new XElement("Row", new XElement("Cells",
                r.Cells.Select(c => new XElement("Cell", new XElement("ColumnUid", c.Key), new XElement("Value", c.Value ?? string.Empty)))))));
            return new XElement("DataTable", rows).ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>One row of a <see cref="DataTable"/>: its cells by column UID.</summary>
    public class DataTableRow
    {
        private readonly List<KeyValuePair<string, string>> cells = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// A component line offered for binding, in the columns of the operation binding screen's
        /// input and output tables (OBInptDT, OBOutDT): type code, item code, description,
        /// sequence and the component's line number.
        /// </summary>
        public DataTableRow(string itemType, string itemCode, string itemName, int sequence, int baseLine)
        {
            cells.Add(new KeyValuePair<string, string>("ItemType", itemType));
            cells.Add(new KeyValuePair<string, string>("U_ItemCode", itemCode));
            cells.Add(new KeyValuePair<string, string>("ItemName", itemName));
            cells.Add(new KeyValuePair<string, string>("U_Sequence", sequence.ToString(CultureInfo.InvariantCulture)));
            cells.Add(new KeyValuePair<string, string>("U_BaseLine", baseLine.ToString(CultureInfo.InvariantCulture)));
        }

        public IEnumerable<KeyValuePair<string, string>> Cells
        {
            get { return cells; }
        }
    }
}
