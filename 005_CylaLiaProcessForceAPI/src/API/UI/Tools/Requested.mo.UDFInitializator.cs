using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>
        /// Adds a column, titled with the field's description, to the data table of the grid for each
        /// user-defined field of the UDO's header table that the data table does not hold yet, so
        /// that rows with those fields can be loaded into it.
        /// </summary>
        public static void InitializeDataTableUserFieldsHeader(IUDOBean udo, ref Form form, string gridUid, string tableName)
        {
            var bean = udo as UDOBean;
            if (bean == null || form == null)
            {
                return;
            }
            AddMissingUserFieldColumns(form, gridUid, bean.UDFItems);
        }

        /// <summary>
        /// Adds to the data table of the grid a column, titled with the field's description, for each
        /// of the user-defined fields that the data table does not hold yet.
        /// </summary>
        private static void AddMissingUserFieldColumns(Form form, string gridUid, UDFItems udfItems)
        {
            var grid = (SAPbouiCOM.Grid)form.Items.Item(gridUid).Specific;
            DataTable dataTable = grid.DataTable;
            if (dataTable == null)
            {
                return;
            }
            var existing = dataTable.Columns.Cast<DataColumn>().Select(p => p.Name).ToList();
            foreach (string name in udfItems.getUDFNames().Where(p => !existing.Contains(p)))
            {
                FieldInformation field = udfItems.Item(name);
                dataTable.Columns.Add(name, ColumnType(field.FieldType));
                grid.Columns.Item(name).TitleObject.Caption = string.IsNullOrEmpty(field.FieldDescription) ? name : field.FieldDescription;
            }
        }

        private static BoFieldsType ColumnType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short))
                return BoFieldsType.ft_Integer;
            if (type == typeof(double) || type == typeof(decimal) || type == typeof(float))
                return BoFieldsType.ft_Float;
            if (type == typeof(DateTime))
                return BoFieldsType.ft_Date;
            return BoFieldsType.ft_AlphaNumeric;
        }
    }
}
