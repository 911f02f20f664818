using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Names each child table also by the UID of the form's matrix that shows it, the name the
        /// matrix context menu's add and delete row entries look the child up by.</summary>
        private void NameChildsByMatrix(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX || childs.ContainsKey(item.UniqueID)) continue;
                try
                {
                    if (childs.TryGetValue(MatrixTable(form, item.UniqueID), out ChildBeans child)) childs[item.UniqueID] = child;
                }
                catch (ArgumentException)
                {
                }
            }
        }
    }
}
