/*
 * Before the context menu opens on form type 711, the handler stores the clicked row in
 * FormDataHolder under the key "RowClicked", scoped by the event's form type; the after-click hook
 * does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.API.ProductionOrders;
using CylaLia.ProcessForce.UI.MenuItems.SAP.ProductionOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx.Equals("711"))
            {
                // Only the row index is stored, boxed to object.
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", (object)eventInfo.Row);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
