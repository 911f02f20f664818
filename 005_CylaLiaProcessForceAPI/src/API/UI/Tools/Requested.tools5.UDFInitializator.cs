using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>
        /// Adds, for each user-defined field of the UDO's child table (its table name), a column of
        /// that name to the form's data table and an edit column of the given width, titled with the
        /// field's description, to the matrix. A matrix column's UID is the field's name, or for a
        /// name over 10 characters its first 10 characters, or its last 10 when an earlier field
        /// took those. The columns are not bound; the names are returned in their order.
        /// </summary>
        public static List<string> InitializeDataTableUserFields(IUDOBean udo, Form form, string dataTableUid, string matrixUid, string tableName, int width)
        {
            var names = new List<string>();
            var bean = udo as UDOBean;
            ChildBeans child;
            if (bean == null || form == null || !bean.Childs.TryGetValue(tableName, out child))
            {
                return names;
            }
            DataTable dataTable = form.DataSources.DataTables.Item(dataTableUid);
            var matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            var existing = dataTable.Columns.Cast<DataColumn>().Select(p => p.Name).ToList();
            var columnIds = new List<string>();
            foreach (string name in child.UDFItems.getUDFNames())
            {
                FieldInformation field = child.UDFItems.Item(name);
                if (!existing.Contains(name))
                {
                    dataTable.Columns.Add(name, ColumnType(field.FieldType));
                }
                string columnId = name;
                if (name.Length > 10)
                {
                    columnId = columnIds.Contains(name.Substring(0, 10)) ? name.Substring(name.Length - 10) : name.Substring(0, 10);
                }
                columnIds.Add(columnId);
                Column column = matrix.Columns.Add(columnId, BoFormItemTypes.it_EDIT);
                column.Width = width;
                column.TitleObject.Caption = string.IsNullOrEmpty(field.FieldDescription) ? name : field.FieldDescription;
                names.Add(name);
            }
            return names;
        }
    }
}
