using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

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
