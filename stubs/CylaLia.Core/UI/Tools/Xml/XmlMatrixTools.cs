// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: a
// matrix's rows read at once from its XML (SerializeAsXML), each cell in the XML's form.
using System.Collections.Generic;
using System.Xml.Linq;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools.Xml
{
    public static class XmlMatrixTools
    {
        /// <summary>The matrix's rows by their index (0 for the first), each as its cells' values by column UID.</summary>
        public static Dictionary<int, Dictionary<string, string>> GetMatrixRows(Matrix matrix)
        {
            var result = new Dictionary<int, Dictionary<string, string>>();
            XElement xml = XElement.Parse(matrix.SerializeAsXML(BoMatrixXmlSelect.mxs_All));
            int index = 0;
            foreach (XElement row in xml.Element("Rows").Elements("Row"))
            {
                var cells = new Dictionary<string, string>();
                foreach (XElement column in row.Element("Columns").Elements("Column"))
                {
                    cells[(string)column.Element("ID")] = (string)column.Element("Value");
                }
                result.Add(index++, cells);
            }
            return result;
        }
    }
}
