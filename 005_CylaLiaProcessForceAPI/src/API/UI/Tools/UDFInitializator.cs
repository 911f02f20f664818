using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Disposable.Form;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>
    /// Shows the user-defined fields of a UDO's header table on its form: each U_ field of the table
    /// that the bean does not declare and that no item of the form is bound to gets a caption and an
    /// edit text bound to the header's data source, below the form's items.
    /// </summary>
    public static partial class UDFInitializator
    {
        private const int LineHeight = 15;

        public static void InitializeUserFields(IUDOBean udo, ref Form form)
        {
            var bean = udo as UDOBean;
            if (bean == null || form == null)
            {
                return;
            }
            string table = "@" + bean.TableName;
            var udfNames = bean.UDFItems.getUDFNames();
            if (udfNames.Length == 0)
            {
                return;
            }
            // Add gives the form's data source of the table when it has one already.
            form.DataSources.DBDataSources.Add(table);
            var bound = form.Items.Cast<Item>()
                .Select(p => p.Specific as ValueControl)
                .Where(p => p != null && p.DataBind.DataBound && p.DataBind.TableName == table)
                .Select(p => p.DataBind.Alias)
                .ToList();
            int top = form.Items.Cast<Item>().Select(p => p.Top + p.Height).DefaultIfEmpty(5).Max() + 5;
            foreach (string name in udfNames.Where(p => !bound.Contains(p)))
            {
                Item caption = form.Items.Add("UDFL_" + name, BoFormItemTypes.it_STATIC);
                caption.Left = 5;
                caption.Top = top;
                caption.Width = 120;
                caption.Height = LineHeight - 1;
                ((StaticText)caption.Specific).Caption = name;

                Item edit = form.Items.Add("UDF_" + name, BoFormItemTypes.it_EDIT);
                edit.Left = 130;
                edit.Top = top;
                edit.Width = 150;
                edit.Height = LineHeight - 1;
                edit.LinkTo = caption.UniqueID;
                ((EditText)edit.Specific).DataBind.SetBound(true, table, name);
                top += LineHeight;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>The same for a form held in its disposable wrapper.</summary>
        public static void InitializeUserFields(IUDOBean udo, DisposableForm form)
        {
            Form sapForm = form;
            InitializeUserFields(udo, ref sapForm);
        }
    }
}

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
