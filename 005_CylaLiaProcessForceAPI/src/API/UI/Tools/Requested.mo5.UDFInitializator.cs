using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>
        /// For each grid given (grid item to child table name), adds a column, titled with the
        /// field's description, to the grid's data table for each user-defined field of that child
        /// table of the UDO that the data table does not hold yet.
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
                AddMissingUserFieldColumns(form, gridTable.Key, child.UDFItems);
            }
        }
    }
}
