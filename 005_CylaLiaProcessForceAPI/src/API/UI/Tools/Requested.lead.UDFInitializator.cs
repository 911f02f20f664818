using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>
        /// For each grid (key) and child table of the UDO (value), adds to the grid's data table a
        /// column, titled with the field's description, for each user-defined field of the child
        /// table that the data table does not hold yet.
        /// </summary>
        public static void InitializeDataTableUserFields(IUDOBean udo, ref Form form, Dictionary<string, string> gridTables)
        {
            var bean = udo as UDOBean;
            if (bean == null || form == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> gridTable in gridTables)
            {
                ChildBeans child;
                if (!bean.Childs.TryGetValue(gridTable.Value, out child))
                {
                    continue;
                }
                var grid = (SAPbouiCOM.Grid)form.Items.Item(gridTable.Key).Specific;
                DataTable dataTable = grid.DataTable;
                if (dataTable == null)
                {
                    continue;
                }
                var existing = dataTable.Columns.Cast<DataColumn>().Select(p => p.Name).ToList();
                foreach (string name in child.UDFItems.getUDFNames().Where(p => !existing.Contains(p)))
                {
                    FieldInformation field = child.UDFItems.Item(name);
                    dataTable.Columns.Add(name, ColumnType(field.FieldType));
                    grid.Columns.Item(name).TitleObject.Caption = string.IsNullOrEmpty(field.FieldDescription) ? name : field.FieldDescription;
                }
            }
        }
    }
}
